/*
 * Builds and parses the heartbeat message, which has a header and an empty body. Create notes the
 * body start and passes it straight to CreateMessageEndless with nothing appended. Decompose
 * returns after reading the header.
 */
using System.Collections.Generic;
using TorsaLin.Utilities.Protocol;
using TorsaLin.Utilities.Extension;
using TorsaLin.API.Protocols.Entitys;


namespace TorsaLin.API.Protocols.Parses
{
    public class HEARTBEATParse : TcpParsing, ITcpParse
    {
        public ushort MSGSEQ
        {
            get { return 0x0E0E; }
        }
        public byte[] Create(BaseTcpProtocolEntity Entity)
        {
            // Any other entity type gives null.
            HEARTBEAT Obj = Entity as HEARTBEAT;
            if (Obj == null)
                return null;
            List<byte> list = new List<byte>(200);
            CreateMessageHeader(Entity, ref list);

            //消息体起始长度位置
            int start = list.Count;

            CreateMessageEndless(Entity, ref list, start);
            return ByteEx.Escape(list);
        }

        public BaseTcpProtocolEntity Decompose(byte[] Message)
        {
            BaseTcpProtocolEntity entity = new HEARTBEAT();
            int arrIndex = 0;
            ParseMessageHeader(Message, ref arrIndex, ref entity);

            return entity;
        }
        /// <summary>
        /// Backs Ver, and only the private setter writes it.
        /// </summary>
        private int _ver;
        public int Ver
        {
            get { return _ver; }
            private set
            {
                _ver = value;
            }
        }

        /// <summary>
        /// 摘要
        /// </summary>
        public string Summary
        {
            get { return "心跳包"; }
        }


    }
}
