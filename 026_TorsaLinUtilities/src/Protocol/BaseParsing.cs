/*
 * Builds and reads binary frames for two wire formats. A TCP frame is built by
 * CreateMessageHeader, then the body, then CreateMessageEndless, which fills the length
 * placeholder and appends an XOR checksum and the 0x7e marker; ParseMessageHeader reads the header
 * back. UDP frames follow the same header, data, tail order, with a repeated length field and an
 * additive checksum. Multi-byte fields go through BitConverter, so they use the machine's byte
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TorsaLin.Utilities.Protocol;


namespace TorsaLin.Utilities.Protocol
{
    /// <summary>
    /// 基本TCP协议解析类
    /// </summary>
    [Serializable]
    public abstract class TcpParsing
    {
        /// <summary>
        /// 解析TCP协议包头
        /// </summary>
        /// <param name="Message">收到的报文信息</param>
        /// <param name="index">当前索引</param>
        /// <param name="Entity">目标协议信息</param>
        public virtual void ParseMessageHeader(byte[] Message, ref int index, ref BaseTcpProtocolEntity Entity)
        {
            // Reading starts at byte 1, after the 0x7e marker. On return, index points to the
            // first byte after the header.
            index = 1;
            Entity.MSGSEQ = BitConverter.ToUInt16(Message, index);
            index += 2;

            // The top bit of byte 3 is the multi-packet flag. Its low 7 bits are the high byte of
            // the length, and byte 4 is the low byte. Example on a little-endian machine:
            // 0x80,0x10 gives IsMultiPacket 1 and Length 16.
            Entity.IsMultiPacket = Message[index] >> 7;
            Entity.Length = BitConverter.ToUInt16(new byte[2] { Message[index + 1], Convert.ToByte(Message[index] & 127) }, 0);
            index += 2;


            byte usernameLength = Message[index];
            index += 1;
            Entity.UserFlag = Encoding.UTF8.GetString(Message, index, usernameLength);
            index += usernameLength;

            Entity.SEQ = BitConverter.ToUInt16(Message, index);
            index += 2;
            if (Entity.IsMultiPacket != 1) return;
            Entity.MessageTotalLength = BitConverter.ToUInt16(Message, index);
            index += 2;

            Entity.MessageCurrentSEQ = BitConverter.ToUInt16(Message, index);
            index += 2;
        }

        /// <summary>
        /// 创建命令头
        /// </summary>
        public virtual void CreateMessageHeader(BaseTcpProtocolEntity Entity, ref List<byte> Message)
        {
            Message.Add(0x7e);
            Message.AddRange(BitConverter.GetBytes(Entity.MSGSEQ));
            // These two zero bytes reserve bytes 3–4 for the length and flag, which
            // CreateMessageEndless fills once the body size is known.
            Message.AddRange(new byte[2]);
            byte tunLength = 0;
            if (string.IsNullOrEmpty(Entity.UserFlag))
            {
                Message.Add(tunLength);
            }
            else
            {
                byte[] username = Encoding.UTF8.GetBytes(Entity.UserFlag);
                tunLength = (byte)username.Length;
                Message.Add(tunLength);
                Message.AddRange(username);
            }

            Message.AddRange(BitConverter.GetBytes(Entity.SEQ));

            if (Entity.IsMultiPacket != 1) return;
            Message.AddRange(BitConverter.GetBytes(Entity.MessageTotalLength));
            Message.AddRange(BitConverter.GetBytes(Entity.MessageCurrentSEQ));
        }

        /// <summary>
        /// 创建命令尾
        /// </summary>
        public virtual void CreateMessageEndless(BaseTcpProtocolEntity Entity, ref List<byte> Message, int HeaderLength)
        {
            // HeaderLength must be the size CreateMessageHeader wrote, so datalength counts only
            // the body. Convert.ToUInt16 throws OverflowException if the value is above 65535.
            int datalength = Message.Count - HeaderLength;
            byte[] bytelength =
                System.BitConverter.GetBytes(System.Convert.ToUInt16(datalength)).Reverse().ToArray();

            // After Reverse, the high byte comes first, which is the inverse of
            // ParseMessageHeader. Example: a 3-byte body in a multi-packet frame writes 0x80,0x03.
            int value1 = bytelength[0] | (Entity.IsMultiPacket << 7);
            Message[3] = (byte)value1;
            Message[4] = bytelength[1];

            byte result = 0;
            // The checksum XORs only the body bytes. A body of 0x01,0x02,0x04 yields 0x07.
            for (int i = HeaderLength; i < Message.Count; i++)
                CheckSum(ref result, Message[i]);
            Message.Add(result);
            Message.Add(0x7e);
        }

        /// <summary>
        /// 校验和
        /// </summary>
        public virtual void CheckSum(ref byte Result, byte bt)
        {
            Result = BitConverter.GetBytes(Result ^ bt)[0];
        }
    }

    /// <summary>
    /// UDP协议解析类
    /// </summary>
    public class UdpParasing
    {

        /// <summary>
        /// 创建UDP协议的共有协议头
        /// </summary>
        protected virtual void CreateMessageHeader(ref List<byte> Snd_Terminal_Buffer, BaseUdpProtocolEntity Entity)
        {
            // Bytes 1–4 are length placeholders between two 0x68 bytes. The header is 14 bytes:
            // control at 6, terminal code at 7–10, zero at 11, AFN at 12 and sequence at 13.
            Snd_Terminal_Buffer.AddRange(new byte[] { 0x68, 0, 0, 0, 0, 0x68 });
            switch (Entity.Afn)
            {
                case 0x00:
                    {
                        //控制_域C
                        Snd_Terminal_Buffer.Add(0x0b);
                        break;
                    }
                default:
                    {
                        //控制_域C 上行
                        Snd_Terminal_Buffer.Add(0x43);
                        break;
                    }
            }
            //地址_域A
            Snd_Terminal_Buffer.AddRange(BitConverter.GetBytes(Entity.TerminalCode));
            //地址_域A3
            Snd_Terminal_Buffer.Add(0x00);
            //功能码_AFN
            Snd_Terminal_Buffer.Add(Entity.Afn);
            //序列域 SEQ
            switch (Entity.Afn)
            {
                case 0x00:
                    {
                        // The high nibble is 0x6 for AFN 0x00 and 0x7 otherwise, so Seq 3 with AFN
                        // 0x00 gives 0x63.
                        Snd_Terminal_Buffer.Add(BitConverter.GetBytes(0x60 | Entity.Seq)[0]);
                        break;
                    }
                default:
                    {
                        Snd_Terminal_Buffer.Add(BitConverter.GetBytes(0x70 | Entity.Seq)[0]);
                        break;
                    }
            }

        }

        /// <summary>
        /// 创建UDP协议的公共协议尾
        /// </summary>
        protected virtual void CreateMessageEndless(ref List<byte> Snd_Terminal_Buffer, BaseUdpProtocolEntity Entity)
        {
            Snd_Terminal_Buffer.AddRange(new byte[2] { 0x00, 0x16 });

            // The length excludes the six leading bytes and the two trailing ones, and it is
            // written twice. A header-only frame of 16 bytes stores 08 00 08 00.
            byte[] length = BitConverter.GetBytes(Snd_Terminal_Buffer.Count - 8);
            Snd_Terminal_Buffer[0x1] = length[0];
            Snd_Terminal_Buffer[0x2] = length[1];

            Snd_Terminal_Buffer[0x3] = length[0];
            Snd_Terminal_Buffer[0x4] = length[1];
            byte r = 0;
            for (int i = 0x6; i < Snd_Terminal_Buffer.Count - 2; i++)
                CheckSUM(ref r, (Snd_Terminal_Buffer)[i]);
            Snd_Terminal_Buffer[Snd_Terminal_Buffer.Count - 2] = r;
        }

        /// <summary>
        /// 解析UDP协议公共包头
        /// </summary>
        protected virtual int ParseMessageHeader(ref BaseUdpProtocolEntity Entity, byte[] Message, ref int offset)
        {
            // Positions are relative to offset, which stays unchanged. The returned 14 is where
            // the data starts relative to offset.
            int index = 0x6;
            Entity.Answer = ((Message[index + offset] & 0xf) == 0x01);
            index++;
            Entity.TerminalCode = BitConverter.ToUInt32(Message, index + offset);
            index += 5;
            Entity.Afn = Message[index + offset];
            index += 0x1;
            Entity.Seq = System.Convert.ToByte((Message[index + offset] & 0xf));
            index += 0x1;
            return index;
        }

        /// <summary>
        /// 校验和
        /// </summary>
        protected virtual void CheckSUM(ref byte result, byte bt)
        {
            // This is a sum mod 256: 0xF0 + 0x20 leaves 0x10.
            int bValue = BitConverter.ToInt32(new byte[4] { bt, 0, 0, 0 }, 0);
            int rValue = BitConverter.ToInt32(new byte[4] { result, 0, 0, 0 }, 0);
            result = BitConverter.GetBytes(rValue + bValue)[0];
        }
    }
}
