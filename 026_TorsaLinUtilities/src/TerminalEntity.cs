/*
 * Keeps the in-memory state of one connected terminal: its identity (TerminalCode and a
 * per-instance LoginGUID), socket and last remote endpoint, login and last-traffic times, the last
 * command sent, device defaults, upgrade flags, DBC transfer progress and untyped slots for
 * upgrade status and the last report. Almost every member is a plain get/set with no locking or
 * checks. SEQ is the exception: it hands out a rolling 1–15 sequence number through an atomic
 * compare-and-swap. The other is CurrentDBCMD5Context, whose setter shifts the previous value into
 * OldDBCMd5Code.
 */
using System;

namespace TorsaLin.Utilities
{
    /// <summary>
    /// 终端实体
    /// </summary>
    public class TerminalEntity
    {
        /// <summary>
        /// Backing counter for SEQ, changed only by Interlocked.CompareExchange in that getter; it
        /// starts at 0, so the first number handed out is 1.
        /// </summary>
        private int _seq = 0;
        /// <summary>
        /// SD卡存储频率
        /// </summary>
        private int _SDCarStroreageFrequency;
        /// <summary>
        /// SD卡存储频率
        /// </summary>
        public int SDCarStroreageFrequency
        {
            get { return _SDCarStroreageFrequency; }
            set { _SDCarStroreageFrequency = value; }
        }

        /// <summary>
        /// 该操作误差处理。如果某一条DBC分多次接收.接收的数据总和与该条DBC数据长度相等，则认为该DBC接收完成
        /// </summary>
        public bool ReciveOrSendState = true;
        /// <summary>
        /// 接收到的最后一条DBC或者EventReport包。用于判断：接收的数据总和与该条DBC数据长度相等，则认为该DBC接收完成
        /// </summary>
        public int LastReciveSEQ = -1;
        /// <summary>
        /// 发送数据间隔时间
        /// </summary>
        public int Interval = 10;

        /// <summary>
        ///记录登入表的登入ID
        ///方便通过登入表ID查询具体某台终端的通讯
        /// </summary>
        private string _LoginGUID;
        /// <summary>
        ///记录登入表的登入ID
        ///方便通过登入表ID查询具体某台终端的通讯
        /// </summary>
        public string LoginGUID
        {
            get { return _LoginGUID; }
            set { _LoginGUID = value; }
        }


        /// <summary>
        /// 终端编码
        /// </summary>
        private uint _TerminalCode;

        /// <summary>
        /// 终端编号/序列号
        /// </summary>
        public uint TerminalCode
        {
            get { return _TerminalCode; }
            set { _TerminalCode = value; }
        }


        /// <summary>
        /// The class only stores this socket reference; it never opens, closes or disposes the
        /// socket.
        /// </summary>
        private System.Net.Sockets.Socket _currentSocket;

        public System.Net.Sockets.Socket CurrentSocket
        {
            get { return _currentSocket; }
            set { _currentSocket = value; }
        }


        /// <summary>
        /// 远程Ip，在接收数据或服务端发送时更新
        /// </summary>
        private System.Net.EndPoint _RemoteIpEP;

        /// <summary>
        /// 远程Ip，在接收数据或服务端发送时更新
        /// </summary>
        public System.Net.EndPoint RemoteIpEP
        {
            // Held as a general EndPoint, and nothing in this class updates it by itself.
            get { return _RemoteIpEP; }
            set { _RemoteIpEP = value; }
        }


        /// <summary>
        /// 登入时间
        /// </summary>
        private DateTime _LoginTimer;

        /// <summary>
        /// 登入时间
        /// </summary>
        public DateTime LoginTimer
        {
            get { return _LoginTimer; }
            set { _LoginTimer = value; }
        }

        /// <summary>
        /// 最后接收到或发送时间
        /// </summary>
        private DateTime _LastReciveOrSendTime;
        /// <summary>
        /// 最后接收到或发送时间
        /// </summary>
        public DateTime LastReciveOrSendTime
        {
            get { return _LastReciveOrSendTime; }
            set { _LastReciveOrSendTime = value; }
        }


        /// <summary>
        /// Most recent CommandEntity for this terminal, with its send count, send time and bytes;
        /// null until a caller assigns one.
        /// </summary>
        private CommandEntity _LastCommand;

        public CommandEntity LastCommand
        {
            get { return _LastCommand; }
            set { _LastCommand = value; }
        }

