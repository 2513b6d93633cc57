/*
 * Whether the terminal a file transfer is meant for is on line; AutoFileRemotingDownOrUploadManager
 * stores it as an int in UpgradeOrDownloadFilesEntity.TerminalOnLineStatus. It stands in this namespace
 * so it does not meet the API message class TorsaLin.API.Protocols.Entitys.TerminalOnLineStatus.
 */
namespace TorsaLin.Core.FileTransfer
{
    public enum TerminalOnLineStatus
    {
        /// <summary>
        /// 终端不在线
        /// </summary>
        NotOnline,
        /// <summary>
        /// 终端在线
        /// </summary>
        Online
    }
}
