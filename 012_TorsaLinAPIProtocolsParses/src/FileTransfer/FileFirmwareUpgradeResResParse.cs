/*
 * Builds and parses the reply to a firmware upgrade block. Its fields are terminal code, flag,
 * total and current block numbers and a one-byte success value, the same layout as the file
 * download reply under its own sequence number. Create writes the fields between the header and
 * CreateMessageEndless and escapes the result. Decompose reads them in that order after the
 * header.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TorsaLin.API.Protocols.Entitys.FileTransfer;
using TorsaLin.Utilities.Protocol;
using TorsaLin.Utilities.Extension;

namespace TorsaLin.API.Protocols.Parses.FileTransfer
{
    public class FileFirmwareUpgradeResResParse : TcpParsing, ITcpParse
    {
        static string summary = "终端固件升级返回";

        #region ITcpParse 成员

        public ushort MSGSEQ
        {
            get { return 0x0710; }
        }

        public byte[] Create(BaseTcpProtocolEntity Entity)
        {
            // Any other entity type gives null.
            FileFirmwareUpgradeRes e = Entity as FileFirmwareUpgradeRes;
            if (e == null)
                return null;
            List<byte> list = new List<byte>(1324);
            CreateMessageHeader(Entity, ref list);

            //消息体起始长度位置
            int start = list.Count;

            //消息体
            list.AddRange(BitConverter.GetBytes(e.TerminalCode));
            list.Add(e.Flag);
            list.AddRange(BitConverter.GetBytes(e.FileTotalBlock));
            list.AddRange(BitConverter.GetBytes(e.FileCurrentBlock));
            // The success value is a single raw byte appended last.
            list.Add(e.IsSuccress);

            CreateMessageEndless(Entity, ref list, start);
            return ByteEx.Escape(list);
        }

        public BaseTcpProtocolEntity Decompose(byte[] Message)
        {
            BaseTcpProtocolEntity entity = new FileFirmwareUpgradeRes();
            int arrIndex = 0;
            ParseMessageHeader(Message, ref arrIndex, ref entity);

            FileFirmwareUpgradeRes t = entity as FileFirmwareUpgradeRes;
            // Each read moves arrIndex on, so this order must match Create.
            t.TerminalCode = ParseReadHelper.ReadUInt32(Message, ref arrIndex);
            t.Flag = ParseReadHelper.ReadByte(Message, ref arrIndex);
            t.FileTotalBlock = ParseReadHelper.ReadUshort(Message, ref arrIndex);
            t.FileCurrentBlock = ParseReadHelper.ReadUshort(Message, ref arrIndex);
            t.IsSuccress = ParseReadHelper.ReadByte(Message, ref arrIndex);

            return entity;
        }

        public int Ver
        {
            get { return 0; }
        }

        /// <summary>
        /// 摘要
        /// </summary>
        public string Summary
        {
            get { return summary; }
        }

        #endregion
    }
}
