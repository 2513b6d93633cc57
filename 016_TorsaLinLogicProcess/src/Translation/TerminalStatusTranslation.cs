/*
 * Turns the terminal's status-query reply into the API's parameter-query response; only the
 * terminal-to-API direction produces anything. GetTorsaLinAPIEntity ignores its second argument
 * and delegates to TerminalParameterQueryRES, which passes each terminal unit through Resolve and
 * keeps the non-null results. The only unit recognised is FN 1 of class QueryStatusEntityF1, which
 * becomes a TerminalFirmwareVersion. GetTerminalEntity always throws.
 */
using System.Collections.Generic;
using TorsaLin.API;
using TorsaLin.API.Protocols.Entitys;
using TorsaLin.API.Protocols.Entitys.ParameterQuery;
using TorsaLin.Entities.UnitEntities;
using TorsaLin.Utilities.Protocol;

namespace TorsaLin.Logic.Process.Translation
{
    /// <summary>
    /// 终端状态查询转换
    /// </summary>
    public class TerminalStatusTranslation : ITranslation
    {
        /// <summary>
        /// 暂时没用
        /// </summary>
        /// <param name="torsalinAPiProtocol"></param>
        public Utilities.Protocol.BaseUdpProtocolEntity GetTerminalEntity(BaseTcpProtocolEntity torsalinAPiProtocol)
        {
            // Every call throws; no API-to-terminal status message is built here.
            throw new System.NotSupportedException();
            
        }

        /// <summary>
        /// 终端--》incomapi
        /// </summary>
        /// <param name="terminalEntity"></param>
        /// <param name="torsalinAPiProtocol"></param>
        /// <returns></returns>
        public TorsaLin.Utilities.Protocol.BaseTcpProtocolEntity GetTorsaLinAPIEntity(TorsaLin.Utilities.Protocol.BaseUdpProtocolEntity terminalEntity, TorsaLin.Utilities.Protocol.BaseTcpProtocolEntity torsalinAPiProtocol = null)
        {

            // Any API entity passed as the second argument is ignored, and a new response is
            // always built.
            return this.TerminalParameterQueryRES(terminalEntity);
        }

        /// <summary>
        /// 终端参数查询 响应
        /// </summary>
        /// <param name="terminalEntity"></param>
        /// <returns></returns>
        public TorsaLin.Utilities.Protocol.BaseTcpProtocolEntity TerminalParameterQueryRES(TorsaLin.Utilities.Protocol.BaseUdpProtocolEntity terminalEntity)
        {
            // The response is a query response carrying the terminal's code.
            var re = new TerminalParameterQueryRes()
            {
                TerminalCode = terminalEntity.TerminalCode
            };
            // If Units is null, ProtocolUnitEntities is never assigned. If Units is present, even
            // with no recognised units, the result is an empty list.
            if (terminalEntity.Units != null)
            {
                re.ProtocolUnitEntities = new List<ProtocolUnitEntity>();
                foreach (var i in terminalEntity.Units)
                {
                    TorsaLin.Utilities.Protocol.ProtocolUnitEntity t = null;
                    // Units that Resolve does not recognise come back null and are dropped without
                    // logging.
                    t = this.Resolve(i);
                    if (t != null)
                    {
                        re.ProtocolUnitEntities.Add(t);
                    }
                }
            }
            return re;
        }


        /// <summary>
        /// 终端状态设置
        /// </summary>
        public byte Afn { get { return 0x0D; } }

        /// <summary>
        /// 解析参数转换成incom 协议，参数为终端id
        /// </summary>
        /// <param name="unitEntity"></param>
        /// <returns></returns>
        protected ProtocolUnitEntity Resolve(IUnitEntity unitEntity)
        {
            ProtocolUnitEntity re = null;


            // Only FN 1 is handled. Every other FN falls to the default case and yields null.
            switch (unitEntity.FN)
            {
                case 0x01:
                    {
                        // The type test guards the cast, so an FN 1 unit of another class yields
                        // null instead of throwing.
                        if (unitEntity is QueryStatusEntityF1)
                        {
                            // The Fireware value becomes the API firmware Version.
                            var entity =  (QueryStatusEntityF1)(object)unitEntity;
                            re = new TerminalFirmwareVersion
                                     {
                                         Version = entity.Fireware
                                     };
                            break;
                        }

                        break;
                    }
                default:
                    break;
            }
            return re;
        }


        /// <summary>
        /// 解析参数转换成incom 协议，参数为终端id
        /// </summary>
        /// <param name="unitEntity"></param>
        /// <param name="afn"></param>
        /// <returns></returns>
        protected IUnitEntity Resolve(ProtocolUnitEntity unitEntity, byte afn)
        {
            IUnitEntity re = null;
            // No DATA_ITEM has a case, so this overload returns null for every input.
            switch (unitEntity.DATA_ITEM)
            {
                default:
                    break;
            }
            return re;
        }

        /// <summary>
        /// 接口版本 0 含义未定
        /// </summary>
        public int Ver { get { return 0; } }

        /// <summary>
        /// A single static text shared by every instance and exposed through Summary.
        /// </summary>
        private static string summary = "终端状态查询转换";

        /// <summary>
        /// summary
        /// </summary>
        public string Summary
        {
            get { return summary; }
        }

        /// <summary>
        /// MSGSEQ
        /// </summary>
        public ushort MSGSEQ
        {
            // A fixed message sequence value returned for every call.
            get { return 1811; }
        }
    }
}
