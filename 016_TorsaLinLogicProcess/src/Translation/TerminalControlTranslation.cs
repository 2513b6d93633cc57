/*
 * Converts API terminal control requests (MSGSEQ 1797) into UDP frames with AFN 0x05, turning each
 * DATA_ITEM into a terminal unit through Resolve(ProtocolUnitEntity, byte). GetTerminalEntity
 * walks the request's units, adds each mapped one and logs a warning for each unmapped one. The
 * reverse direction throws NotSupportedException, because control responses are handled in logic
 * processing rather than here.
 */
using System;
using TorsaLin.Utilities;
using TorsaLin.Utilities.Protocol;
using TorsaLin.API.Protocols.Entitys;
using System.Diagnostics;
using TorsaLin.Utilities.LogicInterface;
using TorsaLin.Entities.UnitEntities;
using torsaLin.Logs;
using TorsaLin.API.Protocols.Entitys.Controls;
namespace TorsaLin.Logic.Process.Translation
{
    /// <summary>
    /// 终端控制指令转换
    /// </summary>
    public class TerminalControlTranslation : ITranslation
    {
        private static string summary = "终端控制指令转换";
        /// <summary>
        /// 将InComAPI控制实体转换为统一对象接口
        /// </summary>
        /// <param name="torsalinAPiProtocol"></param>
        /// <returns></returns>
        public BaseUdpProtocolEntity GetTerminalEntity(BaseTcpProtocolEntity torsalinAPiProtocol)
        {
            // The frame is created before the type check, so input that is not a TerminalControl
            // still returns a frame carrying only Afn, with no terminal code or units.
            BaseUdpProtocolEntity resultEntity = new BaseUdpProtocolEntity()
                {
                    Afn = Afn
                };
            var controlEntity = torsalinAPiProtocol as TerminalControl;
            if (controlEntity != null)
            {
                resultEntity.TerminalCode = controlEntity.TerminalCode;
                if (controlEntity.ProtocolUnitEntities != null)
                {
                    foreach (var unit in controlEntity.ProtocolUnitEntities)
                    {
                        // An unmapped item is logged and skipped, while the remaining items are
                        // still added. A request with items 1 and 6 therefore yields one unit.
                        var result = Resolve(unit, Afn);
                        if (result != null)
                        {
                            resultEntity.Units.Add(result);
                        }
                        else
                        {
                            LogProvider.Create().Write(EventType.Warn, string.Format("没有找到incomAPI协议对应的转换方法MSGSEQ:{0},DATA_ITEM:{1}", controlEntity.MSGSEQ, unit.DATA_ITEM));
                        }
                    }
                }
            }
            return resultEntity;
        }
        /// <summary>
        /// 将终端实体转换为InComAPI实体
        /// </summary>
        /// <param name="torsalinAPiProtocol"></param>
        /// <returns></returns>
        public BaseTcpProtocolEntity GetTorsaLinAPIEntity(BaseUdpProtocolEntity terminalEntity, BaseTcpProtocolEntity torsalinAPiProtocol = null)
        {
            throw new NotSupportedException("控制指令不支持由此方法 ,请在逻辑处理中对Resoonse回应进行处理");
        }
        /// <summary>
        /// 终端控制回应实体
        /// </summary>
        /// <param name="terminalEntity"></param>
        /// <returns></returns>
        public BaseTcpProtocolEntity TerminalControlRES(BaseUdpProtocolEntity terminalEntity)
        {
            throw new NotSupportedException("控制指令不支持由此方法 ,请在逻辑处理中对Resoonse回应进行处理");
        }
        /// <summary>
        /// 支持的AFN
        /// </summary>
        public byte Afn
        {
            get { return 0x05; }
        }
        /// <summary>
        /// 由自定义终端数据项转换为终端数据单元
        /// </summary>
        protected ProtocolUnitEntity Resolve(IUnitEntity unitEntity)
        {
            throw new NotSupportedException("没有编写相应代码");
        }
        /// <summary>
        /// 根据终端协议实体数据单元转换为终端实体数据单元
        /// </summary>
        protected IUnitEntity Resolve(ProtocolUnitEntity unitEntity, byte afn)
        {
            switch (unitEntity.DATA_ITEM)
            {
                // Items 1 to 8 map to single-bit FN values 1 << (n - 1). For example, item 3 gives
                // 4 and item 5 gives 16.
                case 1: return new BaseFNEntity() { AFN = afn, FN = 1 };
                case 2: return new BaseFNEntity() { AFN = afn, FN = 2 };
                case 3: return new BaseFNEntity() { AFN = afn, FN = 4 };
                case 4: return new BaseFNEntity() { AFN = afn, FN = 8 };
                case 5: return new BaseFNEntity() { AFN = afn, FN = 16 };
                // Item 6 has no case, so it falls through to null.
                case 7: return new BaseFNEntity() { AFN = afn, FN = 64 };
                case 8:
                    {
                        // A direct cast, so a DATA_ITEM of 8 whose unit is not a CheckTime throws
                        // InvalidCastException and aborts the whole conversion.
                        var unit = (CheckTime)unitEntity;
                        return new ControlEntityF8() { AFN = afn, FN = 0x0080, CurrentTime = unit.Date };
                    }
                // Item 9 combines bits 256 and 16, giving FN 272.
                case 9: return new BaseFNEntity() { AFN = afn, FN = 256 + 16 };
                case 11: 
                     {
                         // As with item 8, a unit that is not a DelSdFileORDir throws
                         // InvalidCastException. The FN is left to ControlEntityF31 itself rather
                         // than set here.
                         var unit = (DelSdFileORDir)unitEntity;
                         return new ControlEntityF31() { AFN = afn, FileOrDirectory = unit.FileName };
                    }
            }
            // Null signals the caller to log and skip. Item 10 and any item above 11 end here.
            return null;
        }
        /// <summary>
        /// 硬件版本
        /// </summary>
        public int Ver
        {
            get { return 0; }
        }
        /// <summary>
        /// 功能描述
        /// </summary>
        public string Summary
        {
            get { return summary; }
        }
        /// <summary>
        /// 当前转换方法支持的MSGSEQ
        /// </summary>
        public ushort MSGSEQ
        {
            // Key the dispatcher uses to pick this translation for API control messages.
            get { return 1797; }
        }
    }
}
