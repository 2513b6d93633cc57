/*
 * Reuses every file transfer conversion from the base class under MSGSEQ 1809. Because the class
 * re-lists ITranslation, calls through the interface see 1809, while a reference typed as the base
 * class still reads 1801.
 */
using TorsaLin.API.Protocols.Entitys.FileTransfer;
using TorsaLin.Utilities.Protocol;
using TorsaLin.Utilities;
namespace TorsaLin.Logic.Process.Translation
{
    public class TerminalFileTransferTranslationDown : TerminalFileTransferTranslation, ITranslation
    {
        /// <summary>
        /// 当前转换方法支持的MSGSEQ
        /// </summary>
        public new ushort MSGSEQ
        {
            get { return 1809; }
        }
    }
}
