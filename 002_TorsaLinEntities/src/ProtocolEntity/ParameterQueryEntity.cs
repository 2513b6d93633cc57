/*
 * Holds the values a terminal reports back when the server queries its parameters. Most members
 * are plain public fields, and the rest are properties that pass straight through to a private
 * field, so any value is stored as given, including null strings or arrays and out-of-range
 * numbers. The constructor presets the inherited Afn and stamps TravelTime, and callers fill in
 * the remaining members after creating the object. A small serializable class alongside pairs a
 * file MD5 with a custom-variable count.
 */
using System;
using TorsaLin.Entities.UnitEntities;

namespace TorsaLin.Entities.ProtocolEntity
{
    /// <summary>
    /// 参数查询应答
    /// </summary>
    public class ParameterQueryEntity : TorsaLin.Utilities.Protocol.TerminalBaseProtocolEntity
    {
        /// <summary>
        /// 锁车状态 协议内为：1字节，0为车辆未锁定，1 为车厢门锁定, 3车辆与车厢锁定。
        /// </summary>
        public byte LockCarStatus;

        /// <summary>
        /// SD卡存储频率，单位: 秒
        /// </summary>
        public ushort SdCardStorrageFrequency;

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
        /// 区域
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
        /// (面向HMI，展示当前状态)
        /// </summary>
        public string ShowState;

        /// <summary>
        /// Backing field for PartsNumbers; the property reads and writes it directly with no check,
        /// so any uint is kept.
        /// </summary>
        private uint partsNumbers;

        /// <summary>
        /// 外设型号
        /// </summary>
        public uint PartsNumbers
        {
            get { return partsNumbers; }
            set { partsNumbers = value; }
        }

        /// <summary>
        /// Backing field of Passthroughstring; the string is neither split nor parsed here, so both
        /// readings listed in the summary below share this one field.
        /// </summary>
        private string passthroughstring;

        /// <summary>
        /// 透传串口配置:
        /// 0：当前状态HMI需要展示的功能类型 
        /// 1：当前透传函数设置的值字符串(具体含义有每个项目单独确定)
        /// </summary>
        public string Passthroughstring
        {
            get { return passthroughstring; }
            set { passthroughstring = value; }
        }

        /// <summary>
        /// 模拟量配置
        /// </summary>
        public Anglog[] Anglog;

        /// <summary>
        /// 模拟量配置有效状态
        /// </summary>
        public bool IsSupportAnglog;

        /// <summary>
        /// DBC文件MD5
        /// </summary>
        public string MD5;

        /// <summary>
        /// DBC文件名
        /// </summary>
        public string DBCFileName;

        /// <summary>
        /// Backing field for the DBC unzip password, kept as plain text and returned by the getter
        /// exactly as it was set.
        /// </summary>
        private string password;

        /// <summary>
        /// DBC文件的解压密码
        /// </summary>
        public string Password
        {
            get { return password; }
            set { password = value; }
        }

        /// <summary>
        /// DBC自定义变量起始下标
        /// </summary>
        public ushort DBCParameterNameStartIndex;

        /// <summary>
        /// DBC自定义变量终止下标
        /// </summary>
        public ushort DBCParameterNameEndIndex;

        /// <summary>
        /// 自定义变量集合
        /// </summary>
        public CustomerVariableName[] VariableNames;

        /// <summary>
        /// 当前SD卡容量
        /// </summary>
        public string SDCardCapacity;

        /// <summary>
        /// SD卡剩余空间
        /// </summary>
        public string SDCardSurplusStock;

        /// <summary>
        /// 资源管理器-文件夹
        /// </summary>
        public string SDCardExplorer;

        /// <summary>
        /// 资源管理器当前文件最小数量
        /// </summary>
        public int SDCardExplorerCurrentMinCount;

        /// <summary>
        /// 资源管理器当前文件最大数量
        /// </summary>
        public int SDCardExplorerCurrnetMaxCount;

        /// <summary>
        /// 资源管理器当前可用文件最大数量(空间不足时，类似BCP文件1000条)
        /// </summary>
        public ushort SDCardExplorerMaxCount;

        /// <summary>
        /// SD卡上传开始索引
        /// </summary>
        public uint UploadFileBeginByteIndex;

        /// <summary>
        /// SD卡上传结束索引
        /// </summary>
        public uint UploadFileEndByteIndex;

        /// <summary>
        /// SD卡本次上传的最大字节数
        /// </summary>
        public uint UploadFileMaxSize;

        /// <summary>
        /// SD卡上传文件名
        /// </summary>
        public string UploadFileName;

