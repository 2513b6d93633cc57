/*
 * Declares the abstract BaseRealUnit and most of the real-time report units built on it: ignition
 * and shutdown time (0x01), accumulated mileage (0x02), positioning (0x03), battery pack high and
 * low temperatures (0x06) and battery pack totals (0x07), plus the per-pack temperature entry that
 * the 0x06 unit lists. Each subclass constructor stores its fixed information type and caption
 * through internal setters, so a list of BaseRealUnit can hold mixed units that each identify
 * themselves by InfoTag. Field order and byte width come from TargetProperty Order and Size
 * values, with InfoTag at Order 1 in each subclass and Summary left unmarked.
 */
namespace TorsaLin.Forward.Protocols.SH.Entities.CarRealTimeDataReport
{
    using System;
    using System.Collections.Generic;

    using DBEntity;

    /// <summary>
    /// 实时上报数据结构体管理类
    /// </summary>
    [TargetProperty(Size = 20)]
    public abstract class BaseRealUnit
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        protected BaseRealUnit()
        {
        }

        /// <summary>
        /// Gets or sets InfoTag.
        /// </summary>
        public abstract byte InfoTag { get; internal set; }

        /// <summary>
        /// Gets or sets Summary.
        /// </summary>
        public abstract string Summary { get; internal set; }
    }

    /// <summary>
    /// 动力蓄电池包高低温数据
    /// </summary>
    public class DongLiXuDianChiBaoGaoDiWenDuData : BaseRealUnit
    {
        /// <summary>
        /// 信息类型
        /// </summary>
        private byte infoTag;

        /// <summary>
        /// 动力蓄电池包总数
        /// </summary>
        private byte dongLiXuDianChiBaoTotal;

        /// <summary>
        /// 电池包最低及最高温度数据链表
        /// </summary>
        private List<DianChiBaoZuiDiZuiGaoWenDuData> list;

        /// <summary>
        /// 消息概要
        /// </summary>
        private string summary;

        /// <summary>
        /// 构造函数
        /// </summary>
        public DongLiXuDianChiBaoGaoDiWenDuData()
        {
            // The abstract InfoTag and Summary in BaseRealUnit have no storage, so this class
            // keeps its own fields and the constructor fills them; 0x06 marks the pack high and
            // low temperature unit.
            this.InfoTag = 0x06;
            this.Summary = "动力蓄电池包高低温数据";
        }

        /// <summary>
        /// 信息类型
        /// </summary>
        [TargetProperty(Order = 1, Size = 1)]
        public override byte InfoTag
        {
            get
            {
                return this.infoTag;
            }

            // The internal setter keeps outside code from retagging the unit; a different value
            // here would make the unit claim another information type while keeping this class's
            // fields.
            internal set
            {
                this.infoTag = value;
            }
        }

        /// <summary>
        /// 动力蓄电池包总数
        /// </summary>
        [TargetProperty(Order = 2, Size = 1)]
        public byte DongLiXuDianChiBaoTotal
        {
            get
            {
                return this.dongLiXuDianChiBaoTotal;
            }

            // DongLiXuDianChiBaoTotal is stored apart from List; nothing here keeps it equal to
            // List.Count, so callers set both, for example Total 2 with two
            // DianChiBaoZuiDiZuiGaoWenDuData entries.
            set
            {
                this.dongLiXuDianChiBaoTotal = value;
            }
        }

        /// <summary>
        /// 电池包最低及最高温度数据链表
        /// </summary>
        [TargetProperty(Order = 3)]
        public List<DianChiBaoZuiDiZuiGaoWenDuData> List
        {
            // List has Order 3 but no Size; its entries each declare 3 bytes, so two packs add 6
            // bytes of declared fields after the two one-byte fields at Orders 1 and 2. List is
            // null until assigned.
            get
            {
                return this.list;
            }

            // Assigning List replaces the reference, and the getter hands back that same list, so
            // changes made through it are seen by this unit.
            set
            {
                this.list = value;
            }
        }

        /// <summary>
        /// 消息概要
        /// </summary>
        public override string Summary
        {
            get
            {
                return this.summary;
            }

            internal set
            {
                this.summary = value;
            }
        }
    }

    /// <summary>
    /// 定位数据
    /// </summary>
    [TargetProperty(Size = 20)]
    public class DingWeiData : BaseRealUnit
    {
        /// <summary>
        /// 信息类型
        /// </summary>
        private byte infoTag;

        /// <summary>
        /// 定位状态
        /// </summary>
        private byte dingWeiStatus;

        /// <summary>
        /// 经度
        /// </summary>
        private uint longitude;

        /// <summary>
        /// 纬度
        /// </summary>
        private uint latitude;

        /// <summary>
        /// 速度
        /// </summary>
        private UInt16 speed;

        /// <summary>
        /// 方向
        /// </summary>
        private UInt16 direction;

        /// <summary>
        /// 预留
        /// </summary>
        private byte[] yuLiu;

        /// <summary>
        /// 消息概要
        /// </summary>
        private string summary;

        /// <summary>
        /// 构造函数
        /// </summary>
        public DingWeiData()
        {
            // 0x03 marks the positioning unit; its field Sizes add up to 1+1+4+4+2+2+4 = 18 bytes,
            // while the class is marked with Size 20.
            this.InfoTag = 0x03;
            this.Summary = "定位数据";
        }

        /// <summary>
        /// 信息类型
        /// </summary>
        [TargetProperty(Order = 1, Size = 1)]
        public override byte InfoTag
        {
            get
            {
                return this.infoTag;
            }

            internal set
            {
                this.infoTag = value;
            }
        }

        /// <summary>
        /// 定位状态
        /// </summary>
        [TargetProperty(Order = 2, Size = 1)]
        public byte DingWeiStatus
        {
            get
            {
                return this.dingWeiStatus;
            }

            // DingWeiStatus is the first data field, at Order 2, kept as a raw byte with no
            // decoding here.
            set
            {
                this.dingWeiStatus = value;
            }
        }

        /// <summary>
        /// 经度
        /// </summary>
        [TargetProperty(Order = 3, Size = 4)]
        public uint Longitude
        {
            get
            {
                return this.longitude;
            }

            // Longitude and Latitude are stored as raw unsigned 32-bit integers; no scaling is
            // applied in this class and the value is kept as given.
            set
            {
                this.longitude = value;
            }
        }

        /// <summary>
        /// 纬度
        /// </summary>
        [TargetProperty(Order = 4, Size = 4)]
        public uint Latitude
        {
            get
            {
                return this.latitude;
            }

            set
            {
                this.latitude = value;
            }
        }

        /// <summary>
        /// 速度
        /// </summary>
        [TargetProperty(Order = 5, Size = 2)]
        public UInt16 Speed
        {
            get
            {
                return this.speed;
            }

            // Speed and Direction are raw UInt16 values of 0 to 65535 at Orders 5 and 6, two bytes
            // each.
            set
            {
                this.speed = value;
            }
        }

        /// <summary>
        /// 方向
        /// </summary>
        [TargetProperty(Order = 6, Size = 2)]
        public UInt16 Direction
        {
            get
            {
                return this.direction;
            }

            set
            {
                this.direction = value;
            }
        }

        /// <summary>
        /// 预留
        /// </summary>
        [TargetProperty(Order = 7, Size = 4)]
        public byte[] YuLiu
        {
            // YuLiu is declared Size 4, but the property stores whatever array it is given, null
            // by default, without checking its length.
            get
            {
                return this.yuLiu;
            }

            set
            {
                this.yuLiu = value;
            }
        }

        /// <summary>
        /// 消息概要
        /// </summary>
        public override string Summary
        {
            get
            {
                return this.summary;
            }

            internal set
            {
                this.summary = value;
            }
        }
    }

    /// <summary>
    /// 电池包最低及最高温度数据
    /// </summary>
    [TargetProperty(Size = 3)]
    public class DianChiBaoZuiDiZuiGaoWenDuData
    {
        /// <summary>
        /// 动力蓄电池序号
        /// </summary>
        private byte dongLiXuDianChiXuHao;

        /// <summary>
        /// 电池包最高温度
        /// </summary>
        private byte dianChiBaoZuiGaoWenDuData;

        /// <summary>
        /// 电池包最低温度
        /// </summary>
        private byte dianChiBaoZuiDiWenDuData;

        /// <summary>
        /// 动力蓄电池序号
        /// </summary>
        [TargetProperty(Order = 1, Size = 1)]
        public byte DongLiXuDianChiXuHao
        {
            // This entry is not a BaseRealUnit and has no InfoTag; it serves as the element type
            // of the 0x06 unit's List. Its three one-byte fields at Orders 1 to 3 add up to the
            // class-level Size 3.
            get
            {
                return this.dongLiXuDianChiXuHao;
            }

            set
            {
                this.dongLiXuDianChiXuHao = value;
            }
        }

        /// <summary>
        /// 电池包最高温度
        /// </summary>
        [TargetProperty(Order = 2, Size = 1)]
        public byte DianChiBaoZuiGaoWenDuData
        {
            // Per the summaries, Order 2 holds the highest temperature and Order 3 the lowest, so
            // keep that order when filling or reading an entry.
            get
            {
                return this.dianChiBaoZuiGaoWenDuData;
            }

            set
            {
                this.dianChiBaoZuiGaoWenDuData = value;
            }
        }

        /// <summary>
        /// 电池包最低温度
        /// </summary>
        [TargetProperty(Order = 3, Size = 1)]
        public byte DianChiBaoZuiDiWenDuData
        {
            get
            {
                return this.dianChiBaoZuiDiWenDuData;
            }

            set
            {
                this.dianChiBaoZuiDiWenDuData = value;
            }
        }
    }

    /// <summary>
    /// 点火与熄火时间
    /// </summary>
    [TargetProperty(Size = 20)]
    public class DianHuoAndXiHuoTime : BaseRealUnit
    {
        /// <summary>
        /// 信息类型
        /// </summary>
        private byte infoTag;

        /// <summary>
        /// 消息概要
        /// </summary>
        private string summary;

        /// <summary>
        /// 数据采集时间
        /// </summary>
        private byte[] startTime;

        /// <summary>
        /// 构造函数
        /// </summary>
        public DianHuoAndXiHuoTime()
        {
            // 0x01 marks the ignition and shutdown time unit; its only data field is the 6-byte
            // StartTime, so its declared fields total 7 bytes with InfoTag.
            this.InfoTag = 0x01;
            this.Summary = "点火与熄火时间";
        }

        /// <summary>
        /// 信息类型
        /// </summary>
        [TargetProperty(Order = 1, Size = 1)]
        public override byte InfoTag
        {
            get
            {
                return this.infoTag;
            }

            internal set
            {
                this.infoTag = value;
            }
        }

        /// <summary>
        /// 消息概要
        /// </summary>
        public override string Summary
        {
            // Summary is a plain stored string here, unlike BaseErrorDataUnit, which builds its
            // caption lazily from InfoTag.
            get
            {
                return this.summary;
            }

            internal set
            {
                this.summary = value;
            }
        }

        /// <summary>
        /// 数据采集时间
        /// </summary>
        [DBCTime(6)]
        [TargetProperty(Order = 2, Size = 6)]
        public byte[] StartTime
        {
            // StartTime carries DBCTime(6) as well as Size 6, the same pair used on
            // DataCollectTime in the report classes; the property itself stores any array without
            // checking its length.
            get
            {
                return this.startTime;
            }

            // A newly constructed instance has StartTime null until a caller assigns the 6-byte
            // array.
            set
            {
                this.startTime = value;
            }
        }
    }

    /// <summary>
    /// 电池包总体数据
    /// </summary>
    public class DianChiBaoZongTiData : BaseRealUnit
    {
        /// <summary>
        /// 信息类型
        /// </summary>
        private byte infoTag;

        /// <summary>
        /// 高压电池电流
        /// </summary>
        private UInt16 gaoYaDianChiDianLiu;

        /// <summary>
        /// SOC
        /// </summary>
        private byte soc;

        /// <summary>
        /// 剩余能量
        /// </summary>
        private UInt16 shengYuNengLiang;

        /// <summary>
        /// 电池总电压
        /// </summary>
        private UInt16 dianChiZongDianYa;

        /// <summary>
        /// 单体最高温度
        /// </summary>
        private byte danTiZuiGaoWenDu;

        /// <summary>
        /// 单体最低温度
        /// </summary>
        private byte danTiZuiDiWenDu;

        /// <summary>
        /// 单体最高电压
        /// </summary>
        private UInt16 danTiZuiGaoDianYa;

        /// <summary>
        /// 单体最低电压
        /// </summary>
        private UInt16 danTiZuiDiDianYa;

        /// <summary>
        /// 绝缘电阻阻值
        /// </summary>
        private UInt16 jueYuanDianZuZhi;

        /// <summary>
        /// 电池均衡激活
        /// </summary>
        private byte dianChiJunHenJiHuo;

        /// <summary>
        /// 也提燃料消耗量
        /// </summary>
        private UInt16 yeTiRanLiaoXiaoHaoLiang;

        /// <summary>
        /// 消息概要
        /// </summary>
        private string summary;

        /// <summary>
        /// 构造函数
        /// </summary>
        public DianChiBaoZongTiData()
        {
            // 0x07 marks the battery pack totals unit; its twelve field Sizes add up to
            // 1+2+1+2+2+1+1+2+2+2+1+2 = 19 bytes. Unlike DingWeiData and LeiJiMileage, this class
            // carries no class-level TargetProperty.
            this.InfoTag = 0x07;
            this.Summary = "电池包总体数据";
        }

        /// <summary>
        /// 信息类型
        /// </summary>
        [TargetProperty(Order = 1, Size = 1)]
        public override byte InfoTag
        {
            get
            {
                return this.infoTag;
            }

            internal set
            {
                this.infoTag = value;
            }
        }

        /// <summary>
        /// 高压电池电流
        /// </summary>
        [TargetProperty(Order = 2, Size = 2)]
        public UInt16 GaoYaDianChiDianLiu
        {
            get
            {
                return this.gaoYaDianChiDianLiu;
            }

            // Current, voltages, energy and resistance here are raw UInt16 values of 0 to 65535,
            // and temperatures are raw bytes of 0 to 255; no unit conversion or offset is applied
            // in this class.
            set
            {
                this.gaoYaDianChiDianLiu = value;
            }
        }

        /// <summary>
        /// SOC
        /// </summary>
        [TargetProperty(Order = 3, Size = 1)]
        public byte Soc
        {
            get
            {
                return this.soc;
            }

            // Soc is a single raw byte at Order 3, so it holds 0 to 255; no range is enforced
            // here.
            set
            {
                this.soc = value;
            }
        }

        /// <summary>
        /// 剩余能量
        /// </summary>
        [TargetProperty(Order = 4, Size = 2)]
        public UInt16 ShengYuNengLiang
        {
            get
            {
                return this.shengYuNengLiang;
            }

            set
            {
                this.shengYuNengLiang = value;
            }
        }

        /// <summary>
        /// 电池总电压
        /// </summary>
        [TargetProperty(Order = 5, Size = 2)]
        public UInt16 DianChiZongDianYa
        {
            get
            {
                return this.dianChiZongDianYa;
            }

            set
            {
                this.dianChiZongDianYa = value;
            }
        }

        /// <summary>
        /// 单体最高温度
        /// </summary>
        [TargetProperty(Order = 6, Size = 1)]
        public byte DanTiZuiGaoWenDu
        {
            get
            {
                return this.danTiZuiGaoWenDu;
            }

            set
            {
                this.danTiZuiGaoWenDu = value;
            }
        }

        /// <summary>
        /// 单体最低温度
        /// </summary>
        [TargetProperty(Order = 7, Size = 1)]
        public byte DanTiZuiDiWenDu
        {
            get
            {
                return this.danTiZuiDiWenDu;
            }

            set
            {
                this.danTiZuiDiWenDu = value;
            }
        }

        /// <summary>
        /// 单体最高电压
        /// </summary>
        [TargetProperty(Order = 8, Size = 2)]
        public UInt16 DanTiZuiGaoDianYa
        {
            get
            {
                return this.danTiZuiGaoDianYa;
            }

            set
            {
                this.danTiZuiGaoDianYa = value;
            }
        }

        /// <summary>
        /// 单体最低电压
        /// </summary>
        [TargetProperty(Order = 9, Size = 2)]
        public UInt16 DanTiZuiDiDianYa
        {
            get
            {
                return this.danTiZuiDiDianYa;
            }

            set
            {
                this.danTiZuiDiDianYa = value;
            }
        }

        /// <summary>
        /// 绝缘电阻阻值
        /// </summary>
        [TargetProperty(Order = 10, Size = 2)]
        public UInt16 JueYuanDianZuZhi
        {
            get
            {
                return this.jueYuanDianZuZhi;
            }

            // JueYuanDianZuZhi at Order 10 is two bytes wide and stores 0 to 65535 as given.
            set
            {
                this.jueYuanDianZuZhi = value;
            }
        }

        /// <summary>
        /// 电池均衡激活
        /// </summary>
        [TargetProperty(Order = 11, Size = 1)]
        public byte DianChiJunHenJiHuo
        {
            get
            {
                return this.dianChiJunHenJiHuo;
            }

            set
            {
                this.dianChiJunHenJiHuo = value;
            }
        }

        /// <summary>
        /// 也提燃料消耗量
        /// </summary>
        [TargetProperty(Order = 12, Size = 2)]
        public UInt16 YeTiRanLiaoXiaoHaoLiang
        {
            get
            {
                return this.yeTiRanLiaoXiaoHaoLiang;
            }

            set
            {
                // YeTiRanLiaoXiaoHaoLiang is the last field, at Order 12, and closes the 19-byte
                // declared layout.
                this.yeTiRanLiaoXiaoHaoLiang = value;
            }
        }

        /// <summary>
        /// 消息概要
        /// </summary>
        public override string Summary
        {
            get
            {
                return this.summary;
            }

            // As in each BaseRealUnit subclass here, the caption comes from the constructor unless
            // internal code sets it again.
            internal set
            {
                this.summary = value;
            }
        }
    }

    /// <summary>
    /// 累计行驶数据
    /// </summary>
    [TargetProperty(Size = 20)]
    public class LeiJiMileage : BaseRealUnit
    {
        /// <summary>
        /// 消息概要
        /// </summary>
        private string summary;

        /// <summary>
        /// 信息类型
        /// </summary>
        private byte infoTag;

        /// <summary>
        /// 公里数
        /// </summary>
        private UInt32 mileage;

        /// <summary>
        /// 构造函数
        /// </summary>
        public LeiJiMileage()
        {
            // 0x02 marks the accumulated mileage unit; InfoTag plus the 4-byte Mileage declare 5
            // bytes, while the class is marked with Size 20.
            this.InfoTag = 0x02;
            this.Summary = "累计行驶里程";
        }

        /// <summary>
        /// 消息概要
        /// </summary>
        public override string Summary
        {
            // Members are declared in a different order from the other units, but the Order values
            // match them: InfoTag 1, Mileage 2.
            get
            {
                return this.summary;
            }

            internal set
            {
                this.summary = value;
            }
        }

        /// <summary>
        /// 信息类型
        /// </summary>
        [TargetProperty(Order = 1, Size = 1)]
        public override byte InfoTag
        {
            get
            {
                return this.infoTag;
            }

            internal set
            {
                this.infoTag = value;
            }
        }

        /// <summary>
        /// 公里数
        /// </summary>
        [TargetProperty(Order = 2, Size = 4)]
        public uint Mileage
        {
            get
            {
                return this.mileage;
            }

            // Mileage stores the raw 32-bit value as given, 0 to 4294967295, with no scaling
            // applied here.
            set
            {
                this.mileage = value;
            }
        }
    }
}
