/*
 * Holds the in-memory state of one connected unit: its identity (terminal code, VIN, phone
 * number), socket and remote endpoint, timestamps, DBC and upgrade state, and the commands
 * currently in flight. Almost every member is a plain field or a pass-through property, so reads
 * and writes are not synchronized. The exception is the two sent-flag setters, which share one
 * lock object. The Seq and UshortSeq getters advance a counter on every call, so each should be
 * read once per outgoing message. ActivityCommand maps a byte key to a CommandRecordEntity, and
 * that key is the same byte type the Seq counter returns.
 */
using System;
using System.Collections.Generic;

using System.Net.Sockets;
using System.Net;
using System.Threading;

using TorsaLin.Utilities.Protocol;

namespace TorsaLin.Utilities
{
    /// <summary>
    /// 梅台实体
    /// </summary>
    public class TerminalEntity
    {
        #region variables

        #region public

        /// <summary>
        /// 主动上报方向
        /// </summary>
        public bool ReciveOrSendState = true; // true 主动上报, false 上报回复

        /// <summary>
        /// 接收最后的SEQ
        /// </summary>
        public int LastReciveSEQ = -1;

        /// <summary>
        /// 相应超时间隔
        /// </summary>
        public int Interval = 10;

        /// <summary>
        /// 存放的东西
        /// </summary>
        public Dictionary<Byte, CommandRecordEntity> ActivityCommand;

        #endregion

        #region private

        /// <summary>
        /// 自动发送VIN码
        /// </summary>
        private bool _autoSendVin;
        /// <summary>
        /// 是否绑定
        /// </summary>
        private bool _isBinding;

        /// <summary>
        /// 序列号
        /// </summary>
        private int _seq;
        /// <summary>
        /// Backing counter for UshortSeq. It starts at 0, so the first read returns 1, and it is
        /// only changed through the Interlocked calls in that getter.
        /// </summary>
        private int _useq;

        /// <summary>
        /// 手机卡号
        /// </summary>
        private ulong _phonecode;

        /// <summary>
        /// 离线里程已发送状态
        /// </summary>
        private bool _offlineIsSended;

        /// <summary>
        /// 在线标记点已发送状态
        /// </summary>
        private bool _onlineIsSended;

        /// <summary>
        /// 对象访问锁
        /// </summary>
        private readonly Object _lockObj = new Object();

        /// <summary>
        /// Vin编码
        /// </summary>
        private string _vinno;
        /// <summary>
        /// 连接
        /// </summary>
        private string _url;
        /// <summary>
        /// Starts at -1, like DefaultHeartBeat and DefaultRealTime, and the constructor assigns -1
        /// again through the property.
        /// </summary>
        private int _sdCarStroreageFrequency = -1;
        /// <summary>
        /// Backing field for LoginGUID. The constructor fills it with a fresh upper-case GUID
        /// string, so each instance gets its own value.
        /// </summary>
        private string _loginGUID;
        /// <summary>
        /// Backing field for TerminalCode, the same uint type as CommandRecordEntity.TerminalCode.
        /// </summary>
        private uint _terminalCode;
        private bool _isOnline;
        /// <summary>
        /// Only a reference. Replacing it through CurrentSocket does not close or dispose the
        /// socket held before.
        /// </summary>
        private Socket _currentSocket;
        private EndPoint _remoteIpEp;
        /// <summary>
        /// Both timestamps are set here and again in the constructor, so they equal construction
        /// time until they are assigned.
        /// </summary>
        private DateTime _loginTimer = DateTime.Now;
        private DateTime _lastReciveOrSendTime = DateTime.Now;

        /// <summary>
        /// 梅台的VERSION
        /// </summary>
        private string _terminalVersion = String.Empty;

        /// <summary>
        /// 是否处于锁定状态
        /// </summary>
        private bool _isLocked = false;

        private string _defaultDbcFileName = String.Empty;

        /// <summary>
        /// Null until assigned; nothing in this class creates an UpgradeOrDownloadFilesEntity.
        /// </summary>
        private UpgradeOrDownloadFilesEntity _upgradeOrDownloadFileInfo;

        private int _defaultHeartBeat = -1;

        private int _defaultRealTime = -1;

        /// <summary>
        /// dbc文件md5编码
        /// </summary>
        private string _currentDbcmd5Context;

        /// <summary>
        /// 当前报文解析用格式描述
        /// </summary>
        private Fn _currentDbcFn;

        /// <summary>
        /// A ushort, so the stored variable count ranges from 0 to 65535.
        /// </summary>
        private ushort _dbcVariableTotalCount;

        private string _sdcardExplorer;

        /// <summary>
        /// 上次的MD5编码值_string.empty标示终端是备份信息
        /// </summary>
        private string _oldMd5Code;

        /// <summary>
        /// 是否OTA批量升级完成标示
        /// </summary>
        private string _isOTA;

