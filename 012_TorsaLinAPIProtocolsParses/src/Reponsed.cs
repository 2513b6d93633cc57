/*
 * Builds and reads the general response frame, which after the message header carries the source
 * serial, the source message sequence, a one-byte result and a response code. Create writes them
 * in that order, then adds the tail and applies the escape step, and Decompose reads them back in
 * the same order.
 */
using TorsaLin.API.Protocols.Entitys;
using TorsaLin.Utilities.Extension;
using TorsaLin.Utilities.Protocol;
using System;
using System.Collections.Generic;
using System.Text;

namespace TorsaLin.API.Protocols.Parses
{
    public class Reponsed : TcpParsing, ITcpParse
    {
        #region ITcpParse 成员

        public ushort MSGSEQ
        {
            get { return 0; }
        }

        /// <summary>
        /// Returns null unless the entity is a ResponsedEntity. pos marks the body start for
        /// CreateMessageEndless.
        /// </summary>
        public byte[] Create(BaseTcpProtocolEntity Entity)
        {
            ResponsedEntity resent = Entity as ResponsedEntity;
            if (resent == null) return null;
            List<Byte> Snd_Buffer = new List<byte>(30);
            CreateMessageHeader(Entity, ref Snd_Buffer);
            int pos = Snd_Buffer.Count;
            byte[] Buff = BitConverter.GetBytes(resent.SrcSerial);
            Snd_Buffer.AddRange(Buff);
            Buff = BitConverter.GetBytes(resent.SrcMSGSEQ);
            Snd_Buffer.AddRange(Buff);
            Snd_Buffer.Add(resent.Result);//0成功，其他为失败
            Buff = BitConverter.GetBytes(resent.ResponseCode);//应答码，可扩展
            Snd_Buffer.AddRange(Buff);
            CreateMessageEndless(Entity, ref Snd_Buffer, pos);
            return Snd_Buffer.Escape();
        }

        public BaseTcpProtocolEntity Decompose(byte[] Message)
        {
            BaseTcpProtocolEntity Model = new ResponsedEntity();
            int index = 0;
            ParseMessageHeader(Message, ref index, ref Model);
            ((ResponsedEntity)Model).SrcSerial = BitConverter.ToUInt16(Message, index);
            index += 2;
            ((ResponsedEntity)Model).SrcMSGSEQ = BitConverter.ToUInt16(Message, index);
            index += 2;
            ((ResponsedEntity)Model).Result = Message[index];
            index++;
            ((ResponsedEntity)Model).ResponseCode = BitConverter.ToUInt16(Message, index);
            return Model;
        }

        #endregion

        #region ITcpParse 成员


        public int Ver
        {
            get { return 0; }
        }

        public string Summary
        {
            get { return summary; }
        }
        #endregion

        private static string summary = "通用应答";
    }
}
