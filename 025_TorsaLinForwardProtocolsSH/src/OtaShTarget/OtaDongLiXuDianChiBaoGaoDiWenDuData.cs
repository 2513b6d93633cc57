/*
 * Performs the same configuration and Md5Code check as the battery summary converter and returns
 * null when there is no mapping. Otherwise it returns a temperature entity whose values are set in
 * code rather than read from the sample.
 */
using System.Collections.Generic;
using TorsaLin.Forward.Caching;
using TorsaLin.Forward.DBEntity;
using TorsaLin.Forward.Protocols.SH.Entities;
using TorsaLin.Forward.Protocols.SH.Entities.CarRealTimeDataReport;

namespace TorsaLin.Forward.Protocols.SH.OtaShTarget
{
    public class OtaDongLiXuDianChiBaoGaoDiWenDuData
    {
        public DongLiXuDianChiBaoGaoDiWenDuData TargetEntityConvert(IForwardProtocolPlugin plugin,
            ForwardData data)
        {
            var config = ConfigCaching.Instance.ProtocolConfigureEntityDic[plugin.ProtocolSerial];
            var md5Result = config.VarMd5TableItemEntityDic;
            if (!md5Result.ContainsKey(data.SourceData.Md5Code))
            {
                return null;
            }


            // The result does not depend on data beyond Md5Code: a total of 1 and one list entry
            // holding 1, 2 and 3.
            return new DongLiXuDianChiBaoGaoDiWenDuData()
            {
                DongLiXuDianChiBaoTotal = 1,
                List = new List<DianChiBaoZuiDiZuiGaoWenDuData>
                 {
                    new DianChiBaoZuiDiZuiGaoWenDuData() {DianChiBaoZuiDiWenDuData = 1,
                    DianChiBaoZuiGaoWenDuData = 2,DongLiXuDianChiXuHao = 3}
                 }
            };
        }
    }
}
