/*
 * Records one automatically sent command: a GUID-string id set at construction, its operation, an
 * integer result, and creation and response times.
 */
using TorsaLin.Utilities.DataAccess;
using System;

namespace TorsaLin.Entities.DataEntity
{
    public class AutoCommandRecordLogEntity :IEntityObject
    {
        public AutoCommandRecordLogEntity()
        {
            // Every new record gets a fresh GUID string, so ids stay distinct unless a caller
            // overwrites Logid.
            this.Logid = Guid.NewGuid().ToString();
        }
        string logid;
        public string Logid { get => logid; set => logid = value; }
        string operationid;
        public string Operationid { get => operationid; set => operationid = value; }
        int executeresult;
        public int Executeresult { get => executeresult; set => executeresult = value; }
        DateTime createtime;
        public DateTime Createtime { get => createtime; set => createtime = value; }
        DateTime responsetime;
        public DateTime Responsetime { get => responsetime; set => responsetime = value; }
    }
}
