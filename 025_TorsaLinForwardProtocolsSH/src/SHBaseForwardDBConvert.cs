/*
 * Holds the framing shared by the message parsers. CreateHeader writes the start markers, command
 * unit, serial number, VIN, encryption mode and a length placeholder. The caller then appends its
 * body and calls CreateMessageEndless, which patches the real length into the header, XORs the
 * frame into a checksum and closes it. ParsingMessageHeader reads the same header fields back and
 * leaves the offset at the body.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TorsaLin.Utilities.Extension;

namespace TorsaLin.Forward.Protocols.SH
{
    public class SHBaseForwardDBConvert
    {
        private static readonly byte[] startTag = new byte[] { 0x23,0X23};
        private Encoding Gbk = Encoding.GetEncoding("GBK");
        private int crcindex = 0;
        public int MessageType { get; set; }

        public virtual List<byte> CreateHeader(List<byte> buffer, SHBaseForwardProtocol entity)
        {
            buffer.Add(0x7e);
            buffer.AddRange(startTag);
            buffer.AddRange(entity.CmdUnit.GetBuffer());
            buffer.AddRange(BitConverter.GetBytes(SwapEndian.SwapUInt16(entity.SerialNumber)));
            // The VIN is GBK-encoded into a fixed 17-byte field, zero-padded when shorter and cut
            // when longer.
            var vin = new byte[17];
            if (!string.IsNullOrEmpty(entity.Vin))
            {
                var temp = Gbk.GetBytes(entity.Vin);
                Buffer.BlockCopy(temp, 0, vin, 0, Math.Min(vin.Length, temp.Length));
            }
            buffer.AddRange(vin);
            buffer.Add(entity.EncryptionMode);
            buffer.AddRange(BitConverter.GetBytes(SwapEndian.SwapUInt16(entity.Length)));
            return buffer;
        }


        /// <summary>
        /// 组包结束
        /// </summary>
        public void CreateMessageEndless(List<byte> buffer, int bodyBeginIndex)
        {
            // The length counts the whole frame, including the checksum and end byte about to be
            // added. It lands at indices 25 and 26 only when CmdUnit.GetBuffer yields two bytes,
            // making the header 1 + 2 + 2 + 2 + 17 + 1 = 25 bytes before it.
            var length = (ushort)(buffer.Count + 2);
            var lenBytes = BitConverter.GetBytes(SwapEndian.SwapUInt16(length));
            buffer[25] = lenBytes[0];
            buffer[26] = lenBytes[1];
            // The checksum starts at index 0, so it covers the leading 0x7e and the length just
            // patched in; the length must be written before this loop.
            var checksum = buffer[crcindex];
            for (var i = crcindex + 1; i < buffer.Count; i++)
            {
                checksum ^= buffer[i];
            }

            buffer.Add(checksum);
            buffer.Add(0x7e);
        }


        public void ParsingMessageHeader(SHBaseForwardProtocol entity, byte[] message, ref int index)
        {
            // The three framing bytes are skipped without being checked.
            index = index + 3;
            var cmd = message.ReadByte(ref index);
            var ret = message.ReadByte(ref index);
            entity.CmdUnit = new ForwardCmdUnit
            {
                CmdTag = cmd,
                RetTag = ret
            };
            entity.SerialNumber = SwapEndian.SwapUInt16(message.ReadUshort(ref index));
            entity.Vin = Gbk.GetString(message.ReadBytes(ref index, 17));
            entity.EncryptionMode = message.ReadByte(ref index);
            entity.Length = SwapEndian.SwapUInt16(message.ReadUshort(ref index));
        }
    }
}
