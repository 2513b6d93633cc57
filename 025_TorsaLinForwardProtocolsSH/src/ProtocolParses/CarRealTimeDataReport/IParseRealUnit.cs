/*
 * 实时上报信息单元的编解码接口，按信息类型标志 InfoTag 由 CarRealTimeReportParse 选用。
 */
using TorsaLin.Forward.Protocols.SH.Entities.CarRealTimeDataReport;

namespace TorsaLin.Forward.Protocols.SH.ProtocolParses.CarRealTimeDataReport
{
    /// <summary>
    /// 实时上报信息单元解析
    /// </summary>
    public interface IParseRealUnit
    {
        /// <summary>
        /// 信息ID
        /// </summary>
        byte InfoTag { get; }

        string Summary { get; }

        /// <summary>
        /// 信息单元编码,含信息ID
        /// </summary>
        byte[] ConvertForward(BaseRealUnit entity);

        /// <summary>
        /// 从信息ID开始解码一个信息单元
        /// </summary>
        /// <param name="message"></param>
        /// <param name="offset">返回解析后的位置</param>
        BaseRealUnit Decompose(byte[] message, ref int offset);
    }
}
