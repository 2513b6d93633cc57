/*
 * DBC variables belong to the DBC of their MD5: a variable written without a DbcId gets the DBCID
 * of its MD5 in DBCFILE, and a DBC not there yet gets the next DBCID there first.
 */
using System;
using System.Collections.Generic;
using Oracle.DataAccess.Client;
using TorsaLin.Entities.DataEntities;
using TorsaLin.Utilities.DataAccess;

namespace TorsaLin.DataProvider.DbModule
{
    /// <summary>
    /// DBC变量
    /// </summary>
    public class DbcVariableModule : TableModule<DBCVariableEntity>
    {
        public DbcVariableModule() : base("DBCVARIABLE")
        {
            Keys = new[] { "DBCID" };
            OrderBy = "SERIAL";
        }

        public override bool Write(List<BaseDataEntity> entities)
        {
            using (var connection = Open())
            {
                foreach (DBCVariableEntity entity in entities)
                {
                    if (entity.DbcId != 0 || string.IsNullOrEmpty(entity.MD5Code))
                        continue;
                    entity.MD5Code = entity.MD5Code.ToLower();
                    Func<OracleParameter[]> md5 = () => new[] { new OracleParameter("MD5CODE", entity.MD5Code) };
                    var id = Scalar(connection, "SELECT DBCID FROM DBCFILE WHERE MD5CODE = :MD5CODE", md5());
                    if (id == null)
                    {
                        NonQuery(connection, "INSERT INTO DBCFILE (DBCID, MD5CODE) SELECT COALESCE(MAX(DBCID), 0) + 1, :MD5CODE FROM DBCFILE", md5());
                        id = Scalar(connection, "SELECT DBCID FROM DBCFILE WHERE MD5CODE = :MD5CODE", md5());
                    }
                    entity.DbcId = Convert.ToInt32(id);
                }
            }
            return base.Write(entities);
        }
    }
}