        /// <summary>
        /// 消息序列号
        /// </summary>
        public byte SEQ
        {
            // Every read advances the counter, so reading SEQ twice, even only for logging, uses
            // up two numbers.
            get
            {
                int oldSeq, newSeq;
                // Computes the next value from a snapshot and retries if another thread changed
                // _seq in between, so concurrent readers each get their own step: 0 gives 1, 14
                // gives 15, and 15 wraps to 1, so 0 is never returned.
                do { oldSeq = _seq; newSeq = oldSeq >= 15 ? 1 : oldSeq + 1; }
                while (System.Threading.Interlocked.CompareExchange(ref _seq, newSeq, oldSeq) != oldSeq);
                // The cast to byte loses nothing, because newSeq always lies between 1 and 15.
                return (byte)newSeq;
            }
        }

        /// <summary>
        /// 设备版本信息
        /// </summary>
        private string _DeviceVersion;

        /// <summary>
        /// 设备版本信息
        /// </summary>
        public string Version
        {
            get { return _DeviceVersion; }
            set { _DeviceVersion = value; }
        }


        /// <summary>
        /// 是否在映像文件升级中
        /// </summary>
        private bool _isUpgradeImageActive;

        /// <summary>
        /// 是否在映像文件升级中
        /// </summary>
        public bool IsUpgradeImageActive
        {
            get { return _isUpgradeImageActive; }
            set { _isUpgradeImageActive = value; }
        }

        /// <summary>
        /// 是否在DBC文件升级中
        /// </summary>
        private bool _isUpgradeDBCActive;

        /// <summary>
        /// 是否在DBC文件升级中
        /// </summary>
        public bool IsUpgradeDBCActive
        {
            get { return _isUpgradeDBCActive; }
            set { _isUpgradeDBCActive = value; }
        }


        /// <summary>
        /// 该设备是否是主动发的终端
        /// </summary>
        private bool _isAuto;
        /// <summary>
        /// 该设备是否是主动发的终端
        /// </summary>
        public bool IsAuto
        {
            get { return _isAuto; }
            set { _isAuto = value; }
        }

        /// <summary>
        /// 异常ID
        /// </summary>
        private int _ErrorID;

        public int ErrorID
        {
            get { return _ErrorID; }
            set { _ErrorID = value; }
        }
        /// <summary>
        /// 默认DBC文件
        /// </summary>
        private string _defaultDBCFileName;

        /// <summary>
        /// 默认DBC文件
        /// </summary>
        public string DefaultDBCFileName
        {
            get { return _defaultDBCFileName; }
            set { _defaultDBCFileName = value; }
        }

        /// <summary>
        /// 默认心跳时间
        /// </summary>
        private int _DefaultHeartBeat;

        /// <summary>
        /// 默认心跳时间
        /// </summary>
        public int DefaultHeartBeat
        {
            get { return _DefaultHeartBeat; }
            set { _DefaultHeartBeat = value; }
        }

        /// <summary>
        /// 终端构造函数
        /// </summary>
        public TerminalEntity()
        {
            // Each new entity gets a fresh upper-case GUID, so two entities for the same terminal
            // code never share a LoginGUID.
            LoginGUID = System.Guid.NewGuid().ToString().ToUpper();
            this.Version = string.Empty;
            // IsAuto and both specific upgrade flags are cleared here, while IsUpgrade keeps its
            // default of false.
            this.IsAuto = false;
            this.IsUpgradeDBCActive = false;
            this.IsUpgradeImageActive = false;
            this.DefaultDBCFileName = string.Empty;
            // DefaultHeartBeat, DefaultRealTime and SDCarStroreageFrequency start at -1 rather
            // than 0, so an unassigned value can be told apart from an assigned zero.
            this.DefaultHeartBeat = -1;
            this.DefaultRealTime = -1;
            // Both timestamps start at construction time, so time measured from
            // LastReciveOrSendTime begins at creation rather than at DateTime.MinValue.
            this.LastReciveOrSendTime = System.DateTime.Now;
            this.LoginTimer = System.DateTime.Now;
            this.ErrorID = 0;
            SDCarStroreageFrequency = -1;
        }

        /// <summary>
        /// 默认数据上报时间
        /// </summary>
        private int _DefaultRealTime;

        /// <summary>
        /// 默认数据上报时间
        /// </summary>
        public int DefaultRealTime
        {
            get { return _DefaultRealTime; }
            set { _DefaultRealTime = value; }
        }

        /// <summary>
        /// 终端是否在升级
        /// </summary>
        private bool _Isupgrade;

