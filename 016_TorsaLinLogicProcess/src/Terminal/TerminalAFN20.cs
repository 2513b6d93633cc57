/*
 * Receives a UDP packet from a terminal, checks that the terminal is online, optionally queues an
 * acknowledgement, then passes each data unit in the packet to its own unit handler. If the
 * terminal is missing from OnlineTerminalManager, the data is dropped. A console and trace message
 * is written if BaseTerminalCache knows the terminal, and a warning is logged if it does not.
 * Units are dispatched through PluginRefrectionManager.GetLogicUnitMethod by each unit's AFN and
 * FN. A unit without a handler is logged as an error and skipped, and the remaining units are
 * still processed.
 */
using System;
using TorsaLin.Core;
using TorsaLin.Core.TerminalSend;
using TorsaLin.DataProvider.Cache;
using TorsaLin.Entities.DataEntities;
using TorsaLin.Entities.UnitEntities;
using torsaLin.Logs;
using TorsaLin.Utilities;
using TorsaLin.Utilities.DataAccess;
using TorsaLin.Utilities.LogicInterface;
using TorsaLin.Utilities.Pool;
using TorsaLin.Utilities.Protocol;

namespace TorsaLin.Logic.Process.Terminal
{
    /// <summary>
    /// 整车故障
    /// </summary>
    public class TerminalAFN20 : IUdpLogic
    {
        private IBaseUdpProtocolEntityMethod udpProtocolEntityMethod;
        private IPluginRefrectionManager pluginRefrectionManager;

        #region IUdpLogic成员
        /// <summary>
        /// 得到AFN.
        /// </summary>
        public byte Afn
        {
            get { return 0x20; }
        }


        private static string summary = "整车故障";
        /// <summary>
        /// 摘要
        /// </summary>
        public string Summary
        {
            get { return summary; }
        }

        /// <summary>
        /// 业务逻辑处理
        /// </summary>
        public void BeginWork(WaitUdpProcessEntity sourceEntity)
        {
            BaseUdpProtocolEntity entity = sourceEntity.ProtocolEntity;
            if (entity == null)
                return;
            // Only online terminals are processed. The cache lookup below serves only to choose
            // which message to write.
            var cterminal = OnlineTerminalManager.Instance.Find(entity.TerminalCode);
            if (cterminal==null)
            {
                var terminal = BaseTerminalCache.Create().Query(entity.TerminalCode);
                if (terminal!=null)
                {
                    string info = string.Format("终端:'{0}({1})' 不在线,数据丢弃.",
                        terminal.BarCode, terminal.TerminalCode.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    System.Diagnostics.Trace.WriteLine(info);
                    Console.WriteLine(info);
                }
                else
                {
                    LogProvider.Create().Write(EventType.Warning, "终端:'" + entity.TerminalCode + "' 不存在,数据丢弃.");
                }
                return;
            }
            //需求把确认数据放到前面...
            if (entity.Answer)//等于true就是应答数据包..
            {
                // The acknowledgement is queued before any unit is processed, so it is pushed even
                // if a later unit handler fails.
                var resentity = new BaseUdpProtocolEntity();//确认数据,应答
                resentity.TerminalCode = entity.TerminalCode;
                resentity.Answer = true;
                // The acknowledgement reuses the incoming Seq and carries AFN 0 with a single unit
                // whose FN is 1.
                resentity.Seq = entity.Seq;
                resentity.Afn = (byte)0;
                resentity.Units.Add(new BaseFNEntity { AFN = resentity.Afn, FN = (ushort)1 });
                // The last argument is a text tag. For example, a packet with Afn 0x20 and Seq 5
                // gives "Sanf:20,Sseq5", because ToString("X") writes 0x20 as 20.
                TerminalSendBuffer.Instance.Push(resentity, cterminal, sourceEntity.Point,
                    string.Format("Sanf:{0},Sseq{1}", entity.Afn.ToString("X"), entity.Seq));//发送应答数据
            }
            foreach (var item in entity.Units)
            {
                // AFN and FN come from each unit rather than from the packet, so units in one
                // packet can reach different handlers.
                var lmethod = PluginRefrectionManager.GetLogicUnitMethod(item.AFN, item.FN);
                if (lmethod != null)
                {
                    // Each handler receives the whole packet, the online terminal and the source
                    // entity, not just its own unit.
                    lmethod.Process(entity, cterminal, sourceEntity);
                }
                else
                {
                    LogProvider.Create().Write(EventType.Error, string.Format("系统没有找到对应的 数据单元处理逻辑,请确认是否添加 AFN:{0},FN:{1}", item.AFN, item.FN));
                }
            }
        }

        /// <summary>
        /// 版本
        /// </summary>
        public int Ver
        {
            get { return 0; }
        }

        /// <summary>
        /// 协议内容处理,UDP方法处理
        /// </summary>
        public IBaseUdpProtocolEntityMethod ProtocolEntityMethod
        {
            get { return udpProtocolEntityMethod; }
            set { udpProtocolEntityMethod = value; }
        }
        /// <summary>
        /// 命名空间解析器.
        /// </summary>
        public IPluginRefrectionManager PluginRefrectionManager
        {
            get { return pluginRefrectionManager; }
            set { pluginRefrectionManager = value; }
        }

        #endregion
    }
    
}
