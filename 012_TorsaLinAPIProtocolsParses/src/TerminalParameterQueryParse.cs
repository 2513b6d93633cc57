/*
 * Encodes and decodes the terminal parameter query message, whose sequence value is 0x0701. Create
 * writes a header through the inherited CreateMessageHeader. It then writes the terminal code, a
 * one-byte item count and each item as its data item id followed by a payload that depends on the
 * id. It closes the message with CreateMessageEndless and escapes the result. Decompose walks the
 * same layout with a running offset after ParseMessageHeader, so the two switch statements must
 * stay in step: a payload change on one side alone shifts every later item.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TorsaLin.Utilities.Protocol;
using TorsaLin.Utilities.Extension;
using TorsaLin.API.Protocols.Entitys;
using TorsaLin.API.Protocols.Entitys.ParameterQuery;

namespace TorsaLin.API.Protocols.Parses
{
    public class TerminalParameterQueryParse : TcpParsing, ITcpParse
    {
        public ushort MSGSEQ
        {
            get { return 0x0701; }
        }
        public byte[] Create(BaseTcpProtocolEntity Entity)
        {
            // Any other entity type yields null rather than an exception, so callers must check
            // the result.
            if (Entity is TerminalParameterQuery == false) return null;
            var entity = Entity as TerminalParameterQuery;

            var listMessageBody = new List<byte>(200);
            CreateMessageHeader(Entity, ref listMessageBody);

            // The body starts after the header, and CreateMessageEndless is given this index, so
            // the header has to be written before it is taken.
            var mesgStart = listMessageBody.Count;

            //终端设备编号
            byte[] TerminalCodeBytes = BitConverter.GetBytes(entity.TerminalCode);
            listMessageBody.AddRange(TerminalCodeBytes);

            // A null list is written as a count of zero, so Decompose gives back an empty list,
            // not null.
            if (entity.ProtocolUnitEntities != null)
            {
                listMessageBody.Add((byte)entity.ProtocolUnitEntities.Count);
                foreach (var pro in entity.ProtocolUnitEntities)
                {
                    // Ids that match no case below contribute only these id bytes, which is what
                    // the default case in Decompose expects.
                    listMessageBody.AddRange(BitConverter.GetBytes(pro.DATA_ITEM));

                    switch (pro.DATA_ITEM)
                    {
                        case 0x05://终端初始默认配置文件 唯一ID
                            listMessageBody.Add(((TerminalDefaultConfigurationFile)pro).ConfigType);
                            break;
                        case 0x0D://终端存储目录
                            var item0D = (TerminalStorageDirectory)pro;
                            listMessageBody.AddRange(BitConverter.GetBytes(item0D.SdCardFileStatringIndex));
                            listMessageBody.AddRange(BitConverter.GetBytes(item0D.SdCardFileEndingIndex));
                            break;
                        case 0x10://上传文件
                            {
                                var item10 = pro as FileTerminalUpload;

                                // The name is prefixed by a one-byte length; a null or empty name
                                // writes length 0 and no name bytes.
                                byte filenameByteLength = 0;
                                if (string.IsNullOrEmpty(item10.UploadFileName))
                                {
                                    listMessageBody.Add(filenameByteLength);
                                }
                                else
                                {
                                    byte[] fileNameBytes = Encoding.UTF8.GetBytes(item10.UploadFileName);
                                    // For example, a name of 100 Chinese characters is 300 UTF-8
                                    // bytes, which is over 255, so the whole message is abandoned
                                    // with null instead of being truncated.
                                    if (fileNameBytes.Length > byte.MaxValue) return null;
                                    filenameByteLength = (byte)fileNameBytes.Length;

                                    listMessageBody.Add(filenameByteLength);
                                    listMessageBody.AddRange(fileNameBytes);
                                }

                                listMessageBody.AddRange(BitConverter.GetBytes(item10.UploadFileBeginByteIndex));
                                listMessageBody.AddRange(BitConverter.GetBytes(item10.UploadFileEndByteIndex));
                            }
                            break;
                        case 0x11://诊断数据
                            {
                                var item11 = (UDSDiagnostic)pro;

                                // Diagnostic data carries a two-byte length prefix; null is
                                // written as length 0 with nothing after it.
                                if (item11.DiagnosticData == null)
                                {
                                    listMessageBody.AddRange(BitConverter.GetBytes((ushort)0));
                                }
                                else
                                {
                                    listMessageBody.AddRange(BitConverter.GetBytes((ushort)item11.DiagnosticData.Length));
                                    listMessageBody.AddRange(item11.DiagnosticData);
                                }
                            }
                            break;
                    }
                }
            }
            else
            {
                listMessageBody.Add(0);
            }

            CreateMessageEndless(Entity, ref listMessageBody, mesgStart);

            // Escaping runs last, so the header, body and the tail added by CreateMessageEndless
            // are all escaped together.
            return listMessageBody.Escape();
        }
        /// <summary>
        /// Fields are read at fixed positions with no length checks, so a message shorter than its
        /// declared items makes the BitConverter reads or the indexing throw.
        /// </summary>
        public BaseTcpProtocolEntity Decompose(byte[] Message)
        {
            // Held as the base type so it can be passed by ref to ParseMessageHeader; the cast
            // below reaches the query-specific field.
            var entity = new TerminalParameterQuery() as BaseTcpProtocolEntity;
            int offset = 0;

            //信息内容消息头解析
            ParseMessageHeader(Message, ref offset, ref entity);

            //终端设备编号
            ((TerminalParameterQuery)entity).TerminalCode = BitConverter.ToUInt32(Message, offset);
            offset += 4;

            // A count of zero leaves the item list empty.
            byte countProtocolItem = Message[offset];
            offset++;

            entity.ProtocolUnitEntities = new List<ProtocolUnitEntity>();
            for (int i = 0; i < countProtocolItem; i++)
            {
                ushort dataItem = BitConverter.ToUInt16(Message, offset);
                offset += 2;

                ProtocolUnitEntity item = null;
                switch (dataItem)
                {
                    case 0x05://终端初始默认配置文件 唯一ID
                        {
                            var item05 = new TerminalDefaultConfigurationFile();
                            item = item05;
                            item05.ConfigType = Message[offset];
                            offset++;
                        }
                        break;
                    case 0x0D://终端存储目录
                        {
                            var item0D = new TerminalStorageDirectory();
                            item = item0D;
                            item0D.SdCardFileStatringIndex = BitConverter.ToUInt16(Message, offset);
                            offset += 2;
                            item0D.SdCardFileEndingIndex = BitConverter.ToUInt16(Message, offset);
                            offset += 2;
                        }
                        break;
                    case 0x10://上传文件
                        {
                            var item10 = new FileTerminalUpload();
                            item = item10;

                            // The single length byte is widened to int, giving 0 to 255. For
                            // example, byte 0x05 reads a 5-byte name, and the offset moves 1 + 5
                            // before the two 4-byte indices.
                            int fileNameLen = BitConverter.ToInt32(new byte[] { Message[offset], 0, 0, 0 }, 0);
                            offset++;
                            // With length 0 the name is left unassigned and no bytes are skipped.
                            if (fileNameLen > 0)
                            {
                                item10.UploadFileName = Encoding.UTF8.GetString(Message, offset, fileNameLen);
                            }
                            offset += fileNameLen;

                            item10.UploadFileBeginByteIndex = Message.ReadUInt32(ref offset);
                            item10.UploadFileEndByteIndex = Message.ReadUInt32(ref offset);
                        }
                        break;
                    case 0x11://诊断数据
                        {
                            var item11 = new UDSDiagnostic();
                            item = item11;

                            // Reads a block whose length sits in a two-byte prefix, the form
                            // Create writes for diagnostic data, and advances offset past both.
                            var bts = Message.ReadBytesContainsLength(ref offset, 2);
                            item11.DiagnosticData = bts;
                        }
                        break;
                    // An unknown id keeps only its number and consumes no payload bytes; any
                    // payload it did have would be read as the next item's id.
                    default:
                        item = new ProtocolUnitEntity()
                        {
                            DATA_ITEM = dataItem,
                        };
                        break;
                }

                entity.ProtocolUnitEntities.Add(item);
            }

            return entity;
        }
        public int Ver
        {
            get { return 0; }
        }
        private static string summary = "终端参数查询";
        public string Summary
        {
            get { return summary; }
        }
    }
}
