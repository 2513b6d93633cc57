/*
 * Turns a raw SetCompleteChargeEvent into a SetCompleteChargeEventConv whose properties hold
 * scaled values and serialize through Newtonsoft.Json under the Chinese names set by JsonProperty.
 * Convert casts the incoming event, applies a fixed factor or offset to each raw field and copies
 * the protocol header fields across. For ProtocolType 2 only, it then rescales the state-of-charge
 * value.
 */
using Newtonsoft.Json;

namespace TorsaLin.Entities.DataEntity.CAN2ChargeEntitys
{
    // ProtoType = 02
    public class SetCompleteChargeEventConv : BaseChargeEventConv
    {
        public SetCompleteChargeEventConv()
        {
            // The constructor's 0x02 holds for instances created directly. In Convert the object
            // initializer runs after the constructor and replaces this with the source event's
            // EventType.
            EventType = 0x02;
        }

        /// <summary>
        ///  单体动力蓄电池最高允许电压
        /// </summary>
        [JsonProperty(PropertyName = "单体动力蓄电池最高允许电压")]
        public double 单体动力蓄电池最高允许电压 { get; set; }

        /// <summary>
        /// 最高允许充电电流 0.1A
        /// </summary>
        [JsonProperty(PropertyName = "最高允许充电电流")]
        public double 最高允许充电电流 { get; set; }

        /// <summary>
        /// 最高允许充电总电压 0.1V
        /// </summary>
        [JsonProperty(PropertyName = "最高允许充电总电压")]
        public double 最高允许充电总电压 { get; set; }

        /// <summary>
        /// 最高允许温度
        /// </summary>
        [JsonProperty(PropertyName = "最高允许温度")]
        public int 最高允许温度 { get; set; }

        /// <summary>
        /// 动力蓄电池荷状态(SOC)_动力蓄电池估计剩余容量 %
        /// </summary>
        [JsonProperty(PropertyName = "动力蓄电池荷状态_动力蓄电池估计剩余容量")]
        public double 动力蓄电池荷状态_动力蓄电池估计剩余容量 { get; set; } = 0.0;

        /// <summary>
        ///  动力蓄电池总电压
        ///  范围：-1000V～+1000，步进0.1V/位偏移量：-1000v
        /// </summary>
        [JsonProperty(PropertyName = "动力蓄电池总电压")]
        public double 动力蓄电池总电压 { get; set; }

        /// <summary>
        /// 最高输出电压 0.1V
        /// </summary>
        [JsonProperty(PropertyName = "最高输出电压")]
        public double 最高输出电压 { get; set; }

        /// <summary>
        /// 最低输出电压 0.1V
        /// </summary>
        [JsonProperty(PropertyName = "最低输出电压")]
        public double 最低输出电压 { get; set; }

        /// <summary>
        /// 最大输出电流 0.1A
        /// </summary>
        [JsonProperty(PropertyName = "最大输出电流")]
        public double 最大输出电流 { get; set; }

        /// <summary>
        /// BMS是否准备好  0:BMS未准备好 1:BMS已准备好
        /// </summary>
        [JsonProperty(PropertyName = "BMS是否准备好")]
        public byte BMS是否准备好 { get; set; }

        /// <summary>
        /// 充电机是否准备好 0：充电机未准备好1：充电机已准备好
        /// </summary>
        [JsonProperty(PropertyName = "充电机是否准备好")]
        public byte 充电机是否准备好 { get; set; }

        //“2.1  CAN帧到内部对象”上报车辆函数
        public override BaseChargeEventConv Convert(TorsaLin.Entities.ProtocolEntity.ChargeEvent obj)
        {
            // The as-cast yields null when obj is some other ChargeEvent subtype, and the first
            // member read in the initializer then throws NullReferenceException, so callers must
            // pass a SetCompleteChargeEvent.
            var receive = obj as TorsaLin.CYTATOR.Entities.SetCompleteChargeEvent;
            // Raw counts become units by a factor and an offset. 单体动力蓄电池最高允许电压 uses 0.01, so 365
            // gives 3.65. 动力蓄电池总电压 uses 0.1 and then subtracts 1000, so 12000 gives 200. 最高允许温度
            // subtracts 50, so 75 gives 25. The SOC value is copied here without scaling.
            var receiveObj = new SetCompleteChargeEventConv()
            {
                单体动力蓄电池最高允许电压 = (receive.单体动力蓄电池最高允许电压 * 0.01).ToDouble6(),
                最高允许充电电流 = (receive.最高允许充电电流 * 0.1).ToDouble6(),
                最高允许充电总电压 = (receive.最高允许充电总电压 * 0.1).ToDouble6(),
                最高允许温度 = receive.最高允许温度 - 50,
                动力蓄电池荷状态_动力蓄电池估计剩余容量 = receive.动力蓄电池荷状态_动力蓄电池估计剩余容量,
                动力蓄电池总电压 = (receive.动力蓄电池总电压 * 0.1 - 1000).ToDouble6(),
                最高输出电压 = (receive.最高输出电压 * 0.1).ToDouble6(),
                最低输出电压 = (receive.最低输出电压 * 0.1).ToDouble6(),
                最大输出电流 = (receive.最大输出电流 * 0.1).ToDouble6(),
                BMS是否准备好 = receive.BMS是否准备好,
                充电机是否准备好 = receive.充电机是否准备好,
                ProtocolType = receive.ProtocolType,
                ProtocolVer = receive.ProtocolVer,
                EventType = receive.EventType,
                ReportTime = receive.ReportTime
            };
            // Only ProtocolType 2 gets the extra 0.1 scaling of the SOC; every other type keeps
            // the value copied in the initializer.
            if (receive.ProtocolType == 2)
            {
                // This runs after the initializer, so it works on the copied raw value: 856
                // becomes 85.6.
                receiveObj.动力蓄电池荷状态_动力蓄电池估计剩余容量 = receiveObj.动力蓄电池荷状态_动力蓄电池估计剩余容量 * 0.1;
            }

            return receiveObj;
        }
    }
}