        /// <summary>
        /// 终端是否在升级
        /// </summary>
        public bool IsUpgrade
        {
            // Independent of IsUpgradeImageActive and IsUpgradeDBCActive; no member here sets one
            // flag from the others.
            get { return _Isupgrade; }
            set { _Isupgrade = value; }
        }

        /// <summary>
        /// Starts null, so the first assignment to CurrentDBCMD5Context leaves OldDBCMd5Code null.
        /// </summary>
        private string _CurrentDBCMD5Context = null;

        /// <summary>
        /// DBC文件发生了变化
        /// </summary>
        public string CurrentDBCMD5Context
        {
            get { return _CurrentDBCMD5Context; }
            // The old value is copied before the new one is stored. After assigning A and then B,
            // OldDBCMd5Code is A and CurrentDBCMD5Context is B; assigning B again makes the two
            // equal.
            set {
                OldDBCMd5Code = _CurrentDBCMD5Context;
                _CurrentDBCMD5Context = value;
            }
        }

        /// <summary>
        /// 旧的DBC MD5码
        /// </summary>
        public string OldDBCMd5Code { get; protected set; }

        /// <summary>
        /// 是否是WB1/WB4回应
        /// </summary>
        private bool _IsCustomeVariableRequst;

        /// <summary>
        /// 是否是WB1/WB4回应
        /// </summary>
        public bool IsCustomeVariableRequst
        {
            get { return _IsCustomeVariableRequst; }
            set { _IsCustomeVariableRequst = value; }
        }

        /// <summary>
        /// DBCVariableTotalCount, DBCCurrentVariableIndex and DBCVariableInitDBTotalCount are plain
        /// counters that the class never relates or bounds, so keeping the index within the total
        /// is up to callers.
        /// </summary>
        private int _DBCVariableTotalCount;

        /// <summary>
        /// DBC变量总条数
        /// </summary>
        public int DBCVariableTotalCount
        {
            get { return _DBCVariableTotalCount; }
            set { _DBCVariableTotalCount = value; }
        }

        private int _DBCCurrentVariableIndex;

        /// <summary>
        /// 当前索引
        /// </summary>
        public int DBCCurrentVariableIndex
        {
            get { return _DBCCurrentVariableIndex; }
            set { _DBCCurrentVariableIndex = value; }
        }

        private int _DBCVariableInitDBTotalCount;

        /// <summary>
        /// 初始化数据库里的变量总数
        /// </summary>
        public int DBCVariableInitDBTotalCount
        {
            get { return _DBCVariableInitDBTotalCount; }
            set { _DBCVariableInitDBTotalCount = value; }
        }

        /// <summary>
        /// Stays DateTime.MinValue until assigned, because the constructor does not set it.
        /// </summary>
        private System.DateTime _DBCCurrentChangeTime;

        /// <summary>
        /// DBC文件发送时间
        /// </summary>
        public System.DateTime DBCCurrentChangeTime
        {
            get { return _DBCCurrentChangeTime; }
            set { _DBCCurrentChangeTime = value; }
        }

        private string _SDCardExplorer;

        /// <summary>
        /// SD卡的当前文件位置
        /// </summary>
        public string SDCardExplorer
        {
            get { return _SDCardExplorer; }
            set { _SDCardExplorer = value; }
        }


        /// <summary>
        /// Untyped slot that is null until assigned; callers must know the stored type and cast it
        /// themselves.
        /// </summary>
        private object _UpgradeOrDownloadFilesStatus;

        public object UpgradeOrDownloadFilesStatus
        {
            get { return _UpgradeOrDownloadFilesStatus; }
            set { _UpgradeOrDownloadFilesStatus = value; }
        }

        /// <summary>
        /// Driverid and BaseStationid stay null until assigned, unlike Version and
        /// DefaultDBCFileName, which the constructor sets to an empty string.
        /// </summary>
        private string _driverid;

        /// <summary>
        /// 司机
        /// </summary>
        public string Driverid
        {
            get { return _driverid; }
            set { _driverid = value; }
        }

        private string _BaseStationid;
        /// <summary>
        /// 基站ID
        /// </summary>
        public string BaseStationid
        {
            get {
                return _BaseStationid;
            }
            set { _BaseStationid = value; }
        }

        /// <summary>
        /// Also untyped and null until assigned; any report object stored here comes back as it was
        /// stored.
        /// </summary>
        private object _LastRealEntity;

        /// <summary>
        /// 历史上报历史数据
        /// </summary>
        public object LastRealEntity
        {
            get { return _LastRealEntity; }
            set { _LastRealEntity = value; }
        }



    }
}