        /// <summary>
        /// Typed as object, so readers must cast it to the entity type they expect. It is null
        /// until first set.
        /// </summary>
        private object _lastRealEntity;

        /// <summary>
        /// Defaults to false; the constructor does not touch it.
        /// </summary>
        private bool _isForward;
        #endregion

        #endregion

        #region Construction & Deconstruction

        /// <summary>
        /// 实体
        /// </summary>
        public TerminalEntity()
        {
            // Each instance gets a new GUID formatted as upper-case text, which serves as a
            // per-instance identifier with no lookup needed.
            LoginGUID = Guid.NewGuid().ToString().ToUpper();

            this.TerminalVersion = String.Empty;

            this.IsLocked = false;

            this.DefaultDbcFileName = String.Empty;

            // Repeats the -1 field initializers for the heartbeat and real-time intervals; both
            // stay -1 until assigned.
            this.DefaultHeartBeat = -1;

            this.DefaultRealTime = -1;

            // Timestamps start at construction time, so any elapsed-time check against them counts
            // from object creation.
            this.LastReciveOrSendTime = DateTime.Now;

            this.LoginTimer = DateTime.Now;

            this.SDCarStroreageFrequency = -1;

            this.OldMd5Code = String.Empty;

            // A new entity starts offline, and the caller must set IsOnline to true itself.
            this.IsOnline = false;
            
            this.Url = String.Empty;

            // The dictionary is created empty here, so ActivityCommand is not null after
            // construction. It is a public field, though, and can be reassigned.
            this.ActivityCommand = new Dictionary<byte, CommandRecordEntity>();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// 自动发送VIN码
        /// </summary>
        public bool AutoSendVin 
        {  
            get { return this._autoSendVin; }
            set 
            {
                _autoSendVin = value;
            }
        }
        /// <summary>
        /// 是否绑定
        /// </summary>
        public bool IsBinding
        { 
            get { return this._isBinding; }
            set 
            {
                this._isBinding = value;
            }
        }

        /// <summary>
        /// 手机卡号
        /// </summary>
        public ulong PhoneCode
        {
            get { return this._phonecode; }
            set
            {
                this._phonecode = value;
            }
        }

        /// <summary>
        /// Vin编码
        /// </summary>
        public string VinNo
        {
            get { return this._vinno; }
            set
            {
                this._vinno = value;
            }
        }
        /// <summary>
        /// 连接
        /// </summary>
        public string Url
        {
            get { return this._url; }
            set
            {
                this._url = value;
            }
        }

        public int SDCarStroreageFrequency
        {
            get { return this._sdCarStroreageFrequency; }
            set 
            {
                this._sdCarStroreageFrequency = value;
            }
        }

        /// <summary>
        /// 登录后产生的全局唯一编码
        /// </summary>
        public string LoginGUID 
        {
            get { return this._loginGUID; }
            set 
            {
                this._loginGUID = value;
            }
        }

        /// <summary>
        /// 终端编码
        /// </summary>
        public uint TerminalCode
        {
            get { return this._terminalCode; }
            set
            {
                this._terminalCode = value;
            }
        }

        /// <summary>
        /// 是否在线
        /// </summary>
        public bool IsOnline
        {
            get { return this._isOnline; }
            set
            {
                this._isOnline = value;
            }
        }

        /// <summary>
        /// 当前工作的SOCKET
        /// </summary>
        public Socket CurrentSocket
        {
            // Assignment only swaps the reference; the previous socket is not closed or disposed
            // here.
            get { return this._currentSocket; }
            set
            {
                this._currentSocket = value;
            }
        }

        /// <summary>
        /// 远程地址
        /// </summary>
        public EndPoint RemoteIpEp
        {
            get { return this._remoteIpEp; }
            set
            {
                this._remoteIpEp = value;
            }
        }

        public DateTime LoginTimer
        {
            get { return this._loginTimer; }
            set 
            {
                this._loginTimer = value;
            }
        }

        public DateTime LastReciveOrSendTime
        {
            get { return this._lastReciveOrSendTime; }
            set
            {
                this._lastReciveOrSendTime = value;
            }
        }

        /// <summary>
        /// 序号计数器
        /// </summary>
        public byte Seq
        {
            get
            {
                // Advances and wraps in one atomic step. From 9, the next value is 1, so reads
                // cycle 1 through 9.
                int current, next;
                do
                {
                    current = this._seq;
                    next = current >= 9 ? 1 : current + 1;
                }
                while (Interlocked.CompareExchange(ref this._seq, next, current) != current);
                // Returns the value this call stored rather than rereading the field.
                return (Byte)next;
            }
        }
        /// <summary>
        /// 序号计数器
        /// </summary>
        public ushort UshortSeq
        {
            get
            {
                // Same scheme as Seq with a ceiling of 60000. A call at 59999 returns 60000; the
                // next call wraps the counter and returns 1. 60000 fits in a ushort (max 65535),
                // so the cast below does not truncate.
                int current, next;
                do
                {
                    current = this._useq;
                    next = current >= 60000 ? 1 : current + 1;
                }
                while (Interlocked.CompareExchange(ref this._useq, next, current) != current);
                return (ushort)next;
            }

        }

        /// <summary>
        /// 离线里程已发送状态
        /// </summary>
        public bool OfflineIsSended
        {
            get 
            {
                return this._offlineIsSended; 
            }
            set 
            {
                bool lockTaken = false;

                try
                {
                    // Passing lockTaken by ref lets the finally block release the lock only if it
                    // was actually acquired. The getter reads the flag without taking this lock.
                    Monitor.Enter(this._lockObj, ref lockTaken);

                    this._offlineIsSended = value;
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(_lockObj);
                    }
                }
            }
        }

