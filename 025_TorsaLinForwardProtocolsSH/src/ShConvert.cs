/*
 * 遥测记录 ForwardData 转为上海平台车辆实时上报（0x02）：定位与累计里程取自记录字段
 * （经纬度以百万分之一度计），驱动电机、高低温和电池包总体数据经映射表与值检查器取自 VariablesData；
 * 记录的 Md5Code 不在映射表中时只带定位与里程。
 */
using System.Collections.Generic;
using TorsaLin.Forward.Caching;
using TorsaLin.Forward.Protocols.SH.Entities;
using TorsaLin.Forward.Protocols.SH.Entities.CarRealTimeDataReport;
using TorsaLin.Forward.Protocols.SH.OtaShTarget;

namespace TorsaLin.Forward.Protocols.SH
{
    /// <summary>
    /// 遥测数据转上海平台实体
    /// </summary>
    public class ShConvert
    {
        /// <summary>
        /// The battery pack and temperature converters are kept per ShConvert instance and reused
        /// for every record.
        /// </summary>
        private OtaDianChiBaoZongTiData otaDianChiBaoZongTiData = new OtaDianChiBaoZongTiData();

        private OtaDongLiXuDianChiBaoGaoDiWenDuData otaDongLiXuDianChiBaoGaoDiWenDuData = new OtaDongLiXuDianChiBaoGaoDiWenDuData();

        /// <summary>
        /// Builds one real-time report per record, always with mileage and location, then the
        /// optional units in a fixed order. The report is returned as a single-element list.
        /// </summary>
        public List<OTAForwardData> TargetEntityConvert(IForwardProtocolPlugin plugin, ForwardData data)
        {
            var src = data.SourceData;
            var t = src.TravelTime;
            // DataCollectTime is six bytes: the year modulo 100, then month, day, hour, minute and
            // second.
            var report = new CarRealTimeReport
            {
                Vin = src.Vin,
                DataCollectTime = new[] { (byte)(t.Year % 100), (byte)t.Month, (byte)t.Day, (byte)t.Hour, (byte)t.Minute, (byte)t.Second },
                RealUnit = new List<BaseRealUnit>()
            };
            report.RealUnit.Add(new LeiJiMileage { Mileage = (uint)src.GPSMileage });
            // Coordinates are scaled to millionths of a degree before the cast, so a longitude of
            // 121.4737 becomes 121473700.
            report.RealUnit.Add(new DingWeiData
            {
                DingWeiStatus = src.IsGpsEffective,
                Longitude = (uint)(src.Longitude * 1000000),
                Latitude = (uint)(src.Latitude * 1000000),
                Speed = (ushort)src.GPSSpeed,
                Direction = (ushort)src.GPSDirection
            });
            // Each optional unit is added only when its converter returns non-null, so a report
            // may carry just mileage and location.
            var quDongJi = QuDongJiConvert(plugin, data);
            if (quDongJi != null)
            {
                report.RealUnit.Add(quDongJi);
            }
            var gaoDiWenDu = otaDongLiXuDianChiBaoGaoDiWenDuData.TargetEntityConvert(plugin, data);
            if (gaoDiWenDu != null)
            {
                report.RealUnit.Add(gaoDiWenDu);
            }
            var zongTi = otaDianChiBaoZongTiData.TargetEntityConvert(plugin, data);
            if (zongTi != null)
            {
                report.RealUnit.Add(zongTi);
            }

            return new List<OTAForwardData>
            {
                new OTAForwardData
                {
                    ForwardData = data,
                    TargetDBType = plugin.TargetDBType,
                    Ver = plugin.Ver,
                    Vin = data.Vin,
                    BaseForwardProtocol = report
                }
            };
        }

        /// <summary>
        /// 驱动电机数据
        /// </summary>
        private QuDongJiData QuDongJiConvert(IForwardProtocolPlugin plugin, ForwardData data)
        {
            // The indexer throws KeyNotFoundException when the plugin's ProtocolSerial has no
            // cached configuration.
            var config = ConfigCaching.Instance.ProtocolConfigureEntityDic[plugin.ProtocolSerial];
            var md5Result = config.VarMd5TableItemEntityDic;
            // A record whose Md5Code has no mapping gets no motor unit.
            if (!md5Result.ContainsKey(data.SourceData.Md5Code))
            {
                return null;
            }
            var md5Model = md5Result[data.SourceData.Md5Code];
            var ch0 = md5Model.DynamicColunms["电机控制器温度"];
            // DynamicColunms holds a 1-based column number as text, so a mapping of "3" reads
            // VariablesData[2]. int.Parse throws on non-numeric text, and a name missing from
            // either dictionary throws KeyNotFoundException.
            var rtValue = data.SourceData.VariablesData[int.Parse(ch0) - 1];
            // The raw value goes through the checker registered under the same name, together with
            // the whole source record.
            var ecValue = plugin.DbcValueCheckerParse["电机控制器温度"].CheckGetValue(data.SourceData, rtValue);
            return new QuDongJiData { DianJiKongZhiQiWenDu = (byte)ecValue };
        }
    }
}