        /// <summary>
        /// SD卡上传文件区间字节数组
        /// </summary>
        public byte[] UploadFileData;

        /// <summary>
        /// 手写体文件名
        /// </summary>
        public string INKFileName;

        /// <summary>
        /// 连续驾驶停车提醒时长阈值, 单位：min
        /// </summary>
        public ushort MaximumContinuousDrivingTime;

        /// <summary>
        /// 设置休息时间（mmm:ss）(协议中传递2个字节，例如 265= 0x02 0x19 = 2*60+19=139 分钟 )
        /// </summary>
        public ushort MinimumContinuousRestingTime;

        /// <summary>
        /// 摄像头唤醒时长，单位：秒 协议中传递3个字节 
        /// </summary>
        public ushort CameraTimespan;

        /// <summary>
        /// 关于J1939获取DM1错误码的字符串
        /// </summary>
        public string J1939ErrorCode;

        /// <summary>
        /// CCF文件名称
        /// </summary>
        public string CCFFileName;

        /// <summary>
        /// IDC文件名称
        /// </summary>
        public string IDCFileName;

        /// <summary>
        /// 睡眠启动原因获取
        /// </summary>
        public byte DormancyMode;
        /// <summary>
        /// 上报的数据下载次序
        /// </summary>
        public byte SendOrder;
        /// <summary>
        /// 快速数据上报时间
        /// </summary>
        public ushort FastDataReport;
        /// <summary>
        /// 快速心跳上报时间
        /// </summary>
        public ushort FastHeartBeatReport;
        /// <summary>
        /// Backing field of Switch; as a byte with no range check, any value from 0 to 255 is kept.
        /// </summary>
        private byte switchValue;

        /// <summary>
        /// Exposes switchValue unchanged; the setting entity has a similar public byte field named
        /// Swith.
        /// </summary>
        public byte Switch
        {
            get { return switchValue; }
            set { switchValue = value; }
        }
        /// <summary>
        /// Backing field for ResponseVin; the VIN is held as a string with no length or character
        /// check here.
        /// </summary>
        private string responseVin;

        /// <summary>
        /// 当前智能终端绑定的VIN
        /// </summary>
        public string ResponseVin
        {
            get { return responseVin; }
            set { responseVin = value; }
        }
        /// <summary>
        /// Backing field for EcuUpgradeStateResult; like the two Ecu result fields after it, it
        /// stays at the default of its type until set, since these properties add no logic.
        /// </summary>
        private ObvivelEcuState ecuUpgradeStateResult;

        public ObvivelEcuState EcuUpgradeStateResult
        {
            get { return ecuUpgradeStateResult; }
            set { ecuUpgradeStateResult = value; }
        }
        /// <summary>
        /// Backing field for EcuSessionidResult, read and written directly by the property below.
        /// </summary>
        private GarlavanEcuSessionid ecuSessionidResult;

        public GarlavanEcuSessionid EcuSessionidResult
        {
            get { return ecuSessionidResult; }
            set { ecuSessionidResult = value; }
        }
        /// <summary>
        /// Backing field for EcuFileStateResult, read and written directly by the property below.
        /// </summary>
        private GarlavanEcuFileState ecuFileStateResult;

        public GarlavanEcuFileState EcuFileStateResult
        {
            get { return ecuFileStateResult; }
            set { ecuFileStateResult = value; }
        }

        /// <summary>
        /// Only Afn and TravelTime get values here; every other member keeps its default of 0,
        /// false or null until a caller sets it.
        /// </summary>
        public ParameterQueryEntity()
        {
            // Afn is inherited from TerminalBaseProtocolEntity; this reply presets 10, whereas
            // ParameterSettingEntity presets 4.
            Afn = 10;
            // DateTime.Now gives local time at construction, not at send or receipt, so an object
            // built early and filled in later carries the earlier moment.
            TravelTime = DateTime.Now;
        }

    }

    /// <summary>
    /// 自定义变量的个数条件
    /// </summary>
    [Serializable]
    public class CustomVariableCountQueryCodition
    {
        /// <summary>
        /// Because the class is marked Serializable, formatter-based serializers write the private
        /// fields md5 and count, so renaming these fields changes the serialized form.
        /// </summary>
        private string md5;

        /// <summary>
        /// 当前文件的MD5
        /// </summary>
        public string MD5
        {
            get { return md5; }
            set { md5 = value; }
        }
        /// <summary>
        /// Count defaults to 0, so an unset condition looks the same as one that reports zero
        /// custom variables.
        /// </summary>
        private int count;

        /// <summary>
        /// 自定义变量个数
        /// </summary>
        public int Count
        {
            get { return count; }
            set { count = value; }
        }
    }
}
