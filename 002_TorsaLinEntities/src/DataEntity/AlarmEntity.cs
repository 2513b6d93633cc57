/*
 * Holds one alarm record: a type code, begin and end times, content and remark text and a
 * WorkMode, together with SEQID and MD5CODE strings that the constructor fills in.
 */
using System;
using TorsaLin.Utilities.DataAccess;

namespace TorsaLin.Entities.DataEntity
{
    /// <summary>
    /// 报警数据实体
    /// </summary>
    [Serializable]
    public class AlarmEntity : IEntityObject
    {
        /// <summary>
        /// Every new instance gets a fresh GUID string in SEQID, so two records built this way
        /// never share one unless it is overwritten. MD5CODE starts as an empty string rather than
        /// null.
        /// </summary>
        public AlarmEntity()
        {
            this.SEQID = System.Guid.NewGuid().ToString();
            this.MD5CODE = string.Empty;
        }

        private string md5code;

        public string MD5CODE
        {
            get { return md5code; }
            set { md5code = value; }
        }

        private string seqid;

        public string SEQID
        {
            get { return seqid; }
            set { seqid = value; }
        }
        private int alarmType;

        public int AlarmType
        {
            get { return alarmType; }
            set { alarmType = value; }
        }

        /// <summary>
        /// BeginTime and EndTime have no checks. If never set, they stay DateTime.MinValue, and
        /// nothing keeps EndTime at or after BeginTime.
        /// </summary>
        private DateTime beginTime;

        public DateTime BeginTime
        {
            get { return beginTime; }
            set { beginTime = value; }
        }
        private DateTime endTime;

        public DateTime EndTime
        {
            get { return endTime; }
            set { endTime = value; }
        }
        private string content;

        public string Content
        {
            get { return content; }
            set { content = value; }
        }
        private string remark;

        public string Remark
        {
            get { return remark; }
            set { remark = value; }
        }

        private WorkMode workMode;

        public WorkMode WorkMode
        {
            get { return workMode; }
            set { workMode = value; }
        }
    }
}
