/*
 * X_CAR_SMSSENDCOUNT holds one row per day: an update adds the row's COUNT to the count of the
 * day of its SENDTIME, and starts that day's row when there is none.
 */
using System;
using System.Collections.Generic;
using Oracle.DataAccess.Client;
using torsaLin.Logs;
using TorsaLin.Entities.DataEntities;
using TorsaLin.Utilities.DataAccess;

namespace TorsaLin.DataProvider.DbModule
{
    /// <summary>
    /// 当天短信发送数
    /// </summary>
    public class SmsSendCountModule : TableModule<X_CAR_SMSSENDCOUNT>
    {
        public SmsSendCountModule() : base("X_CAR_SMSSENDCOUNT")
        {
        }

        public override bool Update(List<BaseDataEntity> entities)
        {
            try
            {
                using (var connection = Open())
                {
                    foreach (X_CAR_SMSSENDCOUNT entity in entities)
                    {
                        Func<OracleParameter[]> parameters = () => new[] { new OracleParameter("SENDTIME", entity.SENDTIME.Date), new OracleParameter("COUNT", entity.COUNT) };
                        if (NonQuery(connection, "UPDATE X_CAR_SMSSENDCOUNT SET COUNT = COUNT + :COUNT WHERE SENDTIME = :SENDTIME", parameters()) == 0)
                            NonQuery(connection, "INSERT INTO X_CAR_SMSSENDCOUNT (SENDTIME, COUNT) VALUES (:SENDTIME, :COUNT)", parameters());
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                LogProvider.Create().Write(EventType.Error, "X_CAR_SMSSENDCOUNT 写入数据库失败:" + ex);
                return false;
            }
        }
    }
}
