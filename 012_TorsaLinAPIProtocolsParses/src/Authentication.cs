/*
 * Builds and parses the authentication message, whose body is a length-prefixed UTF-8 key followed
 * by a one-byte client type. Create writes the shared header, notes where the body starts, appends
 * the body, passes that start offset to CreateMessageEndless and returns the escaped bytes.
 * Decompose reads the header first and then reads the body from the index it leaves.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TorsaLin.Utilities.Protocol;
using TorsaLin.Utilities.Extension;
using TorsaLin.API.Protocols.Entitys;

namespace TorsaLin.API.Protocols.Parses
{
    public class Authentication : TcpParsing, ITcpParse
    {
        static string summary = "登录";

        #region ITcpParse 成员

        public ushort MSGSEQ
        {
            get { return 257; }
        }

        public byte[] Create(BaseTcpProtocolEntity Entity)
        {
            // Any other entity type gives null instead of a message.
            AuthenticationEntity e = Entity as AuthenticationEntity;
            if (e == null)
                return null;
            List<byte> list = new List<byte>(200);
            CreateMessageHeader(Entity, ref list);

            //消息体起始长度位置
            int start = list.Count;

            //消息体
            byte[] user_bytes = Encoding.UTF8.GetBytes(e.Key);
            // Key must not be null, since Encoding.GetBytes throws on null. The prefix is the
            // first BitConverter byte of the Int32 length, so a 5-byte key is written as 5
            // followed by its five bytes.
            list.Add(BitConverter.GetBytes(user_bytes.Length)[0]);
            list.AddRange(user_bytes);
            list.Add(e.ClientType);

            CreateMessageEndless(Entity, ref list, start);
            return ByteEx.Escape(list);
        }

        public BaseTcpProtocolEntity Decompose(byte[] Message)
        {
            BaseTcpProtocolEntity entity = new AuthenticationEntity();
            int arrIndex = 0;
            ParseMessageHeader(Message, ref arrIndex, ref entity);

            if (arrIndex >= 0 && arrIndex < Message.Length)
            {
                byte len = Message[arrIndex];
                arrIndex++;
                // Clamps the declared length to the bytes that remain. For example, a prefix of 10
                // with 4 bytes left decodes only those 4, and ClientType then keeps its default.
                int available = Math.Min((int)len, Message.Length - arrIndex);
                (entity as AuthenticationEntity).Key = Encoding.UTF8.GetString(Message, arrIndex, available);
                arrIndex += available;
                if (arrIndex < Message.Length)
                    (entity as AuthenticationEntity).ClientType = Message[arrIndex];
            }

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
