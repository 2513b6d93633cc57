/*
 * Pairs a requesting terminal with the state of its upgrade or download files, and turns the pair
 * into a short progress line for logs.
 */
using TorsaLin.Utilities;
namespace TorsaLin.Core.FileTransfer
{
    public class FileTransferStatus
    {
        /// <summary>
        /// 请求的终端
        /// </summary>
        public TerminalEntity Terminal { get; set; }

        /// <summary>
        /// 升级文件状态
        /// </summary>
        public UpgradeOrDownloadFilesEntity Status { get; set; }

        public override string ToString()
        {
            // Both parts are needed for the progress form, e.g. " T01,3/10,Length:5", where Length
            // is the count of UpgradeFilesBytes; if either part is null the default type name is
            // returned instead.
            if (Terminal != null && Status != null)
            {
                return string.Format(" {0},{1}/{2},Length:{3}",
                    Terminal.TerminalCode,
                    Status.CurrentActionIndex,
                    Status.TotalActionIndex,
                    Status.UpgradeFilesBytes.Count);
            }
            return base.ToString();
        }
    }
}
