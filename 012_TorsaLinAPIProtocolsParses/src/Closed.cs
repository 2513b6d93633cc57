/*
 * Builds and parses the close-connection message, whose body is only the bytes of the entity's
 * Data value. Create appends it between the header and CreateMessageEndless and then escapes the
 * whole list. Decompose reads the header and then reads Data as a 2-byte unsigned value.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TorsaLin.Utilities.Protocol;
using TorsaLin.Utilities.Extension;
using TorsaLin.API.Protocols.Entitys;


namespace TorsaLin.API.Protocols.Parses
{
    public class Closed : TcpParsing, ITcpParse
    {
        static string summary = "关闭连接";

        #region ITcpParse 成员

        public ushort MSGSEQ
        {
            get { return 0x0F0F; }
        }

        public byte[] Create(BaseTcpProtocolEntity Entity)
        {
            ClosedEntity e = Entity as ClosedEntity;
            // Any other entity type gives null.
            if (e == null)
                return null;
            List<byte> list = new List<byte>(200);
            CreateMessageHeader(Entity, ref list);

            //消息体起始长度位置
            int start = list.Count;

            //消息体
            byte[] user_bytes = BitConverter.GetBytes(e.Data);
            // The body length is whatever BitConverter produces for the type of Data. Decompose
            // reads back two bytes, so the two sides agree only while Data is a 16-bit value.
            list.AddRange(user_bytes);

            CreateMessageEndless(Entity, ref list, start);
            return ByteEx.Escape(list);
        }

        public BaseTcpProtocolEntity Decompose(byte[] Message)
        {
            BaseTcpProtocolEntity entity = new ClosedEntity();
            int arrIndex = 0;
            ParseMessageHeader(Message, ref arrIndex, ref entity);

            // With fewer than two bytes after the header, Data keeps its default.
            if (arrIndex >= 0 && arrIndex + 2 <= Message.Length)
                (entity as ClosedEntity).Data = BitConverter.ToUInt16(Message, arrIndex);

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
