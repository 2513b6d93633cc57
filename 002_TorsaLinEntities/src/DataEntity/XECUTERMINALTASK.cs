/*
 * Holds one charging terminal's firmware-flashing task as a plain mutable record, keyed by TASKID
 * and grouped under JOBID. Each stage has a numeric state code plus its own description, time and
 * operator fields: upgrade-file download, encrypted-file download, decryption, flashing, stop,
 * rollback and file deletion. TASKSTATE, TASKCLOSEON and TASKCLOSEBY record how the task ended.
 * Every property is a bare get/set over a private field, so nothing here checks codes, ranges or
 * the order in which stages are written. Codes are decimal rather than an enum, so any number can
 * be stored.
 */
using System;
using TorsaLin.Utilities.DataAccess;

namespace TorsaLin.Entities.DataEntity
{
    /// <summary>
    /// 刷机任务
    /// </summary>
    public class XECUTERMINALTASK : IEntityObject
    {
        #region Properties

        /// <summary>
        /// 任务ID
        /// </summary>
        private string _taskid = null;
        /// <summary>
        /// 任务ID
        /// </summary>
        public string TASKID
        {
            // TASKID starts as null, as does JOBID, so a new instance has no identity until the
            // caller assigns one; nothing here generates or checks it.
            get { return _taskid; }
            set { _taskid = value; }
        }
        /// <summary>
        /// 作业ID
        /// </summary>
        private string _jobid = null;
        /// <summary>
        /// 作业ID
        /// </summary>
        public string JOBID
        {
            // JOBID is a plain string with no format or existence check, so grouping tasks by job
            // depends on callers writing equal strings.
            get { return _jobid; }
            set { _jobid = value; }

        }
        /// <summary>
        /// 升级文件下载状态 未开始（0） 文件下载中(1) 文件下载完成(2) 文件下载失败(-1)
        /// </summary>
        private decimal _upgradefilestate = 0;
        /// <summary>
        /// 升级文件下载状态 未开始（0） 文件下载中(1) 文件下载完成(2) 文件下载失败(-1)
        /// </summary>
        public decimal UPGRADEFILESTATE
        {
            // Starts at 0, the not-started code, so a freshly built task reads as not yet
            // downloading. The type is decimal, so a comparison such as UPGRADEFILESTATE == 2
            // works through the implicit int-to-decimal conversion, and -1 is a legal stored
            // value.
            get { return _upgradefilestate; }
            set { _upgradefilestate = value; }
        }

        /// <summary>
        /// 升级文件下载进度
        /// </summary>
        private decimal? _upgradefileprogress = null;
        /// <summary>
        /// 升级文件下载进度
        /// </summary>
        public decimal? UPGRADEFILEPROGRESS
        {
            // Null until a progress value is written, so readers must handle null separately from
            // 0, which is a reported value. No range is enforced here.
            get { return _upgradefileprogress; }
            set { _upgradefileprogress = value; }

        }
        /// <summary>
        ///  升级文件下载描述
        /// </summary>
        private string _upgradefiledes = null;
        /// <summary>
        ///  升级文件下载描述
        /// </summary>
        public string UPGRADEFILEDES
        {
            // Free text with no length limit here; it stays null until something is written.
            get { return _upgradefiledes; }
            set { _upgradefiledes = value; }

        }
        /// <summary>
        /// 升级文件下载创建时间
        /// </summary>
        private DateTime? _upgradefilecreateon = null;
        /// <summary>
        ///升级文件下载创建时间
        /// </summary>
        public DateTime? UPGRADEFILECREATEON
        {
            // Nullable, unlike CREATEDON below, so a task whose download never started carries no
            // download timestamps at all.
            get { return _upgradefilecreateon; }
            set { _upgradefilecreateon = value; }
        }
        /// <summary>
        /// 升级文件下载创建人
        /// </summary>
        private string _upgradefileissuedby = null;
        /// <summary>
        /// 升级文件下载创建人
        /// </summary>
        public string UPGRADEFILEISSUEDBY
        {
            get { return _upgradefileissuedby; }
            set { _upgradefileissuedby = value; }

        }
        /// <summary>
        /// 升级文件下载修改时间
        /// </summary>
        private DateTime? _upgradefileupdateon = null;
        /// <summary>
        /// 升级文件下载修改时间
        /// </summary>
        public DateTime? UPGRADEFILEUPDATEON
        {
            // Written independently of UPGRADEFILECREATEON; nothing keeps it later than the
            // creation time.
            get { return _upgradefileupdateon; }
            set { _upgradefileupdateon = value; }
        }
        /// <summary>
        /// 升级文件是否作废 否(1) 是(-1)
        /// </summary>
        private decimal _upgradefileisdelete = 1;
        /// <summary>
        /// 升级文件是否作废 否(1) 是(-1)
        /// </summary>
        public decimal UPGRADEFILEISDELETE
        {
            // Defaults to 1, the not-voided code, so every new task starts with a live file. This
            // flag uses 1 and -1, not the 0/1 pair that DELETEFILE uses, so the two flags cannot
            // be compared value for value.
            get { return _upgradefileisdelete; }
            set { _upgradefileisdelete = value; }
        }
        /// <summary>
        /// 加密文件下载状态 未开始（0） 加密文件下载中(1) 加密文件下载完成(2) 文件下载失败(-1)
        /// </summary>
        private decimal _encryptedfilestate = 0;
        /// <summary>
        /// 加密文件下载状态
        /// </summary>
        public decimal ENCRYPTEDFILESTATE
        {
            // Tracks a second download, separate from the upgrade file, and also starts at 0. Each
            // download advances on its own: UPGRADEFILESTATE 2 with ENCRYPTEDFILESTATE 0 means
            // only the upgrade file has finished.
            get { return _encryptedfilestate; }
            set { _encryptedfilestate = value; }
        }
        /// <summary>
        /// 加密文件下载进度
        /// </summary>
        private decimal? _encryptedfileprogress = null;
        /// <summary>
        /// 加密文件下载进度
        /// </summary>
        public decimal? ENCRYPTEDFILEPROGRESS
        {
            // Null means no progress has been reported for the encrypted file, regardless of what
            // UPGRADEFILEPROGRESS holds.
            get { return _encryptedfileprogress; }
            set { _encryptedfileprogress = value; }
        }

