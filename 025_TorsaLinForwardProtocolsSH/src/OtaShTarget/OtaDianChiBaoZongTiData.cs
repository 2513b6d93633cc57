/*
 * Builds a battery pack summary entity from one forward data sample. It looks up the protocol
 * configuration by the plugin's serial and finds the variable mapping for the sample's Md5Code.
 * For each of eleven named signals, it reads the signal's column number, takes the raw value,
 * passes it through the checker registered under the same name, and casts the result into the
 * entity field. It returns null when the Md5Code has no mapping.
 */
using System;
using TorsaLin.Forward.Caching;
using TorsaLin.Forward.Protocols.SH.Entities;
using TorsaLin.Forward.Protocols.SH.Entities.CarRealTimeDataReport;

namespace TorsaLin.Forward.Protocols.SH.OtaShTarget
{
    public class OtaDianChiBaoZongTiData
    {
        public DianChiBaoZongTiData TargetEntityConvert(IForwardProtocolPlugin plugin, ForwardData data)
        {
            var result = new DianChiBaoZongTiData();
            var config = ConfigCaching.Instance.ProtocolConfigureEntityDic[plugin.ProtocolSerial];
            var md5Result = config.VarMd5TableItemEntityDic;
            // Callers must handle null; an unknown Md5Code is not treated as an error.
            if (!md5Result.ContainsKey(data.SourceData.Md5Code))
            {
                return null;
            }
            var md5Model = md5Result[data.SourceData.Md5Code];
            // Each signal name must be present both in DynamicColunms and in DbcValueCheckerParse,
            // since both are read through indexers.
            var ch0 = md5Model.DynamicColunms["高压电池电流"];
            // The mapped column number is a 1-based string, so "3" selects VariablesData[2]. A
            // non-numeric entry makes int.Parse throw.
            var rtValue = data.SourceData.VariablesData[int.Parse(ch0) - 1];
            var ecValue = plugin.DbcValueCheckerParse["高压电池电流"].CheckGetValue(data.SourceData, rtValue);
            // The code does no range check before narrowing the checked value to 16 bits, so any
            // limiting has to come from the checker.
            result.GaoYaDianChiDianLiu = (UInt16) ecValue;
            ch0 = md5Model.DynamicColunms["电池电量_SOC"];
            rtValue = data.SourceData.VariablesData[int.Parse(ch0) - 1];
            ecValue = plugin.DbcValueCheckerParse["电池电量_SOC"].CheckGetValue(data.SourceData, rtValue);
            // SOC is narrowed to a single byte, matching its one-byte slot in the encoded unit.
            result.Soc = (byte) ecValue;
            ch0 = md5Model.DynamicColunms["剩余能量"];
            rtValue = data.SourceData.VariablesData[int.Parse(ch0) - 1];
            ecValue = plugin.DbcValueCheckerParse["剩余能量"].CheckGetValue(data.SourceData, rtValue);
            result.ShengYuNengLiang = (UInt16) ecValue;
            ch0 = md5Model.DynamicColunms["电池总电压"];
            rtValue = data.SourceData.VariablesData[int.Parse(ch0) - 1];
            ecValue = plugin.DbcValueCheckerParse["电池总电压"].CheckGetValue(data.SourceData, rtValue);
            result.DianChiZongDianYa = (UInt16) ecValue;
            ch0 = md5Model.DynamicColunms["单体最高温度"];
            rtValue = data.SourceData.VariablesData[int.Parse(ch0) - 1];
            ecValue = plugin.DbcValueCheckerParse["单体最高温度"].CheckGetValue(data.SourceData, rtValue);
            result.DanTiZuiGaoWenDu = (byte) ecValue;
            ch0 = md5Model.DynamicColunms["单体最低温度"];
            rtValue = data.SourceData.VariablesData[int.Parse(ch0) - 1];
            ecValue = plugin.DbcValueCheckerParse["单体最低温度"].CheckGetValue(data.SourceData, rtValue);
            result.DanTiZuiDiWenDu = (byte) ecValue;
            ch0 = md5Model.DynamicColunms["单体最高电压"];
            rtValue = data.SourceData.VariablesData[int.Parse(ch0) - 1];
            ecValue = plugin.DbcValueCheckerParse["单体最高电压"].CheckGetValue(data.SourceData, rtValue);
            result.DanTiZuiGaoDianYa = (UInt16) ecValue;
            ch0 = md5Model.DynamicColunms["单体最低电压"];
            rtValue = data.SourceData.VariablesData[int.Parse(ch0) - 1];
            ecValue = plugin.DbcValueCheckerParse["单体最低电压"].CheckGetValue(data.SourceData, rtValue);
            result.DanTiZuiDiDianYa = (UInt16) ecValue;
            ch0 = md5Model.DynamicColunms["绝缘电阻值"];
            rtValue = data.SourceData.VariablesData[int.Parse(ch0) - 1];
            ecValue = plugin.DbcValueCheckerParse["绝缘电阻值"].CheckGetValue(data.SourceData, rtValue);
            result.JueYuanDianZuZhi = (UInt16) ecValue;
            ch0 = md5Model.DynamicColunms["电池均衡激活"];
            rtValue = data.SourceData.VariablesData[int.Parse(ch0) - 1];
            ecValue = plugin.DbcValueCheckerParse["电池均衡激活"].CheckGetValue(data.SourceData, rtValue);
            result.DianChiJunHenJiHuo = (byte) ecValue;
            ch0 = md5Model.DynamicColunms["液体燃料消耗量"];
            rtValue = data.SourceData.VariablesData[int.Parse(ch0) - 1];
            ecValue = plugin.DbcValueCheckerParse["液体燃料消耗量"].CheckGetValue(data.SourceData, rtValue);
            // The fields are filled in the same order that
            // DianCdianchiBaoZongTiDataParse.ConvertForward writes them.
            result.YeTiRanLiaoXiaoHaoLiang = (UInt16) ecValue;

            // Every mapped signal has been assigned by this point. A missing name or a bad index
            // throws earlier rather than leaving a field at zero.
            return result;
        }
    }
}
