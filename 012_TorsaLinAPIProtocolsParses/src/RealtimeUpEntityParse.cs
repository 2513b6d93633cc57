/*
 * Converts a RealtimeUpEntity to and from a flat binary frame: Create writes a message header,
 * then each field group through its own helper into one growing byte list, then the tail, and
 * applies the escape step. Decompose reverses this, passing one read cursor by reference through a
 * matching chain of helpers, so the write helpers and the decompose helpers must handle the same
 * fields in the same order with the same widths. Numbers use BitConverter's platform byte order.
 * Strings and byte blocks carry a length prefix. The optional expansion block at the end is
 * rebuilt through ExpandConverts, a lookup table filled once per instance in the constructor.
 */
using TorsaLin.API.Protocols.Entitys;
using TorsaLin.Utilities.Extension;
using TorsaLin.Utilities.Protocol;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TorsaLin.API.Protocols.Parses
{
    /// <summary>
    /// 解析用于内部通讯的实时数据互传协议
    /// </summary>
    public class RealtimeUpEntityParse : TcpParsing, ITcpParse
    {
        /// <summary>
        /// 构建供适配使用的中转数据字典
        /// </summary>
        public Dictionary<long, BaseExpand> ExpandConverts { get; set; }

        /// <summary>
        /// Scans the assembly that defines BaseExpand for types whose direct base type is
        /// BaseExpand, creates one instance of each with its parameterless constructor, and keys it
        /// by its ExDatamsg. Types deriving from BaseExpand only indirectly are not included. Two
        /// such types with the same ExDatamsg make ToDictionary throw, so the parser cannot be
        /// constructed.
        /// </summary>
        public RealtimeUpEntityParse()
        {
            if (ExpandConverts == null)
                ExpandConverts = new Dictionary<long, BaseExpand>();
            ExpandConverts = typeof(BaseExpand).Assembly.GetTypes().Where<Type>(p => p.BaseType == typeof(BaseExpand)).
                Select<Type, BaseExpand>(p => Activator.CreateInstance(p) as BaseExpand).ToDictionary<BaseExpand, long>(p => p.ExDatamsg);
        }

        #region ITcpParse 成员

        public ushort MSGSEQ
        {
            get { return 0xEAAA; }
        }

        /// <summary>
        /// Returns null when the entity is not a RealtimeUpEntity. Otherwise the body follows the
        /// header in a fixed order that Decompose reads back field for field.
        /// </summary>
        public byte[] Create(BaseTcpProtocolEntity Entity)
        {
            RealtimeUpEntity entity = Entity as RealtimeUpEntity;
            if (entity == null) return null;
            List<Byte> Snd_Buffer = new List<byte>(1024);
            CreateMessageHeader(Entity, ref Snd_Buffer);
            // The body's start offset is handed to CreateMessageEndless, which finishes the frame
            // from that position.
            int pos = Snd_Buffer.Count;
            byte[] Buff = BitConverter.GetBytes(entity.TerminalCode);
            Snd_Buffer.AddRange(Buff);
            AxisParse(Snd_Buffer, entity);
            StateValuesParse(Snd_Buffer, entity);
            ConstantValuesParse(Snd_Buffer, entity);
            DiagnosticsParse(Snd_Buffer, entity);
            // Written as a bare 4-byte value with no helper; Decompose reads it straight back with
            // BitConverter.ToInt32.
            Snd_Buffer.AddRange(BitConverter.GetBytes(entity.DBCVariableNameCount));
            TransparentTransmissionParse(Snd_Buffer, entity);
            DataForwardingParse(Snd_Buffer, entity);
            DriveidBastationID(Snd_Buffer, entity);
            Snd_Buffer.Add(entity.AerialStatus);
            LastGPSPosition(Snd_Buffer, entity);
            Snd_Buffer.AddRange(BitConverter.GetBytes(entity.TotalRunningTime));
            Expand(Snd_Buffer, entity);
            CreateMessageEndless(Entity, ref Snd_Buffer, pos);
            return Snd_Buffer.Escape();
        }

        /// <summary>
        /// Each value is widened to an 8-byte double, so a decimal with more significant digits
        /// than a double holds comes back rounded when AxisDecompose casts it back to decimal.
        /// </summary>
        public void AxisParse(List<byte> Snd_Buffer, RealtimeUpEntity entity)
        {
            Snd_Buffer.AddRange(BitConverter.GetBytes((Double)entity.AccelerometerX));
            Snd_Buffer.AddRange(BitConverter.GetBytes((Double)entity.AccelerometerY));
            Snd_Buffer.AddRange(BitConverter.GetBytes((Double)entity.AccelerometerZ));
            Snd_Buffer.AddRange(BitConverter.GetBytes((Double)entity.Terminal_CIR_Temp));
        }

        /// <summary>
        /// Each flag goes out at the width of its own property type; StateValuesDecompose reads
        /// each one back as a 4-byte Int32, in this order.
        /// </summary>
        public void StateValuesParse(List<byte> Snd_Buffer, RealtimeUpEntity entity)
        {
            Snd_Buffer.AddRange(BitConverter.GetBytes(entity.IsGPSPosition));
            Snd_Buffer.AddRange(BitConverter.GetBytes(entity.IsCanHasData));
            Snd_Buffer.AddRange(BitConverter.GetBytes(entity.IsMainPowerExists));
            Snd_Buffer.AddRange(BitConverter.GetBytes(entity.IsSlopOver));
            Snd_Buffer.AddRange(BitConverter.GetBytes(entity.IsHypervelocity));
            Snd_Buffer.AddRange(BitConverter.GetBytes(entity.Destination));
            Snd_Buffer.AddRange(BitConverter.GetBytes(entity.IsLock));
            Snd_Buffer.AddRange(BitConverter.GetBytes(entity.IsVehicleHasFault));
            Snd_Buffer.AddRange(BitConverter.GetBytes(entity.LockCarEquipmentState));
            Snd_Buffer.AddRange(BitConverter.GetBytes(entity.TerminalState));
            Snd_Buffer.AddRange(BitConverter.GetBytes(entity.IsCache));
            Snd_Buffer.AddRange(BitConverter.GetBytes(entity.IsTravel));
            Snd_Buffer.AddRange(BitConverter.GetBytes(entity.IsRealtimeCoordinate));
            Snd_Buffer.AddRange(BitConverter.GetBytes(entity.SleepMode));
            Snd_Buffer.AddRange(BitConverter.GetBytes(entity.IsTriedDrive));
            Snd_Buffer.AddRange(BitConverter.GetBytes(entity.ChargeDischarge));
            Snd_Buffer.AddRange(BitConverter.GetBytes(entity.SDCardError));
            Snd_Buffer.AddRange(BitConverter.GetBytes(entity.CANError));
        }

        public void ConstantValuesParse(List<byte> Snd_Buffer, RealtimeUpEntity entity)
        {
            Snd_Buffer.AddRange(BitConverter.GetBytes(entity.AutoID));
            Snd_Buffer.AddRange(BitConverter.GetBytes(entity.IsHasDynamic));
            byte[] buff;
            // Short string field: one length byte, then the UTF-8 bytes. Empty or null writes only
            // a 0 byte. For example, "ABC" becomes 03 41 42 43, and ReadString with its default
            // one-byte prefix reads it back.
            if (string.IsNullOrEmpty(entity.ErrorCode))
            {
                Snd_Buffer.Add(0);
            }
            else
            {
                buff = Encoding.UTF8.GetBytes(entity.ErrorCode);
                Snd_Buffer.Add((byte)buff.Length);
                Snd_Buffer.AddRange(buff);
            }
            Snd_Buffer.AddRange(BitConverter.GetBytes(entity.GPRSSignalStrength));
            Snd_Buffer.AddRange(BitConverter.GetBytes(entity.ResetNumber));
            Snd_Buffer.AddRange(BitConverter.GetBytes(entity.Voltage1));
            Snd_Buffer.AddRange(BitConverter.GetBytes(entity.Voltage2));
            if (string.IsNullOrEmpty(entity.ClientDBCMD5Value))
            {
                Snd_Buffer.Add(0);
            }
            else
            {
                buff = Encoding.UTF8.GetBytes(entity.ClientDBCMD5Value);
                Snd_Buffer.Add((byte)buff.Length);
                Snd_Buffer.AddRange(buff);
            }
            // Coordinates and GPS values are decimals sent as doubles, eight bytes each.
            Snd_Buffer.AddRange(BitConverter.GetBytes((Double)entity.Latitude));
            Snd_Buffer.AddRange(BitConverter.GetBytes((Double)entity.Longitude));
            Snd_Buffer.AddRange(BitConverter.GetBytes((Double)entity.Altitude));
            Snd_Buffer.AddRange(BitConverter.GetBytes((Double)entity.GPSCarSpeed));
            Snd_Buffer.AddRange(BitConverter.GetBytes((Double)entity.GPSDirection));
            Snd_Buffer.AddRange(BitConverter.GetBytes((Double)entity.GPSMileage));
            Snd_Buffer.AddRange(BitConverter.GetBytes(entity.Switching));
            Snd_Buffer.AddRange(BitConverter.GetBytes(entity.AlarmType));
            // Times travel as their 64-bit tick count. The DateTime rebuilt from ticks on the
            // reading side has an unspecified Kind.
            Snd_Buffer.AddRange(BitConverter.GetBytes(entity.AlarmBeginTime.Ticks));
            Snd_Buffer.AddRange(BitConverter.GetBytes(entity.StateParameters));
            Snd_Buffer.AddRange(BitConverter.GetBytes(entity.TravelTime.Ticks));
        }

        /// <summary>
        /// Uses a two-byte length prefix, unlike the one-byte strings above. Empty or null writes
        /// 00 00, which DiagnosticsDecompose reads as an empty string.
        /// </summary>
        public void DiagnosticsParse(List<byte> Snd_Buffer, RealtimeUpEntity entity)
        {
            if (string.IsNullOrEmpty(entity.DiagnosisResult))
            {
                Snd_Buffer.Add(0);
                Snd_Buffer.Add(0);
            }
            else
            {
                var buff = Encoding.UTF8.GetBytes(entity.DiagnosisResult);
                Snd_Buffer.AddRange(BitConverter.GetBytes((UInt16)buff.Length));
                Snd_Buffer.AddRange(buff);
            }
        }

        public void TransparentTransmissionParse(List<byte> Snd_Buffer, RealtimeUpEntity entity)
        {
            // Three single-byte header values come first, then the content block.
            Snd_Buffer.Add(entity.PassthroughVersion);
            Snd_Buffer.Add(entity.PassthroughSeq);
            Snd_Buffer.Add(entity.PassthroughMode);
            if (entity.PassthroughContext == null)
            {
                Snd_Buffer.AddRange(BitConverter.GetBytes((UInt16)0));
            }
            else
            {
                // The UInt16 prefix is capped at 0xffff, and only that many bytes follow. For
                // example, a 70000-byte context is sent as length 65535 followed by its first
                // 65535 bytes, so the prefix always matches what is written.
                Snd_Buffer.AddRange(BitConverter.GetBytes((UInt16)Math.Min(entity.PassthroughContext.Length, 0xffff)));
                if (entity.PassthroughContext.Length > 0xffff)
                {
                    Snd_Buffer.AddRange(entity.PassthroughContext.Take(0xffff));
                }
                else
                {
                    Snd_Buffer.AddRange(entity.PassthroughContext);
                }
            }
        }

        public void DataForwardingParse(List<byte> Snd_Buffer, RealtimeUpEntity entity)
        {
            if (entity.Data == null)
            {
                Snd_Buffer.AddRange(BitConverter.GetBytes((UInt16)0));
            }
            else
            {
                // The element count is a UInt16 of the array length. Each element is then a
                // presence byte: 0 for null, or 1 followed by the value as an 8-byte double. For
                // example, { 2.5, null } becomes 02 00 | 01 <8 bytes> | 00.
                Snd_Buffer.AddRange(BitConverter.GetBytes((UInt16)entity.Data.Length));
                foreach (var data in entity.Data)
                {
                    if (data == null)
                        Snd_Buffer.Add(0);
                    else
                    {
                        Snd_Buffer.Add(1);
                        Snd_Buffer.AddRange(BitConverter.GetBytes((double)data.Value));
                    }
                }
            }
            // StatusData, GPSData and DynamicData use the same capped UInt16-prefixed block format
            // as the passthrough content. A null block is written as a zero length.
            if (entity.StatusData == null)
            {
                Snd_Buffer.AddRange(BitConverter.GetBytes((UInt16)0));
            }
            else
            {
                Snd_Buffer.AddRange(BitConverter.GetBytes((UInt16)Math.Min(entity.StatusData.Length, 0xffff)));
                if (entity.StatusData.Length > 0xffff)
                {
                    Snd_Buffer.AddRange(entity.StatusData.Take(0xffff));
                }
                else
                {
                    Snd_Buffer.AddRange(entity.StatusData);
                }
            }
            if (entity.GPSData == null)
            {
                Snd_Buffer.AddRange(BitConverter.GetBytes((UInt16)0));
            }
            else
            {
                Snd_Buffer.AddRange(BitConverter.GetBytes((UInt16)Math.Min(entity.GPSData.Length, 0xffff)));
                if (entity.GPSData.Length > 0xffff)
                {
                    Snd_Buffer.AddRange(entity.GPSData.Take(0xffff));
                }
                else
                {
                    Snd_Buffer.AddRange(entity.GPSData);
                }
            }
            if (entity.DynamicData == null)
            {
                Snd_Buffer.AddRange(BitConverter.GetBytes((UInt16)0));
            }
            else
            {
                Snd_Buffer.AddRange(BitConverter.GetBytes((UInt16)Math.Min(entity.DynamicData.Length, 0xffff)));
                if (entity.DynamicData.Length > 0xffff)
                {
                    Snd_Buffer.AddRange(entity.DynamicData.Take(0xffff));
                }
                else
                {
                    Snd_Buffer.AddRange(entity.DynamicData);
                }
            }
        }

        /// <summary>
        /// Two UTF-8 strings, each with a two-byte length prefix, and 00 00 when null or empty.
        /// </summary>
        public void DriveidBastationID(List<byte> Snd_Buffer, RealtimeUpEntity entity)
        {
            byte[] buff;
            if (string.IsNullOrEmpty(entity.Driverid))
            {
                Snd_Buffer.Add(0);
                Snd_Buffer.Add(0);
            }
            else
            {
                buff = Encoding.UTF8.GetBytes(entity.Driverid);
                Snd_Buffer.AddRange(BitConverter.GetBytes((UInt16)buff.Length));
                Snd_Buffer.AddRange(buff);
            }
            if (string.IsNullOrEmpty(entity.BaseStationid))
            {
                Snd_Buffer.Add(0);
                Snd_Buffer.Add(0);
            }
            else
            {
                buff = Encoding.UTF8.GetBytes(entity.BaseStationid);
                Snd_Buffer.AddRange(BitConverter.GetBytes((UInt16)buff.Length));
                Snd_Buffer.AddRange(buff);
            }
        }

        /// <summary>
        /// Three 8-byte fields make 24 bytes in all. Decompose checks this width before reading
        /// them.
        /// </summary>
        public void LastGPSPosition(List<byte> Snd_Buffer, RealtimeUpEntity entity)
        {
            Snd_Buffer.AddRange(BitConverter.GetBytes(entity.LatitudeGPSPosition));
            Snd_Buffer.AddRange(BitConverter.GetBytes(entity.LongitudeGPSPosition));
            Snd_Buffer.AddRange(BitConverter.GetBytes(entity.TravelTimeGPSPosition.Ticks));
        }

        /// <summary>
        /// The expansion block starts with an 8-byte Exmsg. A null RealExpand writes eight zero
        /// bytes, which reads back as Exmsg 0 and ends the block.
        /// </summary>
        public void Expand(List<byte> Snd_Buffer, RealtimeUpEntity entity)
        {
            if (entity.RealExpand == null)
            {
                Snd_Buffer.AddRange(new byte[8]);
            }
            else
            {
                Snd_Buffer.AddRange(BitConverter.GetBytes(entity.RealExpand.Exmsg));
                // With Exmsg 0 nothing else follows, matching the early return in ExpandDecompose.
                if (entity.RealExpand.Exmsg == 0)
                    return;
                if (entity.RealExpand.Expand == null)
                {
                    // Ten zero bytes stand for an 8-byte ExDatamsg of 0 plus a zero UInt16 JSON
                    // length, so the reader still finds both fields.
                    Snd_Buffer.AddRange(new byte[10]);
                    return;
                }
                Snd_Buffer.AddRange(BitConverter.GetBytes(entity.RealExpand.Expand.ExDatamsg));
                var buff = entity.RealExpand.Expand.ToJson();
                // Two placeholder bytes are reserved for the JSON length. They are overwritten
                // once the UTF-8 byte count is known, because that count can differ from the
                // string's character count.
                var pos = Snd_Buffer.Count;
                Snd_Buffer.Add(0);
                Snd_Buffer.Add(0);
                var jsondata = Encoding.UTF8.GetBytes(buff);
                Snd_Buffer.AddRange(jsondata);
                var len = BitConverter.GetBytes((ushort)jsondata.Length);
                Snd_Buffer[pos] = len[0];
                Snd_Buffer[pos + 1] = len[1];
            }
        }


        /// <summary>
        /// Builds a RealtimeUpEntity and passes the single index cursor by reference through every
        /// helper. Each read advances the cursor by the width it consumed. A message shorter than a
        /// field it reaches makes the BitConverter call or the array access throw.
        /// </summary>
        public BaseTcpProtocolEntity Decompose(byte[] Message)
        {
            BaseTcpProtocolEntity entity = new RealtimeUpEntity();
            int index = 0;
            ParseMessageHeader(Message, ref index, ref entity);
            RealtimeUpEntity en = (RealtimeUpEntity)entity;
            // The 4-byte terminal code is read as Int32 and reinterpreted as UInt32.
            en.TerminalCode = (UInt32)this.ReadInt32(Message, ref index);
            this.AxisDecompose(Message, ref index, en);
            this.StateValuesDecompose(Message, ref index, en);
            this.ConstantValuesDecompose(Message, ref index, en);
            this.DiagnosticsDecompose(Message, ref index, en);
            en.DBCVariableNameCount = BitConverter.ToInt32(Message, index);
            index += 4;
            this.TransparentTransmissionDecompose(Message, ref index, en);
            this.DataForwardingDecompose(Message, ref index, en);
            this.DriveidBastationIDDecompose(Message, ref index, en);
            en.AerialStatus = ReadByte(Message, ref index);
            // The last-GPS block (24 bytes) is read only when more than 24 bytes remain after the
            // cursor. The running time is read only when more than 8 bytes remain after that. A
            // shorter message leaves those properties unset and moves straight on to the expansion
            // block.
            if (Message.Length > index + 24)
            {
                this.LastGPSPositionDecompose(Message, ref index, en);
                if (Message.Length > index + 8)
                {
                    en.TotalRunningTime = this.ReadUlong(Message, ref index);
                }
            }
            // Always runs, even when the optional fields above were skipped.
            this.ExpandDecompose(Message, ref index, en);
            return en;
        }

        public void AxisDecompose(byte[] Message, ref int index, RealtimeUpEntity entity)
        {
            // Doubles are cast back to decimal; the cast throws for NaN, infinity or values
            // outside decimal range.
            entity.AccelerometerX = (decimal)ReadDouble(Message, ref index);
            entity.AccelerometerY = (decimal)ReadDouble(Message, ref index);
            entity.AccelerometerZ = (decimal)ReadDouble(Message, ref index);
            entity.Terminal_CIR_Temp = (decimal)ReadDouble(Message, ref index);
        }

        public void StateValuesDecompose(byte[] Message, ref int index, RealtimeUpEntity entity)
        {
            // Each flag is consumed as 4 bytes regardless of its property type.
            entity.IsGPSPosition = ReadInt32(Message, ref index);
            entity.IsCanHasData = ReadInt32(Message, ref index);
            entity.IsMainPowerExists = ReadInt32(Message, ref index);
            entity.IsSlopOver = ReadInt32(Message, ref index);
            entity.IsHypervelocity = ReadInt32(Message, ref index);
            entity.Destination = ReadInt32(Message, ref index);
            entity.IsLock = ReadInt32(Message, ref index);
            entity.IsVehicleHasFault = ReadInt32(Message, ref index);
            entity.LockCarEquipmentState = ReadInt32(Message, ref index);
            entity.TerminalState = ReadInt32(Message, ref index);
            entity.IsCache = ReadInt32(Message, ref index);
            entity.IsTravel = ReadInt32(Message, ref index);
            entity.IsRealtimeCoordinate = ReadInt32(Message, ref index);
            entity.SleepMode = ReadInt32(Message, ref index);
            entity.IsTriedDrive = ReadInt32(Message, ref index);
            entity.ChargeDischarge = ReadInt32(Message, ref index);
            entity.SDCardError = ReadInt32(Message, ref index);
            entity.CANError = ReadInt32(Message, ref index);
        }

        public void ConstantValuesDecompose(byte[] Message, ref int index, RealtimeUpEntity entity)
        {
            entity.AutoID = ReadUlong(Message, ref index);
            // One byte; BitConverter.ToBoolean treats any nonzero byte as true.
            entity.IsHasDynamic = ReadBool(Message, ref index);
            // One-byte length prefix, as written by ConstantValuesParse.
            entity.ErrorCode = ReadString(Message, ref index);
            entity.GPRSSignalStrength = ReadInt32(Message, ref index);
            entity.ResetNumber = ReadInt32(Message, ref index);
            entity.Voltage1 = ReadDouble(Message, ref index);
            entity.Voltage2 = ReadDouble(Message, ref index);
            entity.ClientDBCMD5Value = ReadString(Message, ref index);
            entity.Latitude = (decimal)ReadDouble(Message, ref index);
            entity.Longitude = (decimal)ReadDouble(Message, ref index);
            entity.Altitude = (decimal)ReadDouble(Message, ref index);
            entity.GPSCarSpeed = (decimal)ReadDouble(Message, ref index);
            entity.GPSDirection = (decimal)ReadDouble(Message, ref index);
            entity.GPSMileage = (decimal)ReadDouble(Message, ref index);
            entity.Switching = ReadInt32(Message, ref index);
            entity.AlarmType = ReadInt32(Message, ref index);
            // Ticks are read unsigned and cast to Int64 before the DateTime constructor. That
            // constructor throws when the value is outside the valid tick range.
            entity.AlarmBeginTime = new DateTime((Int64)ReadUlong(Message, ref index));
            entity.StateParameters = (Int64)ReadUlong(Message, ref index);
            entity.TravelTime = new DateTime((Int64)ReadUlong(Message, ref index));
        }

        public void DiagnosticsDecompose(byte[] Message, ref int index, RealtimeUpEntity entity)
        {
            // Two-byte length prefix, matching DiagnosticsParse.
            entity.DiagnosisResult = ReadString(Message, ref index, 2);
        }

        public void TransparentTransmissionDecompose(byte[] Message, ref int index, RealtimeUpEntity entity)
        {
            entity.PassthroughVersion = ReadByte(Message, ref index);
            entity.PassthroughSeq = ReadByte(Message, ref index);
            entity.PassthroughMode = ReadByte(Message, ref index);
            // Two-byte length prefix, matching the capped UInt16 written by
            // TransparentTransmissionParse.
            entity.PassthroughContext = ReadBytes(Message, ref index, 2);
        }

        public void DataForwardingDecompose(byte[] Message, ref int index, RealtimeUpEntity entity)
        {
            UInt16 dataLen = ReadUshort(Message, ref index);
            // The array is sized from the count first, so every slot starts as null.
            entity.Data = new decimal?[dataLen];
            if (dataLen > 0)
            {
                for (int i = 0; i < dataLen; i++)
                {
                    // A presence byte of 1 is followed by an 8-byte double. For any other value no
                    // double is read and the slot stays null, so only 0 and 1 keep the cursor
                    // aligned with what DataForwardingParse writes.
                    switch (ReadByte(Message, ref index))
                    {
                        case 0:
                            entity.Data[i] = null;
                            break;
                        case 1:
                            entity.Data[i] = (decimal)ReadDouble(Message, ref index);
                            break;
                    }
                }
            }
            // Each of the three blocks is a UInt16 length followed by that many bytes. A zero
            // length gives an empty array, not null.
            entity.StatusData = ReadBytes(Message, ref index, 2);
            entity.GPSData = ReadBytes(Message, ref index, 2);
            entity.DynamicData = ReadBytes(Message, ref index, 2);
        }


        public void DriveidBastationIDDecompose(byte[] Message, ref int index, RealtimeUpEntity entity)
        {
            entity.Driverid = ReadString(Message, ref index, 2);
            entity.BaseStationid = ReadString(Message, ref index, 2);
        }

        public void LastGPSPositionDecompose(byte[] Message, ref int index, RealtimeUpEntity entity)
        {
            entity.LatitudeGPSPosition = ReadDouble(Message, ref index);
            entity.LongitudeGPSPosition = ReadDouble(Message, ref index);
            entity.TravelTimeGPSPosition = new DateTime((Int64)ReadUlong(Message, ref index));
        }

        public void ExpandDecompose(byte[] Message, ref int index, RealtimeUpEntity entity)
        {
            // A RealExpand is always assigned, even when the block is empty, so callers see an
            // object with Exmsg 0 rather than null.
            entity.RealExpand = new RealExpand();
            entity.RealExpand.Exmsg = (long)ReadUlong(Message, ref index);
            if (entity.RealExpand.Exmsg == 0)
                return;
            // This second 8-byte value is the key into ExpandConverts, written from
            // Expand.ExDatamsg by Expand().
            var exmsg = (long)ReadUlong(Message, ref index);
            var json = ReadBytes(Message, ref index, 2);
            BaseExpand expand;
            // The JSON bytes have already been consumed, so the cursor stays aligned either way.
            // For an unregistered key, no Expand is assigned.
            if (ExpandConverts.TryGetValue(exmsg, out expand))
            {
                // The registered instance acts as a template. FromJson is called on it and its
                // result becomes the entity's Expand, with the key copied back onto it.
                entity.RealExpand.Expand = expand.FromJson(Encoding.UTF8.GetString(json, 0, json.Length));
                entity.RealExpand.Expand.ExDatamsg = exmsg;
            }
        }
        #endregion

        #region Read 

        /// <summary>
        /// Each reader takes a value at the cursor in BitConverter byte order and advances the
        /// cursor by that value's width: 8, 4, 2, 1, 8 and 1 bytes in turn.
        /// </summary>
        protected Double ReadDouble(Byte[] Message, ref int index)
        {
            Double data = BitConverter.ToDouble(Message, index);
            index = index + 8;
            return data;
        }

        protected int ReadInt32(Byte[] Message, ref int index)
        {
            int data = BitConverter.ToInt32(Message, index);
            index = index + 4;
            return data;
        }

        protected ushort ReadUshort(byte[] Message, ref int index)
        {
            ushort data = BitConverter.ToUInt16(Message, index);
            index = index + 2;
            return data;
        }

        public byte ReadByte(byte[] Message, ref int index)
        {
            byte data = Message[index];
            index = index + 1;
            return data;
        }

        protected ulong ReadUlong(byte[] Message, ref int index)
        {
            ulong data = BitConverter.ToUInt64(Message, index);
            index = index + 8;
            return data;
        }

        protected bool ReadBool(byte[] Message, ref int index)
        {
            bool data = BitConverter.ToBoolean(Message, index);
            index = index + 1;
            return data;
        }

        /// <summary>
        /// ContentLenByte picks the prefix width: 1 reads a single length byte, 2 reads a UInt16.
        /// Any other value reads no prefix and returns an empty array without moving the cursor.
        /// Array.Copy throws if the stated length runs past the end of the message.
        /// </summary>
        protected byte[] ReadBytes(byte[] Message, ref int index, int ContentLenByte = 1)
        {
            byte[] data = new byte[0];
            int len = 0;
            switch (ContentLenByte)
            {
                case 1:
                    len = Message[index];
                    index = index + 1;
                    break;
                case 2:
                    len = ReadUshort(Message, ref index);
                    break;
            }

            data = new byte[len];
            Array.Copy(Message, index, data, 0, len);
            index = index + len;
            return data;
        }

        /// <summary>
        /// Decodes the length-prefixed block as UTF-8. A zero length yields an empty string.
        /// </summary>
        protected string ReadString(byte[] Message, ref int index, int ContentLenByte = 1)
        {
            var buff = ReadBytes(Message, ref index, ContentLenByte);
            if (buff != null)
            {
                return Encoding.UTF8.GetString(buff, 0, buff.Length);
            }
            else return string.Empty;
        }
        #endregion

        #region ITcpParse 成员

        /// <summary>
        /// Constant version value reported through ITcpParse.
        /// </summary>
        public int Ver
        {
            get { return 20150127; }
        }

        public string Summary
        {
            get
            {
                return summary;
            }
        }

        private static string summary = "用于内部通讯的实时数据互传实体解析方法";

        #endregion
    }
}