        /// <summary>
        /// 加密文件下载描述
        /// </summary>
        private string _encryptedfiledes = null;
        /// <summary>
        /// 加密文件下载描述
        /// </summary>
        public string ENCRYPTEDFILEDES
        {
            get { return _encryptedfiledes; }
            set { _encryptedfiledes = value; }
        }

        /// <summary>
        /// 加密文件下载创建时间
        /// </summary>
        private DateTime? _encryptedfilecreateon = null;
        /// <summary>
        /// 加密文件下载创建时间
        /// </summary>
        public DateTime? ENCRYPTEDFILECREATEON
        {
            get { return _encryptedfilecreateon; }
            set { _encryptedfilecreateon = value; }
        }
        /// <summary>
        /// 加密文件下载创建人
        /// </summary>
        private string _encryptedfilecreateby = null;
        /// <summary>
        /// 加密文件下载创建人
        /// </summary>
        public string ENCRYPTEDFILECREATEBY
        {
            // ENCRYPTEDFILECREATEBY and ENCRYPTEDFILEUPDATETIME use different suffixes from the
            // upgrade-file pair (UPGRADEFILEISSUEDBY, UPGRADEFILEUPDATEON) but hold the creator
            // and the modified time in the same way. Match them by type, not by name pattern.
            get { return _encryptedfilecreateby; }
            set { _encryptedfilecreateby = value; }
        }
        /// <summary>
        /// 加密文件下载修改时间
        /// </summary>
        private DateTime? _encryptedfileupdatetime = null;
        /// <summary>
        /// 加密文件下载修改时间
        /// </summary>
        public DateTime? ENCRYPTEDFILEUPDATETIME
        {
            get { return _encryptedfileupdatetime; }
            set { _encryptedfileupdatetime = value; }
        }
        /// <summary>
        /// 是否解密状态 未解密(-1) 加密成功(1) 解密失败(2) 找不到加密文件（3） 加密失败(4)
        /// </summary>
        private decimal? _decrypedstate = null;
        /// <summary>
        /// 是否解密状态
        /// </summary>
        public decimal? DECRYPEDSTATE
        {
            // Unlike the other stage states this one is nullable and defaults to null, which is
            // not among its listed codes. Null therefore means no decryption result has been
            // written, which is distinct from -1.
            get { return _decrypedstate; }
            set { _decrypedstate = value; }
        }
        /// <summary>
        /// 解密失败描述
        /// </summary>
        private string _decrypeddes = null;
        /// <summary>
        /// 解密失败描述
        /// </summary>
        public string DECRYPEDDES
        {
            get { return _decrypeddes; }
            set { _decrypeddes = value; }
        }
        /// <summary>
        /// 是否开始刷机 开始刷机（1） 
        /// </summary>
        private decimal _upgradestate = 0;
        /// <summary>
        /// 是否开始刷机
        /// </summary>
        public decimal UPGRADESTATE
        {
            // Defaults to 0, and only 1 is listed as a code, so the initial value reads as
            // flashing not started.
            get { return _upgradestate; }
            set { _upgradestate = value; }
        }
        /// <summary>
        /// 刷机描述
        /// </summary>
        private string _upgradedes = null;
        /// <summary>
        /// 刷机描述
        /// </summary>
        public string UPGRADEDES
        {
            get { return _upgradedes; }
            set { _upgradedes = value; }
        }
        /// <summary>
        /// 是否停止刷机 未停止(0) 停止刷机(1)
        /// </summary>
        private decimal _stopupgrade = 0;
        /// <summary>
        /// 是否停止刷机
        /// </summary>
        public decimal STOPUPGRADE
        {
            // STOPUPGRADE, GOBACK and DELETEFILE are all 0/1 flags that default to 0, each paired
            // with a creation time, a creator and a command-sent time. Setting a flag does not
            // fill those fields, so the caller writes them together.
            get { return _stopupgrade; }
            set { _stopupgrade = value; }
        }
        /// <summary>
        /// 停止刷机创建时间
        /// </summary>
        private DateTime? _stopupgradecreateon = null;
        /// <summary>
        /// 停止刷机创建时间
        /// </summary>
        public DateTime? STOPUPGRADECREATEON
        {
            get { return _stopupgradecreateon; }
            set { _stopupgradecreateon = value; }
        }
        /// <summary>
        /// 停止刷机创建人
        /// </summary>
        private string _stopupgradecreateby = null;
        /// <summary>
        /// 停止刷机创建人
        /// </summary>
        public string STOPUPGRADECREATEBY
        {
            get { return _stopupgradecreateby; }
            set { _stopupgradecreateby = value; }
        }
        /// <summary>
        /// 停止刷机命令下发时间
        /// </summary>
        private DateTime? _stopupgradecommandtime = null;
        /// <summary>
        /// 停止刷机命令下发时间
        /// </summary>
        public DateTime? STOPUPGRADECOMMANDTIME
        {
            // The creation time and the command-sent time are separate fields, so a stop can be
            // recorded before its command goes out; this field stays null until it is set.
            get { return _stopupgradecommandtime; }
            set { _stopupgradecommandtime = value; }
        }
        /// <summary>
        /// 是否回退 未回退(0) 回退(1)
        /// </summary>
        private decimal _goback = 0;
        /// <summary>
        /// 是否回退
        /// </summary>
        public decimal GOBACK
        {
            get { return _goback; }
            set { _goback = value; }
        }
        /// <summary>
        /// 回退创建时间
        /// </summary>
        private DateTime? _gobackcreateby = null;
        /// <summary>
        /// 回退创建时间
        /// </summary>
        public DateTime? GOBACKCREATEBY
        {
            // Although named like a creator field, GOBACKCREATEBY holds a nullable DateTime, the
            // rollback creation time. GOBACKCREATEON below holds the creator as a string, so
            // assign each by type or the code will not compile.
            get { return _gobackcreateby; }
            set { _gobackcreateby = value; }
        }
        /// <summary>
        /// 回退创建人
        /// </summary>
        private string _gobackcreateon = null;
        /// <summary>
        /// 回退创建人
        /// </summary>
        public string GOBACKCREATEON
        {
            // This is the string creator of the rollback despite the ON suffix; see GOBACKCREATEBY
            // above for the time.
            get { return _gobackcreateon; }
            set { _gobackcreateon = value; }
        }
        /// <summary>
        /// 回退命令下发时间
        /// </summary>
        private DateTime? _gobackcommandtime = null;
        /// <summary>
        /// 回退命令下发时间
        /// </summary>
        public DateTime? GOBACKCOMMANDTIME
        {
            get { return _gobackcommandtime; }
            set { _gobackcommandtime = value; }
        }
        /// <summary>
        /// 是否删除文件 未删除(0) 删除(1)
        /// </summary>
        private decimal _deletefile = 0;
        /// <summary>
        /// 是否删除文件
        /// </summary>
        public decimal DELETEFILE
        {
            get { return _deletefile; }
            set { _deletefile = value; }
        }
        /// <summary>
        /// 删除文件创建时间
        /// </summary>
        private DateTime? _deletefilecreateon = null;
        /// <summary>
        /// 删除文件创建时间
        /// </summary>
        public DateTime? DELETEFILECREATEON
        {
            get { return _deletefilecreateon; }
            set { _deletefilecreateon = value; }
        }
        /// <summary>
        /// 删除文件创建人
        /// </summary>
        private string _deletefilecreateby = null;
        /// <summary>
        /// 删除文件创建人
        /// </summary>
        public string DELETEFILECREATEBY
        {
            get { return _deletefilecreateby; }
            set { _deletefilecreateby = value; }
        }
        /// <summary>
        /// 删除文件命令下发时间
        /// </summary>
        private DateTime? _deletefilecommandtime = null;
        /// <summary>
        /// 删除文件命令下发时间
        /// </summary>
        public DateTime? DELETEFILECOMMANDTIME
        {
            get { return _deletefilecommandtime; }
            set { _deletefilecommandtime = value; }
        }
        /// <summary>
        /// 任务状态 单个桩删除文件后任务结束(1) 单个桩刷机成功并删除文件后任务结束(2) 单个桩停止刷机任务结束(3) 单个桩回退（4）
        /// </summary>
        private decimal _taskstate = 1;
        /// <summary>
        /// 任务状态
        /// </summary>
        public decimal TASKSTATE
        {
            // Defaults to 1, which the listed codes give as an end state, so a new instance
            // carries that code unless the caller assigns another.
            get { return _taskstate; }
            set { _taskstate = value; }
        }
        /// <summary>
        /// 任务关闭时间
        /// </summary>
        private DateTime? _taskcloseon = null;
        /// <summary>
        /// 任务关闭时间
        /// </summary>
        public DateTime? TASKCLOSEON
        {
            // Null while the task is open. TASKCLOSEON and TASKCLOSEBY are not tied to TASKSTATE,
            // so closing a task means writing all three.
            get { return _taskcloseon; }
            set { _taskcloseon = value; }
        }
        /// <summary>
        /// 任务关闭人
        /// </summary>
        private string _taskcloseby = null;
        /// <summary>
        /// 任务关闭人
        /// </summary>
        public string TASKCLOSEBY
        {
            get { return _taskcloseby; }
            set { _taskcloseby = value; }
        }
        /// <summary>
        /// 创建时间
        /// </summary>
        private DateTime _createdon;
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CREATEDON
        {
            // Non-nullable with no initializer, so an unset CREATEDON holds default(DateTime),
            // that is DateTime.MinValue, rather than null; MODIFIEDON behaves the same way.
            get { return _createdon; }
            set { _createdon = value; }
        }
        /// <summary>
        /// 创建人
        /// </summary>
        private string _createdby = null;
        /// <summary>
        /// 创建人
        /// </summary>
        public string CREATEDBY
        {
            get { return _createdby; }
            set { _createdby = value; }
        }
        /// <summary>
        /// 修改时间
        /// </summary>
        private DateTime _modifiedon;
        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime MODIFIEDON
        {
            get { return _modifiedon; }
            set { _modifiedon = value; }
        }
        /// <summary>
        /// 修改人
        /// </summary>
        private string _modifiedby = null;
        /// <summary>
        /// 修改人
        /// </summary>
        public string MODIFIEDBY
        {
            get { return _modifiedby; }
            set { _modifiedby = value; }
        }
        /// <summary>
        /// 备注
        /// </summary>
        private string _remark = null;
        /// <summary>
        /// 备注
        /// </summary>
        public string REMARK
        {
            get { return _remark; }
            set { _remark = value; }
        }
        /// <summary>
        /// 刷机创建时间
        /// </summary>
        private DateTime? _upgradecreateon = null;
        /// <summary>
        /// 刷机创建时间
        /// </summary>
        public DateTime? UPGRADECREATEON
        {
            // These flashing-stage time and creator fields sit after the audit fields, but they
            // belong with UPGRADESTATE and UPGRADEDES above.
            get { return _upgradecreateon; }
            set { _upgradecreateon = value; }
        }
        /// <summary>
        /// 刷机创建人
        /// </summary>
        private string _upgradecreateby = null;
        /// <summary>
        /// 刷机创建人
        /// </summary>
        public string UPGRADECREATEBY
        {
            get { return _upgradecreateby; }
            set { _upgradecreateby = value; }
        }
        /// <summary>
        /// 刷机修改时间
        /// </summary>
        private DateTime? _upgradeupdatetime = null;
        /// <summary>
        /// 刷机修改时间
        /// </summary>
        public DateTime? UPGRADEUPDATETIME
        {
            get { return _upgradeupdatetime; }
            set { _upgradeupdatetime = value; }
        }
        /// <summary>
        /// 文件校验状态
        /// </summary>
        private decimal _filecheckstate = 0;
        /// <summary>
        /// 文件校验状态 未开始(0) 校验成功（1） 校验失败（-1）
        /// </summary>
        public decimal FILECHECKSTATE
        {
            // Uses the same 0/1/-1 shape as the download states and starts at 0, so an unchecked
            // file stays distinguishable from a failed check (-1).
            get { return _filecheckstate; }
            set { _filecheckstate = value; }
        }
        #endregion
    }
}