        /// <summary>
        /// 实时标记点已发送状态
        /// </summary>
        public bool OnlineIsSended
        {
            get
            {
                return this._onlineIsSended;
            }
            set 
            { 
              bool lockTaken = false;

                try
                {
                    // Uses the same _lockObj as OfflineIsSended, so setting either flag waits for
                    // a concurrent set of the other.
                    Monitor.Enter(this._lockObj, ref lockTaken);

                    this._onlineIsSended = value;
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(_lockObj);
                    }
                }
            }
        }

        /// <summary>
        /// 梅台的VERSION
        /// </summary>
        public string TerminalVersion
        {
            // Starts as String.Empty rather than null, as does DefaultDbcFileName, so text
            // operations on it need no null check before assignment.
            get
            {
                return this._terminalVersion;
            }
            set
            {
                this._terminalVersion = value;
            }
        }

        /// <summary>
        /// 是否处于锁定状态
        /// </summary>
        public bool IsLocked
        {
            get
            {
                return this._isLocked;
            }
            set
            {
                this._isLocked = value;
            }
        }
        /// <summary>
        /// 默认要加载的DBC文件名
        /// </summary>
        public string DefaultDbcFileName
        {
            get { return this._defaultDbcFileName; }
            set 
            {
                this._defaultDbcFileName = value;
            }
        }
        /// <summary>
        /// 当前正在升级或者下载的文件队列
        /// </summary>
        public UpgradeOrDownloadFilesEntity UpgradeOrDownloadFileInfo
        {
            // Null until assigned. The upgrade or download progress object is supplied from
            // outside this class.
            get { return this._upgradeOrDownloadFileInfo; }
            set 
            {
                this._upgradeOrDownloadFileInfo = value;
            }
        }
        /// <summary>
        /// 默认心跳
        /// </summary>
        public int DefaultHeartBeat
        {
            get { return this._defaultHeartBeat; }
            set 
            {
                this._defaultHeartBeat = value;
            }
        }

        /// <summary>
        /// 实时上传的时间间隔
        /// </summary>
        public int DefaultRealTime
        {
            get { return this._defaultRealTime; }
            set 
            {
                this._defaultRealTime = value;
            }
        }

        /// <summary>
        /// 当前dbc文件的MD5编码
        /// </summary>
        public string CurrentDbcmd5Context
        {
            // Has no default, so it stays null until a DBC MD5 string is assigned.
            get { return _currentDbcmd5Context; }
            set 
            {
                _currentDbcmd5Context = value;
            }
        }

        /// <summary>
        /// 当前报文解析描述
        /// </summary>
        public Fn CurrentDbcFn
        {
            // Fn is backed by a ushort. Before assignment this holds 0, which matches no named Fn
            // member.
            get { return _currentDbcFn; }
            set 
            {
                _currentDbcFn = value;
            }
        }

        /// <summary>
        /// 当前解析的dbc文件对应的变量个数
        /// </summary>
        public ushort DBCVariableTotalCount
        {
            get { return this._dbcVariableTotalCount; }
            set 
            {
                this._dbcVariableTotalCount = value;
            }
        }

        /// <summary>
        /// 终端TF卡的目录结构
        /// </summary>
        public string SDCardExplorer
        {
            get { return this._sdcardExplorer; }
            set 
            {
                this._sdcardExplorer = value;
            }
        }

        /// <summary>
        /// 原dbc文件的md5路径
        /// </summary>
        public string OldMd5Code
        {
            get { return _oldMd5Code; }
            set { _oldMd5Code = value; }
        }

        /// <summary>
        /// 是否OTA批量升级完成标志
        /// </summary>
        public string IsOTA
        {
            // A string rather than a bool, so holders compare text; it is null until set.
            get { return _isOTA; }
            set { _isOTA = value; }
        }

        /// <summary>
        /// 最后一次的实时数据实体
        /// </summary>
        public object LastRealEntity
        {
            get { return _lastRealEntity; }
            set { _lastRealEntity = value; }
        }

        /// <summary>
        /// 是否启用转发
        /// </summary>
        public bool IsForward
        {
            get { return _isForward; }
            set { _isForward = value; }
        }
        #endregion

    }
}
