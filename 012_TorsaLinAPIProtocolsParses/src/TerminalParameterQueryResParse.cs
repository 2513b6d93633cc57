/*
 * Builds and reads the binary body of the terminal parameter query message and its response.
 * Create writes the shared header, a terminal code, a success flag for responses only, a one-byte
 * item count and then each parameter item, and finishes with CreateMessageEndless and Escape.
 * Decompose walks the same layout with a single moving index. Each item starts with its DATA_ITEM
 * code; one Parse overload writes each item type and one Resolve overload reads it back, so each
 * encoder layout must match its decoder byte for byte, with multi-byte numbers in BitConverter's
 * byte order on both sides.
 */
using TorsaLin.API.Protocols.Entitys;
using TorsaLin.API.Protocols.Entitys.ParameterQuery;
using TorsaLin.Utilities.Extension;
using TorsaLin.Utilities.Protocol;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TorsaLin.API.Protocols.Parses
{
    /// <summary>
    /// Pairs an encoder (Create plus the Parse overloads) with a decoder (Decompose plus the
    /// Resolve overloads) for one message layout, so a change to either side must be mirrored in
    /// the other.
    /// </summary>
    public class TerminalParameterQueryResParse : TcpParsing, ITcpParse
    {
        #region 属性
        /// <summary>
        /// Message sequence handled here; Decompose stamps the same value on each response entity
        /// it creates.
        /// </summary>
        public ushort MSGSEQ => 0x0702;

        /// <summary>  
        /// 版本  
        /// </summary>  
        public int Ver => 1;

        /// <summary>  
        /// 概述  
        /// </summary>  
        public string Summary => summary;

        /// <summary>
        /// Static, so every instance reports the same text through Summary.
        /// </summary>
        protected static string summary = "终端参数查询返回";

        #endregion
        /// <summary>
        /// Returns null when the entity is not a TerminalParameterQuery, so callers must check the
        /// result. Body order after the header: terminal code (read back as a UInt32), success flag
        /// for responses only, item count byte, then the items.
        /// </summary>
        public byte[] Create(BaseTcpProtocolEntity Entity)
        {
            //强制转换为当前的实体,并进行非空校验
            TerminalParameterQuery tpq = Entity as TerminalParameterQuery;
            if (tpq == null) return null;

            //预估长度为200
            List<byte> Snd_Buffer = new List<byte>(200);

            // The header goes in first; the offset taken right after it marks where the body
            // starts and is passed to CreateMessageEndless at the end.
            CreateMessageHeader(Entity, ref Snd_Buffer);

            //记录当前界位置
            int IndexBlockStart = Snd_Buffer.Count;

            byte[] TerminalCode = BitConverter.GetBytes(tpq.TerminalCode);
            Snd_Buffer.AddRange(TerminalCode);

            // Only the response subtype carries the success flag, and Decompose reads that one
            // byte only when it builds the same subtype, so both sides must agree on the entity
            // type.
            if (Entity is TerminalParameterQueryRes)
            {
                Snd_Buffer.AddRange(BitConverter.GetBytes(((TerminalParameterQueryRes)tpq).IsSuccess));
            }
            //解析参数项
            if (tpq.ProtocolUnitEntities != null)
            {
                // The item count occupies one byte, so the list must hold at most 255 items for
                // the decoder's loop to reach them all.
                Snd_Buffer.Add((byte)tpq.ProtocolUnitEntities.Count);
                foreach (var item in tpq.ProtocolUnitEntities)
                {
                    // Each item goes through the type dispatcher; an item whose type matches no
                    // branch writes no bytes at all, not even its code, yet it is still included
                    // in the count written above.
                    this.Parse(Snd_Buffer, item);
                }
            }
            else
            {
                // A null list is sent as zero items, which Decompose turns into an empty list.
                Snd_Buffer.Add(0);
            }

            // The trailer step runs after the whole body is in the buffer and receives the body
            // start offset.
            CreateMessageEndless(Entity, ref Snd_Buffer, IndexBlockStart);

            // Escape runs last on the finished frame, and its result, not Snd_Buffer itself, is
            // what gets returned.
            return Snd_Buffer.Escape();
        }

        /// <summary>
        /// 解析参数项
        /// </summary>
        public void Parse(List<byte> Snd_Buffer, ProtocolUnitEntity obj)
        {
            // Types are tested in a fixed order and the first match wins, so an entity deriving
            // from a listed type is written by the first branch that matches it.
            if (obj is TerminalFirmwareVersion)
            {
                Parse(Snd_Buffer, (TerminalFirmwareVersion)obj);
            }
            else if (obj is TerminalServerAddress)
            {
                Parse(Snd_Buffer, (TerminalServerAddress)obj);
            }
            else if (obj is TerminalReportingFrequency)
            {
                Parse(Snd_Buffer, (TerminalReportingFrequency)obj);
            }
            else if (obj is TerminalMaximumSpeed)
            {
                Parse(Snd_Buffer, (TerminalMaximumSpeed)obj);
            }
            else if (obj is TerminalDefaultConfigurationFile)
            {
                Parse(Snd_Buffer, (TerminalDefaultConfigurationFile)obj);
            }
            else if (obj is TerminalDormancyMode)
            {
                Parse(Snd_Buffer, (TerminalDormancyMode)obj);
            }
            else if (obj is TerminalSDCardMemoryFrequency)
            {
                Parse(Snd_Buffer, (TerminalSDCardMemoryFrequency)obj);
            }
            else if (obj is TerminalFatigueDriving)
            {
                Parse(Snd_Buffer, (TerminalFatigueDriving)obj);
            }
            else if (obj is TerminalAutomaticPhotographingInterval)
            {
                Parse(Snd_Buffer, (TerminalAutomaticPhotographingInterval)obj);
            }
            else if (obj is TerminalDestination)
            {
                Parse(Snd_Buffer, (TerminalDestination)obj);
            }
            else if (obj is TerminalBorderRegion)
            {
                Parse(Snd_Buffer, (TerminalBorderRegion)obj);
            }
            else if (obj is TerminalSDCardCapacity)
            {
                Parse(Snd_Buffer, (TerminalSDCardCapacity)obj);
            }
            else if (obj is TerminalStorageDirectoryRES)
            {
                Parse(Snd_Buffer, (TerminalStorageDirectoryRES)obj);
            }

            else if (obj is TerminalJ1939Query)
            {
                Parse(Snd_Buffer, (TerminalJ1939Query)obj);
            }
            else if (obj is FileTerminalUploadRes)
            {
                Parse(Snd_Buffer, (FileTerminalUploadRes)obj);
            }
            else if (obj is UDSDiagnostic)
            {
                Parse(Snd_Buffer, (UDSDiagnostic)obj);
            }
            else if (obj is ICCIDQuery)
            {
                Parse(Snd_Buffer, (ICCIDQuery)obj);
            }
            else if (obj is SIMCardFlux)
            {
                Parse(Snd_Buffer, (SIMCardFlux)obj);
            }
            else if (obj is TerminalLockCarStatus)
            {
                Parse(Snd_Buffer, (TerminalLockCarStatus)obj);
            }
            else if (obj is TerminalSDPassword)
            {
                Parse(Snd_Buffer, (TerminalSDPassword)obj);
            }

        }

        #region Parse
        /// <summary>
        /// Version is a fixed 8-byte field: the UTF-8 bytes are cut at 8 or padded with zeros, so
        /// "V1.2" becomes 4 text bytes plus 4 zeros, and a null or empty version sends 8 zeros. The
        /// decoder trims the trailing zeros again.
        /// </summary>
        public void Parse(List<byte> Snd_Buffer, TerminalFirmwareVersion obj)
        {
            Snd_Buffer.AddRange(BitConverter.GetBytes(obj.DATA_ITEM));
            byte[] _version = new byte[8];
            if (!string.IsNullOrEmpty(obj.Version))
            {
                byte[] tVersion = System.Text.Encoding.UTF8.GetBytes(obj.Version);
                Buffer.BlockCopy(tVersion, 0, _version, 0, (tVersion.Length >= 8 ? 8 : (int)tVersion.Length));
            }
            Snd_Buffer.AddRange(_version);
        }

        /// <summary>
        /// Layout: one length byte, the UTF-8 host text, then Port. A null or empty host sends
        /// length 0 and no text, but the port is still written. The length prefix holds 0 to 255.
        /// </summary>
        public void Parse(List<byte> Snd_Buffer, TerminalServerAddress obj)
        {
            Snd_Buffer.AddRange(BitConverter.GetBytes(obj.DATA_ITEM));
            byte DomainOrIPLength = 0;

            if (string.IsNullOrEmpty(obj.DomainOrIP))
            {
                Snd_Buffer.Add(DomainOrIPLength);
            }
            else
            {
                byte[] tDomainOrIP = System.Text.Encoding.UTF8.GetBytes(obj.DomainOrIP);
                DomainOrIPLength = (byte)tDomainOrIP.Length;
                Snd_Buffer.Add(DomainOrIPLength);
                Snd_Buffer.AddRange(tDomainOrIP);
            }

            Snd_Buffer.AddRange(BitConverter.GetBytes(obj.Port));
        }

        /// <summary>
        /// Two periods back to back; the decoder reads each as a UInt16.
        /// </summary>
        public void Parse(List<byte> Snd_Buffer, TerminalReportingFrequency obj)
        {
            Snd_Buffer.AddRange(BitConverter.GetBytes(obj.DATA_ITEM));
            Snd_Buffer.AddRange(BitConverter.GetBytes(obj.DataUploadPeriod));
            Snd_Buffer.AddRange(BitConverter.GetBytes(obj.HeartBeatPeriod));
        }

        /// <summary>
        /// The speed is one raw byte.
        /// </summary>
        public void Parse(List<byte> Snd_Buffer, TerminalMaximumSpeed obj)
        {
            Snd_Buffer.AddRange(BitConverter.GetBytes(obj.DATA_ITEM));
            Snd_Buffer.Add(obj.MaxSpead);
        }

        /// <summary>
        /// Layout: ConfigType byte, 2-byte length, UTF-8 content; empty content sends length 0 and
        /// no text.
        /// </summary>
        public void Parse(List<byte> Snd_Buffer, TerminalDefaultConfigurationFile obj)
        {
            Snd_Buffer.AddRange(BitConverter.GetBytes(obj.DATA_ITEM));
            Snd_Buffer.Add(obj.ConfigType);
            UInt16 FileContentLength = 0;

            if (string.IsNullOrEmpty(obj.FileContent))
            {
                Snd_Buffer.AddRange(BitConverter.GetBytes(FileContentLength));
            }
            else
            {
                byte[] tFileContent = System.Text.Encoding.UTF8.GetBytes(obj.FileContent);
                FileContentLength = (UInt16)tFileContent.Length;
                Snd_Buffer.AddRange(BitConverter.GetBytes(FileContentLength));
                Snd_Buffer.AddRange(tFileContent);
            }
        }

        /// <summary>
        /// The mode is one raw byte.
        /// </summary>
        public void Parse(List<byte> Snd_Buffer, TerminalDormancyMode obj)
        {
            Snd_Buffer.AddRange(BitConverter.GetBytes(obj.DATA_ITEM));
            Snd_Buffer.Add(obj.DormancyMode);
        }

        /// <summary>
        /// One value that the decoder reads back as a UInt16.
        /// </summary>
        public void Parse(List<byte> Snd_Buffer, TerminalSDCardMemoryFrequency obj)
        {
            Snd_Buffer.AddRange(BitConverter.GetBytes(obj.DATA_ITEM));
            Snd_Buffer.AddRange(BitConverter.GetBytes(obj.SdCarStroreageFrequency));
        }

        /// <summary>
        /// Driving time then resting time, each read back as a UInt16.
        /// </summary>
        public void Parse(List<byte> Snd_Buffer, TerminalFatigueDriving obj)
        {
            Snd_Buffer.AddRange(BitConverter.GetBytes(obj.DATA_ITEM));
            Snd_Buffer.AddRange(BitConverter.GetBytes(obj.MaximumContinuousDrivingTime));
            Snd_Buffer.AddRange(BitConverter.GetBytes(obj.MinimumContinuousRestingTime));
        }

        /// <summary>
        /// One interval that the decoder reads back as a UInt16.
        /// </summary>
        public void Parse(List<byte> Snd_Buffer, TerminalAutomaticPhotographingInterval obj)
        {
            Snd_Buffer.AddRange(BitConverter.GetBytes(obj.DATA_ITEM));
            Snd_Buffer.AddRange(BitConverter.GetBytes(obj.AutomaticPhotographingInterval));
        }

        /// <summary>
        /// Layout: count byte, then for each coordinate its longitude followed by its latitude from
        /// CoordConvert.DoubleToBin; null Coords sends count 0. The decoder advances count*10+1
        /// bytes, so each pair must encode to 10 bytes in total.
        /// </summary>
        public void Parse(List<byte> Snd_Buffer, TerminalDestination obj)
        {
            Snd_Buffer.AddRange(BitConverter.GetBytes(obj.DATA_ITEM));
            if (obj.Coords == null)
            {
                Snd_Buffer.Add(0);
            }
            else
            {
                Snd_Buffer.Add((byte)obj.Coords.Count);
                foreach (var c in obj.Coords)
                {
                    byte[] tbyte = CoordConvert.DoubleToBin(c.Longitude);
                    Snd_Buffer.AddRange(tbyte);
                    tbyte = CoordConvert.DoubleToBin(c.Latitude);
                    Snd_Buffer.AddRange(tbyte);
                }
            }
        }

        /// <summary>
        /// Same coordinate block as the destination item, followed by the CoordinateType byte,
        /// which is written even when Coords is null.
        /// </summary>
        public void Parse(List<byte> Snd_Buffer, TerminalBorderRegion obj)
        {
            Snd_Buffer.AddRange(BitConverter.GetBytes(obj.DATA_ITEM));
            if (obj.Coords == null)
            {
                Snd_Buffer.Add(0);
            }
            else
            {
                Snd_Buffer.Add((byte)obj.Coords.Count);
                foreach (var c in obj.Coords)
                {
                    byte[] tbyte = CoordConvert.DoubleToBin(c.Longitude);
                    Snd_Buffer.AddRange(tbyte);
                    tbyte = CoordConvert.DoubleToBin(c.Latitude);
                    Snd_Buffer.AddRange(tbyte);
                }
            }
            Snd_Buffer.Add(obj.CoordinateType);
        }

        /// <summary>
        /// Total capacity then remaining space, each read back as a UInt16.
        /// </summary>
        public void Parse(List<byte> Snd_Buffer, TerminalSDCardCapacity obj)
        {
            Snd_Buffer.AddRange(BitConverter.GetBytes(obj.DATA_ITEM));
            Snd_Buffer.AddRange(BitConverter.GetBytes(obj.SdCardCapacity));
            Snd_Buffer.AddRange(BitConverter.GetBytes(obj.SdCardSurplusStock));
        }

        /// <summary>
        /// After the three header values, one name is written for each index from
        /// DirectoryStartingIndex to DirectoryEndingIndex inclusive, taken from FileDirectoryUnits
        /// starting at element 0. For example, 5..7 writes three names from elements 0, 1 and 2, so
        /// the list needs at least end-start+1 entries. When the end is below the start, no names
        /// follow.
        /// </summary>
        public void Parse(List<byte> Snd_Buffer, TerminalStorageDirectoryRES obj)
        {
            Snd_Buffer.AddRange(BitConverter.GetBytes(obj.DATA_ITEM));
            Snd_Buffer.AddRange(BitConverter.GetBytes(obj.SdCardExplorerCurrnetMaxCount));
            Snd_Buffer.AddRange(BitConverter.GetBytes(obj.DirectoryStartingIndex));
            Snd_Buffer.AddRange(BitConverter.GetBytes(obj.DirectoryEndingIndex));
            int n = 0;
            for (int i = obj.DirectoryStartingIndex; i <= obj.DirectoryEndingIndex; i++)
            {
                var tbyte = System.Text.Encoding.UTF8.GetBytes(obj.FileDirectoryUnits[n++].FileDirectoryName);
                // Names longer than 255 UTF-8 bytes are cut to 255, so the one-byte length always
                // matches the bytes that follow.
                Snd_Buffer.Add((byte)Math.Min(tbyte.Length, 0xFF));
                Snd_Buffer.AddRange(tbyte.Length > 0xFF ? tbyte.Take(0xFF) : tbyte);
            }
        }

        /// <summary>
        /// Error text with a 2-byte length prefix; null or empty text sends length 0 and nothing
        /// else.
        /// </summary>
        public void Parse(List<byte> Snd_Buffer, TerminalJ1939Query obj)
        {
            Snd_Buffer.AddRange(BitConverter.GetBytes(obj.DATA_ITEM));
            UInt16 ErrorCodeLength = 0;

            if (string.IsNullOrEmpty(obj.ErrorCode))
            {
                Snd_Buffer.AddRange(BitConverter.GetBytes(ErrorCodeLength));
            }
            else
            {
                byte[] tErrorCode = System.Text.Encoding.UTF8.GetBytes(obj.ErrorCode);
                ErrorCodeLength = (UInt16)tErrorCode.Length;
                Snd_Buffer.AddRange(BitConverter.GetBytes(ErrorCodeLength));
                Snd_Buffer.AddRange(tErrorCode);
            }
        }

        /// <summary>
        /// Layout: name length byte and UTF-8 name, max size, begin index, end index, then the raw
        /// data with no length of its own. The decoder takes the data length as end-begin+1, so
        /// UploadFileData must hold exactly that many bytes. For example, begin 0 and end 9 means
        /// 10 bytes.
        /// </summary>
        public void Parse(List<byte> Snd_Buffer, FileTerminalUploadRes fileinfo)
        {
            Snd_Buffer.AddRange(BitConverter.GetBytes(fileinfo.DATA_ITEM));
            byte NameLength = 0;
            if (string.IsNullOrEmpty(fileinfo.UploadFileName))
            {
                Snd_Buffer.Add(NameLength);
            }
            else
            {
                byte[] tName = System.Text.Encoding.UTF8.GetBytes(fileinfo.UploadFileName);
                NameLength = (byte)tName.Length;
                Snd_Buffer.Add(NameLength);
                Snd_Buffer.AddRange(tName);
            }
            Snd_Buffer.AddRange(BitConverter.GetBytes(fileinfo.UploadFileMaxSize));
            Snd_Buffer.AddRange(BitConverter.GetBytes(fileinfo.UploadFileBeginByteIndex));
            Snd_Buffer.AddRange(BitConverter.GetBytes(fileinfo.UploadFileEndByteIndex));
            Snd_Buffer.AddRange(fileinfo.UploadFileData);
        }

        /// <summary>
        /// A 2-byte length then the raw diagnostic bytes; a null array sends length 0.
        /// </summary>
        public void Parse(List<byte> Snd_Buffer, UDSDiagnostic udsdisc)
        {
            Snd_Buffer.AddRange(BitConverter.GetBytes(udsdisc.DATA_ITEM));
            UInt16 Length = 0;
            if (udsdisc.DiagnosticData == null)
            {
                Snd_Buffer.AddRange(BitConverter.GetBytes((ushort)0));
            }
            else
            {
                Length = (UInt16)udsdisc.DiagnosticData.Length;
                Snd_Buffer.AddRange(BitConverter.GetBytes(Length));
                Snd_Buffer.AddRange(udsdisc.DiagnosticData);
            }
        }

        /// <summary>
        /// A one-byte length then the UTF-8 ICCID; null or empty sends length 0 only.
        /// </summary>
        public void Parse(List<byte> Snd_Buffer, ICCIDQuery obj)
        {
            Snd_Buffer.AddRange(BitConverter.GetBytes(obj.DATA_ITEM));
            if (string.IsNullOrEmpty(obj.ICCID))
            {
                Snd_Buffer.Add(0);
            }
            else
            {
                byte[] tICCID = System.Text.Encoding.UTF8.GetBytes(obj.ICCID);
                Snd_Buffer.Add((byte)tICCID.Length);
                Snd_Buffer.AddRange(tICCID);
            }
        }

        /// <summary>
        /// One traffic value that the decoder reads back as a UInt32.
        /// </summary>
        public void Parse(List<byte> Snd_Buffer, SIMCardFlux flux)
        {
            Snd_Buffer.AddRange(BitConverter.GetBytes(flux.DATA_ITEM));
            Snd_Buffer.AddRange(BitConverter.GetBytes(flux.UsedFlux));
        }

        /// <summary>
        /// The lock status is one raw byte.
        /// </summary>
        public void Parse(List<byte> Snd_Buffer, TerminalLockCarStatus obj)
        {
            Snd_Buffer.AddRange(BitConverter.GetBytes(obj.DATA_ITEM));
            Snd_Buffer.Add(obj.LockStatus);
        }

        /// <summary>
        /// A one-byte length then the UTF-8 password; null or empty sends length 0, which the
        /// decoder turns into string.Empty.
        /// </summary>
        public void Parse(List<byte> Snd_Buffer, TerminalSDPassword obj)
        {
            Snd_Buffer.AddRange(BitConverter.GetBytes(obj.DATA_ITEM));
            if (string.IsNullOrEmpty(obj.Password))
            {
                Snd_Buffer.Add(0);
            }
            else
            {
                byte[] tPasswordbytes = System.Text.Encoding.UTF8.GetBytes(obj.Password);
                byte PasswordLength = (byte)tPasswordbytes.Length;
                Snd_Buffer.Add(PasswordLength);
                Snd_Buffer.AddRange(tPasswordbytes);
            }
        }
        #endregion



        /// <summary>
        /// 解析
        /// </summary>
        public BaseTcpProtocolEntity Decompose(byte[] Message)
        {
            // Always decodes as a response: passing true makes the overload below build a
            // TerminalParameterQueryRes.
            return Decompose(Message, true, null);
        }

        /// <summary>
        /// curobj replaces the default TerminalParameterQuery only when res is false; with res
        /// true, a fresh response entity is used and curobj is ignored. The body after the header
        /// reads as a 4-byte terminal code, a 1-byte success flag for responses only, a count byte,
        /// then each item's 2-byte code and its payload.
        /// </summary>
        public BaseTcpProtocolEntity Decompose(byte[] Message, Boolean res = false, BaseTcpProtocolEntity curobj = null)
        {
            BaseTcpProtocolEntity entity = new TerminalParameterQuery();
            if (curobj != null)
            {
                entity = curobj;
            }

            if (res)
            {
                entity = (new TerminalParameterQueryRes());
                entity.MSGSEQ = 0x0702;
            }

            int index = 0;
            // Both arguments are by ref, so the header parser can move index past the header and
            // update the entity before the body fields are read.
            this.ParseMessageHeader(Message, ref index, ref entity);
            ((TerminalParameterQuery)entity).TerminalCode = System.BitConverter.ToUInt32(Message, index);
            index = index + 4;
            if (entity is TerminalParameterQueryRes)
            {
                ((TerminalParameterQueryRes)entity).IsSuccess = System.BitConverter.ToBoolean(Message, index);
                index = index + 1;
            }

            // The count byte drives the loop; each pass reads a 2-byte code and leaves it to
            // Resolve to move index past that item's payload, so an item read with the wrong size
            // shifts every item after it.
            byte ParameterLength = Message[index];
            index = index + 1;
            // A new list is always assigned, replacing any items a supplied curobj already held.
            entity.ProtocolUnitEntities = new List<ProtocolUnitEntity>();
            for (int i = 0; i < ParameterLength; i++)
            {
                UInt16 DATA_ITEM = System.BitConverter.ToUInt16(Message, index);
                index = index + 2;
                this.Resolve(Message, ref index, DATA_ITEM, (TerminalParameterQuery)entity);
            }
            return entity;
        }

        /// <summary>
        /// Maps each code to a new item and decodes its payload in place. Codes 0x000D and 0x0010
        /// are stepped over without producing an item: 0x000D skips 4 bytes, and 0x0010 skips a
        /// length byte, that many bytes and 8 more, so a length of 6 moves index by 15. Code 0x000E
        /// and unlisted codes consume no payload bytes and add nothing.
        /// </summary>
        public void Resolve(byte[] Message, ref int index, UInt16 DATA_ITEM, TerminalParameterQuery entity)
        {
            ProtocolUnitEntity item = null;
            switch (DATA_ITEM)
            {
                case 0x0001:
                    item = Resolve(Message, ref index, DATA_ITEM, new TerminalFirmwareVersion());
                    break;
                case 0x0002:
                    item = Resolve(Message, ref index, DATA_ITEM, new TerminalServerAddress());
                    break;
                case 0x0003:
                    item = Resolve(Message, ref index, DATA_ITEM, new TerminalReportingFrequency());
                    break;
                case 0x0004:
                    item = Resolve(Message, ref index, DATA_ITEM, new TerminalMaximumSpeed());
                    break;
                case 0x0005:
                    item = Resolve(Message, ref index, DATA_ITEM, new TerminalDefaultConfigurationFile());
                    break;
                case 0x0006:
                    item = Resolve(Message, ref index, DATA_ITEM, new TerminalDormancyMode());
                    break;
                case 0x0007:
                    item = Resolve(Message, ref index, DATA_ITEM, new TerminalSDCardMemoryFrequency());
                    break;
                case 0x0008:
                    item = Resolve(Message, ref index, DATA_ITEM, new TerminalFatigueDriving());
                    break;
                case 0x0009:
                    item = Resolve(Message, ref index, DATA_ITEM, new TerminalAutomaticPhotographingInterval());
                    break;
                case 0x000A:
                    item = Resolve(Message, ref index, DATA_ITEM, new TerminalDestination());
                    break;
                case 0x000B:
                    item = Resolve(Message, ref index, DATA_ITEM, new TerminalBorderRegion());
                    break;
                case 0x000C:
                    item = Resolve(Message, ref index, DATA_ITEM, new TerminalSDCardCapacity());
                    break;
                case 0x00FD:
                    item = Resolve(Message, ref index, DATA_ITEM, new TerminalStorageDirectoryRES());
                    break;
                case 0x000F:
                    item = Resolve(Message, ref index, DATA_ITEM, new TerminalJ1939Query());
                    break;

                case 0x0F10:
                    item = Resolve(Message, ref index, DATA_ITEM, new FileTerminalUploadRes());
                    break;

                case 0x0011:
                    item = Resolve(Message, ref index, DATA_ITEM, new UDSDiagnostic());
                    break;
                case 0x0012:
                    item = Resolve(Message, ref index, DATA_ITEM, new ICCIDQuery());
                    break;
                case 0x0013:
                    item = Resolve(Message, ref index, DATA_ITEM, new SIMCardFlux());
                    break;
                case 0x0014:
                    item = Resolve(Message, ref index, DATA_ITEM, new TerminalLockCarStatus());
                    break;
                case 0x0015:
                    item = Resolve(Message, ref index, DATA_ITEM, new TerminalSDPassword());
                    break;

                case 0x000D:
                    index = index + 4;
                    break;
                case 0x0010:
                    index = index + 1 + Message[index] + 8;
                    break;
                case 0x000E:
                    break;

                default: break;
            }

            // Only codes that produced an item are added to the entity's list.
            if (item != null)
            {
                entity.ProtocolUnitEntities.Add(item);
            }
        }

        /// <summary>
        /// Reads the one-byte mode value.
        /// </summary>
        private ProtocolUnitEntity Resolve(byte[] Message, ref int index, ushort DATA_ITEM, TerminalDormancyMode item)
        {
            item.DormancyMode = Message[index];
            index = index + 1;
            return item;
        }
        /// <summary>
        /// Reads the length byte, that many UTF-8 bytes of host text (a length of 0 gives an empty
        /// string), then a UInt16 port.
        /// </summary>
        private ProtocolUnitEntity Resolve(byte[] Message, ref int index, UInt16 DATA_ITEM, TerminalServerAddress item)
        {
            int DomainOrIPLength = Message[index];
            index = index + 1;
            item.DomainOrIP = System.Text.Encoding.UTF8.GetString(Message, index, DomainOrIPLength);
            index = index + DomainOrIPLength;
            item.Port = System.BitConverter.ToUInt16(Message, index);
            index = index + 2;
            return item;
        }

        /// <summary>
        /// Reads the fixed 8-byte field and trims the zero padding that the encoder adds.
        /// </summary>
        public ProtocolUnitEntity Resolve(byte[] Message, ref int index, UInt16 DATA_ITEM, TerminalFirmwareVersion item)
        {
            item.Version = System.Text.Encoding.UTF8.GetString(Message, index, 8).TrimEnd('\0');
            index = index + 8;
            return item;
        }

        /// <summary>
        /// Reads two UInt16 values in the same order the encoder writes them.
        /// </summary>
        public ProtocolUnitEntity Resolve(byte[] Message, ref int index, UInt16 DATA_ITEM, TerminalReportingFrequency item)
        {
            item.DataUploadPeriod = System.BitConverter.ToUInt16(Message, index);
            index = index + 2;
            item.HeartBeatPeriod = System.BitConverter.ToUInt16(Message, index);
            index = index + 2;
            return item;
        }

        /// <summary>
        /// Reads the one-byte speed.
        /// </summary>
        public ProtocolUnitEntity Resolve(byte[] Message, ref int index, UInt16 DATA_ITEM, TerminalMaximumSpeed item)
        {
            item.MaxSpead = Message[index];
            index = index + 1;
            return item;
        }

        /// <summary>
        /// Mirrors the encoder: type byte, UInt16 length, then that many bytes of UTF-8 text.
        /// </summary>
        public ProtocolUnitEntity Resolve(byte[] Message, ref int index, UInt16 DATA_ITEM, TerminalDefaultConfigurationFile item)
        {
            item.ConfigType = Message[index];
            index = index + 1;
            UInt16 FileContentLength = System.BitConverter.ToUInt16(Message, index);
            index = index + 2;
            item.FileContent = System.Text.Encoding.UTF8.GetString(Message, index, FileContentLength);
            index = index + FileContentLength;
            return item;
        }

        /// <summary>
        /// Reads one UInt16 value.
        /// </summary>
        public ProtocolUnitEntity Resolve(byte[] Message, ref int index, UInt16 DATA_ITEM, TerminalSDCardMemoryFrequency item)
        {
            item.SdCarStroreageFrequency = System.BitConverter.ToUInt16(Message, index);
            index = index + 2;
            return item;
        }

        /// <summary>
        /// Reads driving time then resting time as UInt16 values.
        /// </summary>
        public ProtocolUnitEntity Resolve(byte[] Message, ref int index, UInt16 DATA_ITEM, TerminalFatigueDriving item)
        {
            item.MaximumContinuousDrivingTime = System.BitConverter.ToUInt16(Message, index);
            index = index + 2;
            item.MinimumContinuousRestingTime = System.BitConverter.ToUInt16(Message, index);
            index = index + 2;
            return item;
        }

        /// <summary>
        /// Reads one UInt16 interval.
        /// </summary>
        public ProtocolUnitEntity Resolve(byte[] Message, ref int index, UInt16 DATA_ITEM, TerminalAutomaticPhotographingInterval item)
        {
            item.AutomaticPhotographingInterval = System.BitConverter.ToUInt16(Message, index);
            index = index + 2;
            return item;
        }

        /// <summary>
        /// ReadCoords receives the offset of the count byte itself; afterwards index moves past the
        /// count and cc 10-byte pairs, so 3 coordinates advance it by 31. Coords is left unset when
        /// the count is 0.
        /// </summary>
        public ProtocolUnitEntity Resolve(byte[] Message, ref int index, UInt16 DATA_ITEM, TerminalDestination item)
        {
            byte cc = Message[index];
            if (cc > 0)
            {
                item.Coords = CoordConvert.ReadCoords(Message, index, 0);
            }

            index = index + (cc * 10 + 1);
            return item;
        }

        /// <summary>
        /// Same coordinate block as the destination item, then the CoordinateType byte that follows
        /// it.
        /// </summary>
        public ProtocolUnitEntity Resolve(byte[] Message, ref int index, UInt16 DATA_ITEM, TerminalBorderRegion item)
        {
            byte cc = Message[index];
            if (cc > 0)
            {
                item.Coords = CoordConvert.ReadCoords(Message, index, 0);
            }

            index = index + (cc * 10 + 1);
            item.CoordinateType = Message[index];
            index = index + 1;
            return item;
        }

        /// <summary>
        /// Reads capacity then remaining space as UInt16 values.
        /// </summary>
        public ProtocolUnitEntity Resolve(byte[] Message, ref int index, UInt16 DATA_ITEM, TerminalSDCardCapacity item)
        {
            item.SdCardCapacity = System.BitConverter.ToUInt16(Message, index);
            index = index + 2;
            item.SdCardSurplusStock = System.BitConverter.ToUInt16(Message, index);
            index = index + 2;
            return item;
        }

        /// <summary>
        /// Reads end-start+1 length-prefixed names and appends each to the item's
        /// FileDirectoryUnits, which must already be a list because Add is called on it directly.
        /// When the end index is below the start, no names are read.
        /// </summary>
        public ProtocolUnitEntity Resolve(byte[] Message, ref int index, UInt16 DATA_ITEM, TerminalStorageDirectoryRES item)
        {
            item.SdCardExplorerCurrnetMaxCount = System.BitConverter.ToUInt16(Message, index);
            index = index + 2;
            item.DirectoryStartingIndex = System.BitConverter.ToUInt16(Message, index);
            index = index + 2;
            item.DirectoryEndingIndex = System.BitConverter.ToUInt16(Message, index);
            index = index + 2;
            for (int i = item.DirectoryStartingIndex; i <= item.DirectoryEndingIndex; i++)
            {
                byte DirectoryNameLength = Message[index];
                index = index + 1;
                string FileDirectoryName = System.Text.Encoding.UTF8.GetString(Message, index, DirectoryNameLength);
                index = index + DirectoryNameLength;
                item.FileDirectoryUnits.Add(new FileDirectoryUnit() { FileDirectoryName = FileDirectoryName });
            }
            return item;
        }

        /// <summary>
        /// Reads a UInt16 length and then that many bytes of UTF-8 error text.
        /// </summary>
        public ProtocolUnitEntity Resolve(byte[] Message, ref int index, UInt16 DATA_ITEM, TerminalJ1939Query item)
        {
            UInt16 ErrorCodeLength = System.BitConverter.ToUInt16(Message, index);
            index = index + 2;
            item.ErrorCode = System.Text.Encoding.UTF8.GetString(Message, index, ErrorCodeLength);
            index = index + ErrorCodeLength;
            return item;
        }

        /// <summary>
        /// The name length is one byte widened to int; a length of 0 leaves UploadFileName unset
        /// and reads no text.
        /// </summary>
        public ProtocolUnitEntity Resolve(byte[] Message, ref int index, UInt16 DATA_ITEM, FileTerminalUploadRes item)
        {
            var fileinfo = item;
            int UploadFileNameLength = BitConverter.ToInt32(new byte[4] { Message[index], 0, 0, 0 }, 0);
            index = index + 1;

            if (UploadFileNameLength > 0)
            {
                fileinfo.UploadFileName = System.Text.Encoding.UTF8.GetString(Message, index, UploadFileNameLength);
                index = index + UploadFileNameLength;
            }

            fileinfo.UploadFileMaxSize = ParseReadHelper.ReadUInt32(Message, ref index);
            fileinfo.UploadFileBeginByteIndex = ParseReadHelper.ReadUInt32(Message, ref index);
            fileinfo.UploadFileEndByteIndex = ParseReadHelper.ReadUInt32(Message, ref index);
            // Rejects an end index below the begin index, or a range longer than the bytes left
            // after index. The size is summed in long so that end-begin+1 cannot wrap; for
            // example, begin 100 and end 199 needs at least 100 remaining bytes.
            if (fileinfo.UploadFileEndByteIndex < fileinfo.UploadFileBeginByteIndex
                || (long)(fileinfo.UploadFileEndByteIndex - fileinfo.UploadFileBeginByteIndex) + 1 > (long)Message.Length - index)
            {
                throw new ArgumentOutOfRangeException("Message");
            }
            uint UploadFileDataLength = fileinfo.UploadFileEndByteIndex - fileinfo.UploadFileBeginByteIndex + 1;
            byte[] UploadFileData = new byte[UploadFileDataLength];
            Buffer.BlockCopy(Message, index, UploadFileData, 0, (int)UploadFileDataLength);
            fileinfo.UploadFileData = UploadFileData;
            index = index + (int)UploadFileDataLength;
            return item;
        }

        /// <summary>
        /// Reads a block with a 2-byte length prefix, matching the encoder; the helper advances
        /// index itself.
        /// </summary>
        public ProtocolUnitEntity Resolve(byte[] Message, ref int index, UInt16 DATA_ITEM, UDSDiagnostic item)
        {
            item.DiagnosticData = ParseReadHelper.ReadBytesContainsLength(Message, ref index, 2);
            return item;
        }

        /// <summary>
        /// Reads a one-byte length then that many bytes of UTF-8 ICCID text.
        /// </summary>
        public ProtocolUnitEntity Resolve(byte[] Message, ref int index, UInt16 DATA_ITEM, ICCIDQuery item)
        {
            int ICCIDLength = Message[index];
            index = index + 1;
            item.ICCID = System.Text.Encoding.UTF8.GetString(Message, index, ICCIDLength);
            index = index + ICCIDLength;
            return item;
        }

        /// <summary>
        /// The helper reads the value and advances index itself.
        /// </summary>
        public ProtocolUnitEntity Resolve(byte[] Message, ref int index, UInt16 DATA_ITEM, SIMCardFlux item)
        {
            item.UsedFlux = ParseReadHelper.ReadUInt32(Message, ref index);
            return item;
        }

        /// <summary>
        /// The helper reads the status byte and advances index.
        /// </summary>
        public ProtocolUnitEntity Resolve(byte[] Message, ref int index, UInt16 DATA_ITEM, TerminalLockCarStatus item)
        {
            item.LockStatus = ParseReadHelper.ReadByte(Message, ref index);
            return item;
        }

        /// <summary>
        /// A length of 0 yields string.Empty rather than null, matching what the encoder sends for
        /// an empty password.
        /// </summary>
        private ProtocolUnitEntity Resolve(byte[] Message, ref int index, UInt16 DATA_ITEM, TerminalSDPassword item)
        {
            byte PasswordLength = ParseReadHelper.ReadByte(Message, ref index);
            if (PasswordLength > 0)
            {
                item.Password = System.Text.Encoding.UTF8.GetString(Message, index, PasswordLength);
                index = index + PasswordLength;
            }
            else
            {
                item.Password = string.Empty;
            }
            return item;
        }

    }
}
