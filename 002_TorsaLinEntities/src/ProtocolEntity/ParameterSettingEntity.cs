/*
 * Carries the parameter values the server sends to a terminal to be set on it. It largely mirrors
 * the fields of the query reply, but it holds the analog settings as raw bytes and adds call
 * numbers and a white list. Members are public fields or properties over private fields with no
 * checks. The constructor presets the inherited Afn and TravelTime and leaves everything else for
 * the caller to fill in.
 */
using System;
using TorsaLin.Entities.UnitEntities;

namespace TorsaLin.Entities.ProtocolEntity
{
    /// <summary>
    /// 参数设置
    /// </summary>
    public class ParameterSettingEntity : TorsaLin.Utilities.Protocol.TerminalBaseProtocolEntity
    {
        /// <summary>
        /// 心跳周期, 正常状态持续时间, 单位: 秒；
        /// </summary>
        public int HeartBeatPeriod;

        /// <summary>
        /// 数据上传周期, 正常状态持续时间, 单位: 秒；
        /// </summary>
        public int DataUploadPeriod;

        /// <summary>
        /// 设定速度；精度为1km/h ，0:无此功能
        /// </summary>
        public int MaxSpead;

        /// <summary>
        /// 服务器
        /// </summary>
        public ServerDomain ServerDomain;

        /// <summary>
        /// 终端所属区域
        /// </summary>
        public Coordinate[] Coordinates;

        /// <summary>
        /// 目的地
        /// </summary>
        public Coordinate[] Destination;

        /// <summary>
        /// 坐标类型:
        /// 0: 原始坐标系
        /// 1：百度坐标系
        /// 2：谷歌坐标系
        /// </summary>
        public int CoordinateType;

        /// <summary>
        /// 模拟量配置
        /// </summary>
        public byte[] Analg;

        /// <summary>
        /// Backing field for ICall; because the number is a string, leading zeros and a plus sign
        /// are kept, and no format is checked.
        /// </summary>
        private string iCall;

        /// <summary>
        /// iCall全双工通话号码
        /// </summary>
        public string ICall
        {
            get { return iCall; }
            set { iCall = value; }
        }

        /// <summary>
        /// Backing field for BCall, stored as a string exactly like ICall.
        /// </summary>
        private string bCall;

        /// <summary>
        /// bCall报警求救号码
        /// </summary>
        public string BCall
        {
            get { return bCall; }
            set { bCall = value; }
        }

        /// <summary>
        /// The white list is a single string; this class sets no separator or format for its
        /// entries.
        /// </summary>
        private string whiteList;

        /// <summary>
        /// 白名单
        /// </summary>
        public string WhiteList
        {
            get { return whiteList; }
            set { whiteList = value; }
        }

        /// <summary>
        /// DBC文件名
        /// </summary>
        public string DBCDefaultFileName;

        /// <summary>
        /// Backing field for the upgrade unzip password, stored and returned as plain text.
        /// </summary>
        private string password;
        /// <summary>
        /// 升级解压密码
        /// </summary>
        public string Password
        {
            get { return password; }
            set { password = value; }
        }

        /// <summary>
        /// Backing field for PartsNumbers; the property does not enforce the byte layout described
        /// in its summary and accepts any uint.
        /// </summary>
        private uint partsNumbers;
        /// <summary>
        /// 设置外设型号（0x07 0x81 0x00 0x04 控制外设型号长度(字节)+ Baseparts 对应串口内容，两个字节，不可握拳Base...）
        /// </summary>
        public uint PartsNumbers
        {
            get { return partsNumbers; }
            set { partsNumbers = value; }
        }

        /// <summary>
        /// 手写体文件名
        /// </summary>
        public string INKFileName;
        /// <summary>
        /// Backing field for the SD card storage frequency in seconds; as a ushort it tops out at
        /// 65535 seconds.
        /// </summary>
        private ushort sdCarStroreageFrequency;
        /// <summary>
        /// SD卡存储频率，单位: 秒
        /// </summary>
        public ushort SDCarStroreageFrequency
        {
            get { return sdCarStroreageFrequency; }
            set { sdCarStroreageFrequency = value; }
        }
        /// <summary>
        /// Backing field for SendOrder, whose property appears below the two resting-time fields;
        /// any byte value is kept.
        /// </summary>
        private byte sendOrder;
        /// <summary>
        /// 休息停车提醒时长阈值, 单位：min
        /// </summary>
        public ushort MaximumContinuousDrivingTime;
        /// <summary>
        /// 设置休息时间（mmm:ss）(协议中传递2个字节，例如 265= 0x02 0x19 = 2*60+19=139 分钟 )
        /// </summary>
        public ushort MinimumContinuousRestingTime;
        /// <summary>
        /// 是否全部DM1下载完成后才进行数据上报
        /// </summary>
        public byte SendOrder
        {
            get { return sendOrder; }
            set { sendOrder = value; }
        }
        /// <summary>
        /// Backing field for FastReportData; like FastReportTotalLentht, it is a ushort, so it
        /// ranges from 0 to 65535 and defaults to 0.
        /// </summary>
        private ushort fastReportData;
        /// <summary>
        /// 快速数据上报时间
        /// </summary>
        public ushort FastReportData
        {
            get { return fastReportData; }
            set { fastReportData = value; }
        }
        private ushort fastReportTotalLentht;
        /// <summary>
        /// 快速心跳上报时间
        /// </summary>
        public ushort FastReportTotalLentht
        {
            get { return fastReportTotalLentht; }
            set { fastReportTotalLentht = value; }
        }
        /// <summary>
        /// 睡眠启动原因获取
        /// </summary>
        public byte DormancyMode;
        /// <summary>
        /// 摄像头唤醒时长
        /// </summary>
        public ushort CameraTimespan;
        /// <summary>
        /// IDC文件名称
        /// </summary>
        public string IDCFileName;
        /// <summary>
        /// CCF文件名称
        /// </summary>
        public string CCFFileName;

        /// <summary>
        /// Swith is a public byte with no summary that callers set directly; it stays 0 unless
        /// assigned.
        /// </summary>
        public byte Swith;

        /// <summary>
        /// Backing field for SendVin; it is null until set and has no length check.
        /// </summary>
        private string sendVin;
        public string SendVin
        {
            get { return sendVin; }
            set { sendVin = value; }
        }

        /// <summary>
        /// Only Afn and TravelTime are set here; all other members stay at their defaults until the
        /// caller fills them in.
        /// </summary>
        public ParameterSettingEntity()
        {
            // Presets the inherited Afn to 4, whereas ParameterQueryEntity presets 10.
            Afn = 4;
            // Local time taken at construction, so an object that is sent later still carries this
            // moment.
            TravelTime = DateTime.Now;
        }
    }
}
