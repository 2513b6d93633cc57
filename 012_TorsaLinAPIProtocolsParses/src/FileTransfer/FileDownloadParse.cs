/*
 * Builds and parses the message that sends a file block to a terminal. Its fields are terminal
 * code, flag, total and current block numbers, block length, block data and a length-prefixed
 * UTF-8 file name. Create and Decompose handle the fields in the same order. Each ParseReadHelper
 * call in Decompose moves arrIndex on by reference past the field it read.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TorsaLin.API.Protocols.Entitys.FileTransfer;
using TorsaLin.Utilities.Protocol;
using TorsaLin.Utilities.Extension;

namespace TorsaLin.API.Protocols.Parses.FileTransfer
{
    public class FileDownloadParse : TcpParsing, ITcpParse
    {
        static string summary = "文件下载(将文件发送到终端SD卡文件)解析";

        #region ITcpParse 成员

        public ushort MSGSEQ
        {
            get { return 0x0711; }
        }

        public byte[] Create(BaseTcpProtocolEntity Entity)
        {
            // Any other entity type gives null.
            FileDownload e = Entity as FileDownload;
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
            // The block length is written separately from CurrentBlockData. Decompose reuses this
            // field as the length prefix of the data, so it must equal the data's length for the
            // block to read back correctly.
            list.AddRange(BitConverter.GetBytes(e.CurrentBlockLenght));
            list.AddRange(e.CurrentBlockData);

            // A null or empty name is sent as a single zero length byte.
            byte filenameLen = 0;
            if (string.IsNullOrEmpty(e.FileName))
            {
                list.Add(filenameLen);
            }
            else
            {
                byte[] filenameBytes = Encoding.UTF8.GetBytes(e.FileName);
                // The name length has one byte, so a name over 255 UTF-8 bytes makes Create return
                // null.
                if (filenameBytes.Length > byte.MaxValue) return null;
                filenameLen = (byte)filenameBytes.Length;
                list.Add(filenameLen);
                list.AddRange(filenameBytes);
            }

            CreateMessageEndless(Entity, ref list, start);
            return ByteEx.Escape(list);
        }

        public BaseTcpProtocolEntity Decompose(byte[] Message)
        {
            BaseTcpProtocolEntity entity = new FileDownload();
            int arrIndex = 0;
            ParseMessageHeader(Message, ref arrIndex, ref entity);

            FileDownload t = entity as FileDownload;
            t.TerminalCode = ParseReadHelper.ReadUInt32(Message, ref arrIndex);
            t.Flag = ParseReadHelper.ReadByte(Message, ref arrIndex);
            t.FileTotalBlock = ParseReadHelper.ReadUshort(Message, ref arrIndex);
            t.FileCurrentBlock = ParseReadHelper.ReadUshort(Message, ref arrIndex);
            t.CurrentBlockLenght = ParseReadHelper.ReadUshort(Message, ref arrIndex);
            // Steps back over the 2-byte block length just read, so the next read starts at that
            // field again and uses it as the 2-byte length prefix of the block data.
            arrIndex -= 2;
            t.CurrentBlockData = ParseReadHelper.ReadBytesContainsLength(Message, ref arrIndex, 2);
            // The width of 1 matches the one-byte name length that Create writes.
            t.FileName = ParseReadHelper.ReadStringUTF8(Message, ref arrIndex, 1);
            return t;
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
