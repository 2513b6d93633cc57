/*
 * Builds and parses UDP protocol frames made of a header followed by data units, with each unit
 * handled by a method looked up by AFN and FN from the plugin reflection manager. GetBuffer writes
 * the header, appends each unit's bytes, patches a length field, then adds a checksum and a
 * closing 0x16 byte. Decompose checks the minimum size, reads the header, then hands off to
 * ParseUnit, which reads a two-byte FN before each unit until only two bytes of the declared
 * length remain. One shared instance is exposed through Instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TorsaLin.Utilities.Protocol;
using torsaLin.Logs;
using TorsaLin.Utilities.Extension;


namespace TorsaLin.Protocol.Manager
{
    public class BaseUdpProtocolEntityMethod : UdpParasing, IBaseUdpProtocolEntityMethod
    {
        private PluginRefrectionManager _instanceProtocolManager;

        public static BaseUdpProtocolEntityMethod Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// 协议地址管理类
        /// </summary>
        public IPluginRefrectionManager InstanceProtocolManager
        {
            get
            {
                // Falls back lazily to the shared manager, so callers get a usable lookup unless
                // they assign one themselves.
                if (_instanceProtocolManager == null)
                {
                    this._instanceProtocolManager = PluginRefrectionManager.Instance;
                }
                return _instanceProtocolManager;
            }
            // The cast throws InvalidCastException for any IPluginRefrectionManager that is not a
            // PluginRefrectionManager.
            set { _instanceProtocolManager = (PluginRefrectionManager) value; }
        }

        /// <summary>
        /// 生成报文
        /// </summary>
        /// <param name="messageEntity"></param>
        /// <returns></returns>
        public virtual byte[] GetBuffer(BaseUdpProtocolEntity messageEntity)
        {
            List<byte> data = new List<byte>();

            this.CreateMessageHeader(ref data, messageEntity);
            foreach (var userItem in messageEntity.Units)
            {
                // A unit with no registered method is logged and left out, so the frame is still
                // sent, just without that unit.
                IUnitMethod userMethod = this.InstanceProtocolManager.GetMethod(userItem.AFN, userItem.FN);
                if (userMethod != null)
                {
                    data.AddRange(userMethod.GetBuffer(userItem));
                }
                else
                {
                    LogProvider.Create().Write(EventType.Error, string.Format("找有找到协义数据单元AFN:{0},FN:{1},的对应方法",
                        userItem.AFN, userItem.FN));
                }
            }

            // The length counts every byte after the first six, header tail plus units, written in
            // host byte order; for 20 bytes so far it is 14, giving 0x0E 0x00 on a little-endian
            // host. This relies on the header having already filled indexes 1 to 4.
            byte[] userBytes = BitConverter.GetBytes(((ushort) (data.Count - 6)));
            data[1] = userBytes[0];
            data[2] = userBytes[1];
            // The same length is written a second time into bytes 3 and 4.
            data[3] = userBytes[0];
            data[4] = userBytes[1];

            // Computed after the length patch, but GetCs starts at index 6, so the length bytes
            // are not part of the sum.
            byte cs = this.GetCs(data);
            data.Add(cs);

            data.Add((byte) 0x16);

            byte[] buff = data.ToArray();
            data.Clear();
            return buff;
        }


        /// <summary>
        /// 解析具体的数据单元
        /// </summary>
        /// <param name="messageObj"></param>
        /// <param name="protocolData"></param>
        /// <param name="offset"></param>
        /// <param name="currentOffset"></param>
        protected virtual void ParseUnit(BaseUdpProtocolEntity messageObj, byte[] protocolData, ref int offset,
            ref int currentOffset)
        {
            do
            {
                // Stops parsing when fewer than two bytes remain for the FN, instead of letting
                // BitConverter throw.
                if (offset < 0 || offset + 2 > protocolData.Length)
                {
                    LogProvider.Create().Write(EventType.Error,
                        string.Format("数据单元偏移{0}超出报文长度{1}", offset, protocolData.Length));
                    return;
                }

                //信息头 :判断协议类型,获取数据对象
                ushort fn = BitConverter.ToUInt16(protocolData, offset);
                offset = offset + 2;
                currentOffset = currentOffset + 2;
                Dictionary<ushort, IUnitMethod> funcList;
                // An AFN with no registered units gives a null funcList, and nothing is logged;
                // the loop just reads the next two bytes as another FN.
                lock (InstanceProtocolManager.UnitMethods) { InstanceProtocolManager.UnitMethods.TryGetValue(messageObj.Afn, out funcList); }
                if (funcList != null)
                {
                    IUnitMethod userUnitMethod;
                    lock (InstanceProtocolManager.UnitMethods) { funcList.TryGetValue(fn, out userUnitMethod); }
                    if (userUnitMethod != null)
                    {
                        int oldOffset = offset;

                        // The limit is whichever is smaller, the bytes left in the declared
                        // message length or the bytes left in the buffer.
                        IUnitEntity userResult = userUnitMethod.Decompose(protocolData, ref offset,
                            Math.Min(messageObj.Length - currentOffset, protocolData.Length - offset));

                        if (userResult != null)
                        {
                            // currentOffset advances only on success, by the bytes the unit
                            // consumed.
                            currentOffset = currentOffset + (offset - oldOffset);
                            messageObj.Units.Add(userResult);

                        }
                        else
                        {
                            LogProvider.Create().Write(EventType.Error,
                                string.Format("AFN:{0},FN:{1},解析数据单元时出错,数据字符串{2}", userUnitMethod.AFN,
                                    userUnitMethod.FN,
                                    protocolData.Skip(offset - currentOffset).Take(messageObj.Length).ToArray().ToHex()));
                        }
                    }
                    else//有对应功能 但无对应命令
                    {
                        LogProvider.Create().Write(EventType.Error,
                            string.Format("AFN:{0},FN:{1},解析数据单元时出错,数据字符串{2}", messageObj.Afn, fn,
                                protocolData.Skip(offset - currentOffset).Take(messageObj.Length).ToArray().ToHex()));
                    }
                }

                //继续解析下一协议数据单元

            } while ((messageObj.Length - currentOffset) > 2);
        }

        private static BaseUdpProtocolEntityMethod instance =new BaseUdpProtocolEntityMethod();


        protected byte GetCs(List<byte> bytes)
        {
            int retInt = 0;

            // The sum wraps modulo 256, so bytes 0x80, 0x90 and 0x05 after index 6 give 0x115,
            // which becomes 0x15.
            for (int i = 6; i < bytes.Count; i++)
            {
                retInt = retInt + bytes[i];
            }
            retInt = retInt % 256;

            return (byte)retInt;
        }


        public virtual BaseUdpProtocolEntity Decompose(byte[] protocolData, int receiveDataLength, int offset = 0,
           BaseUdpProtocolEntity messageObj = null)
        {
            if (messageObj == null)
            {
                // Length always takes receiveDataLength, so ParseUnit's loop is bounded by the
                // caller's value, not the buffer size.
                messageObj = new BaseUdpProtocolEntity() {Length = receiveDataLength};
            }
            else
            {
                messageObj.Length = receiveDataLength;
            }

            int currentOffset = 0;
            int newOffset = offset;
            //验证工作

            if (protocolData.Length < 8)
            {
                LogProvider.Create().Write(EventType.Error,
                    "传入的字节长度太小 长度需要超过8字节" +
                    protocolData.Skip(offset).Take((offset == 0 ? 99999 : messageObj.Length)).ToArray().ToHex());
                return messageObj;
            }
            // The header parser returns its byte count, and the unit position is the caller's
            // start offset plus that count.
            currentOffset = this.ParseMessageHeader(ref messageObj, protocolData, ref offset);
            newOffset = newOffset + currentOffset;
           
          
            this.ParseUnit(messageObj, protocolData, ref newOffset, ref currentOffset);


            // The entity is returned even when parsing stops early, so a failed or short frame
            // shows up as fewer units.
            return messageObj;
        }
    }
}
