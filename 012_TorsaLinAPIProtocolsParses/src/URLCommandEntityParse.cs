/*
 * Encodes and decodes a URL command for a terminal. The fields, in order, are: a 4-byte terminal
 * code, a 2-byte Type, the URL with a 2-byte length prefix, a one-byte validity flag, then user
 * name and password each with a one-byte length prefix. Text goes through ToGBK on the way out and
 * ReadGBK on the way in. Create and Decompose walk the same order, so any change to one must be
 * mirrored in the other.
 */
namespace TorsaLin.API.Protocols.Parses
{
    using TorsaLin.API.Protocols.Entitys;
    using TorsaLin.Utilities.Extension;
    using TorsaLin.Utilities.Protocol;
    using System;
    using System.Collections.Generic;

    public class URLCommandEntityParse : TcpParsing, ITcpParse
    {
        public byte[] Create(BaseTcpProtocolEntity Entity)
        {
            // This is a direct cast, so a wrong entity type throws InvalidCastException instead of
            // returning null as the other Create methods here do.
            URLCommandEntity entity = (URLCommandEntity) Entity;
            List<byte> SndBuffer = new List<byte>(200);
            base.CreateMessageHeader(entity, ref SndBuffer);
            // This is the header length, passed to CreateMessageEndless after the body.
            int count = SndBuffer.Count;
            byte[] bytes = BitConverter.GetBytes(entity.TerminalCode);
            SndBuffer.AddRange(bytes);
            SndBuffer.AddRange(BitConverter.GetBytes(entity.Type));
            // A null or empty URL is written as length 0 with no bytes after it.
            if (string.IsNullOrEmpty(entity.URL))
            {
                ushort num2 = 0;
                SndBuffer.AddRange(BitConverter.GetBytes(num2));
            }
            else
            {
                byte[] sourceBytes = entity.URL.ToGBK();
                // The prefix is the encoded byte count, not the character count. A URL encoding to
                // 40 bytes writes 40 and then those bytes. Beyond 65535 bytes, the ushort cast
                // keeps only the low 16 bits.
                ushort num3 = (ushort) sourceBytes.Length;
                SndBuffer.AddRange(BitConverter.GetBytes(num3));
                SndBuffer.AddRange(sourceBytes);
            }
            // The flag byte sits between the URL and the credentials even when all three strings
            // are empty.
            SndBuffer.Add(entity.UserNamePasswordIsValid);
            if (string.IsNullOrEmpty(entity.UserName))
            {
                byte num4 = 0;
                SndBuffer.Add(num4);
            }
            else
            {
                byte[] buffer3 = entity.UserName.ToGBK();
                // The prefix is one byte, so a 300-byte name writes 44 (300 mod 256) as its length
                // yet appends all 300 bytes.
                byte num5 = (byte) buffer3.Length;
                SndBuffer.Add(num5);
                SndBuffer.AddRange(buffer3);
            }
            if (string.IsNullOrEmpty(entity.Password))
            {
                byte num6 = 0;
                SndBuffer.Add(num6);
            }
            else
            {
                byte[] buffer4 = entity.Password.ToGBK();
                // The password follows the same one-byte length rule as the user name.
                byte num7 = (byte) buffer4.Length;
                SndBuffer.Add(num7);
                SndBuffer.AddRange(buffer4);
            }
            base.CreateMessageEndless(entity, ref SndBuffer, count);
            return SndBuffer.Escape();
        }

        public BaseTcpProtocolEntity Decompose(byte[] Message)
        {
            BaseTcpProtocolEntity Entity = new URLCommandEntity();
            int Index = 0;
            base.ParseMessageHeader(Message, ref Index, ref Entity);
            ((URLCommandEntity) Entity).TerminalCode = BitConverter.ToUInt32(Message, Index);
            Index += 4;
            URLCommandEntity entity = Entity as URLCommandEntity;
            // Each ParseReadHelper call advances Index past what it reads, in the same order
            // Create wrote the fields.
            entity.Type = ParseReadHelper.ReadUshort(Message, ref Index);
            ushort length = ParseReadHelper.ReadUshort(Message, ref Index);
            entity.URL = ParseReadHelper.ReadGBK(Message, ref Index, length);
            entity.UserNamePasswordIsValid = ParseReadHelper.ReadByte(Message, ref Index);
            byte num2 = ParseReadHelper.ReadByte(Message, ref Index);
            // These lengths are single bytes, so a decoded user name or password spans at most 255
            // bytes.
            entity.UserName = ParseReadHelper.ReadGBK(Message, ref Index, (int) num2);
            byte num3 = ParseReadHelper.ReadByte(Message, ref Index);
            entity.Password = ParseReadHelper.ReadGBK(Message, ref Index, (int) num3);
            return entity;
        }

        public ushort MSGSEQ
        {
            get
            {
                return 0x7d0;
            }
        }

        public string Summary
        {
            get
            {
                return " 终端文件下载/上传/升级程序URL";
            }
        }

        public int Ver
        {
            get
            {
                return 1;
            }
        }
    }
}
