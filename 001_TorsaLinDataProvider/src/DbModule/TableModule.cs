/*
 * The database module of one row type (one table): the row's public properties are the table's
 * columns by name (upper case in the schema), decimal[] Data the columns DATA1..DATAn. Write
 * inserts (or, with WriteUpdates, updates the row of the same Keys and inserts it when missing),
 * Update sets UpdateColumns (all but the keys when null) of the row of the same Keys, Query reads
 * the rows of the entity's Keys (all rows when it has none, or with QueryAll when the keys are
 * unset). SQL goes through Oracle.DataAccess.Client to the database of options.conf `db`, values
 * always as parameters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Oracle.DataAccess.Client;
using torsaLin.Logs;
using TorsaLin.Utilities;
using TorsaLin.Utilities.DataAccess;

namespace TorsaLin.DataProvider.DbModule
{
    /// <summary>
    /// 单表数据库模块
    /// </summary>
    public class TableModule<T> : IOperate where T : BaseDataEntity, new()
    {
        /// <summary>
        /// Read from a throwaway T, so it equals the InterfaceId every T row carries;
        /// DbProvider.Init registers the module under it.
        /// </summary>
        private readonly ushort _interfaceId = new T().InterfaceId;
        private List<KeyValuePair<string, Func<T, object>>> _columns;

        public TableModule(string table)
        {
            Table = table;
            // With no keys, Query has no WHERE clause and reads the whole table or view.
            Keys = new string[0];
            UpdateInserts = true;
        }

        /// <summary> 表名
        /// </summary>
        public string Table { get; private set; }

        /// <summary> 更新、查询所按的列
        /// </summary>
        public string[] Keys { get; set; }

        /// <summary> Write 更新已有的行(每终端一行的表)
        /// </summary>
        public bool WriteUpdates { get; set; }

        /// <summary> Update 设置的列,null 为键以外的全部列
        /// </summary>
        public string[] UpdateColumns { get; set; }

        /// <summary> Update 没有该行时插入
        /// </summary>
        public bool UpdateInserts { get; set; }

        /// <summary> 键未设置时查询全部
        /// </summary>
        public bool QueryAll { get; set; }

        /// <summary> 查询的表或视图,null 为 Table
        /// </summary>
        public string QueryFrom { get; set; }

        public string OrderBy { get; set; }

        public ushort InterfaceId
        {
            get { return _interfaceId; }
        }

        public bool Write(BaseDataEntity entity)
        {
            return Write(new List<BaseDataEntity> { entity });
        }

        /// <summary>
        /// Virtual so a module can prepare rows first, as DbcVariableModule fills DbcId; plain
        /// tables only insert, WriteUpdates tables update first.
        /// </summary>
        public virtual bool Write(List<BaseDataEntity> entities)
        {
            return Execute(entities, WriteUpdates, true);
        }

        public bool Update(BaseDataEntity entity)
        {
            return Update(new List<BaseDataEntity> { entity });
        }

        /// <summary>
        /// Always tries the UPDATE first; the INSERT follows only when UpdateInserts is set and no
        /// row matched.
        /// </summary>
        public virtual bool Update(List<BaseDataEntity> entities)
        {
            return Execute(entities, true, UpdateInserts);
        }

        public virtual List<BaseDataEntity> Query(BaseDataEntity entity)
        {
            var parameters = new List<OracleParameter>();
            // Key values come from the query entity itself, so Query must be given a T;
            // TerminalCode 12 yields TERMINALCODE = 12.
            var keys = Keys.Select(k => new KeyValuePair<string, object>(k, GetColumn(k)((T)entity))).ToList();
            // With QueryAll and every key at its default, no filter is added and all rows return;
            // without QueryAll a default key still filters, on 0.
            if (!(QueryAll && keys.All(k => IsDefault(k.Value))))
                parameters.AddRange(keys.Select(k => new OracleParameter(k.Key, DbValue(k.Value))));

            var sql = "SELECT * FROM " + (QueryFrom ?? Table);
            if (parameters.Count > 0)
                sql += " WHERE " + string.Join(" AND ", parameters.Select(p => p.ParameterName + " = :" + p.ParameterName));
            if (OrderBy != null)
                sql += " ORDER BY " + OrderBy;

            using (var connection = Open())
            using (var cmd = new OracleCommand(sql, connection) { BindByName = true })
            {
                cmd.Parameters.AddRange(parameters.ToArray());
                // CloseConnection ties the connection to the reader, and ToList reads all rows
                // before the using blocks dispose them.
                return cmd.ExecuteReader(CommandBehavior.CloseConnection).ReaderList<T>().Cast<BaseDataEntity>().ToList();
            }
        }

        /// <summary>
        /// 逐行更新或插入
        /// </summary>
        private bool Execute(List<BaseDataEntity> entities, bool update, bool insert)
        {
            try
            {
                using (var connection = Open())
                {
                    // Each row is cast to T; a row of another type throws and ends the loop
                    // through the catch below.
                    foreach (T entity in entities)
                    {
                        // An UPDATE that touched a row means it existed, so INSERT is skipped; a
                        // terminal's first REALSTATUS report updates nothing and is inserted.
                        if (update && NonQuery(connection, UpdateSql(), Values(entity)) > 0)
                            continue;
                        if (insert)
                            NonQuery(connection, InsertSql(), Values(entity));
                    }
                }
                // True also when an update matched nothing and inserting is off, so a missing row
                // is not reported as a failure.
                return true;
            }
            catch (Exception ex)
            {
                // No transaction is used: rows processed before the exception stay written, the
                // rest are not tried.
                LogProvider.Create().Write(EventType.Error, string.Format("{0} 写入数据库失败:{1}", Table, ex));
                return false;
            }
        }

        protected static OracleConnection Open()
        {
            var connection = new OracleConnection(CoreConfig.Create().OptionConfig.ConnectionString);
            connection.Open();
            return connection;
        }

        /// <summary>
        /// BindByName matches parameters by name, so one Values list serves both INSERT and UPDATE,
        /// whose placeholders come in different orders.
        /// </summary>
        protected static int NonQuery(OracleConnection connection, string sql, IEnumerable<OracleParameter> parameters)
        {
            using (var cmd = new OracleCommand(sql, connection) { BindByName = true })
            {
                cmd.Parameters.AddRange(parameters.ToArray());
                return cmd.ExecuteNonQuery();
            }
        }

        protected static object Scalar(OracleConnection connection, string sql, IEnumerable<OracleParameter> parameters)
        {
            using (var cmd = new OracleCommand(sql, connection) { BindByName = true })
            {
                cmd.Parameters.AddRange(parameters.ToArray());
                var value = cmd.ExecuteScalar();
                // DBNull becomes null, so callers test one value for both no row and a NULL
                // column.
                return value == DBNull.Value ? null : value;
            }
        }

        /// <summary>
        /// Oracle 没有无符号类型,布尔存 1/0
        /// </summary>
        protected static object DbValue(object value)
        {
            // Null becomes DBNull; uint 4000000000 becomes 4000000000m; true and false become 1
            // and 0.
            if (value == null)
                return DBNull.Value;
            if (value is uint || value is ushort || value is ulong)
                return Convert.ToDecimal(value);
            if (value is bool)
                return (bool)value ? 1 : 0;
            return value;
        }

        private static bool IsDefault(object value)
        {
            return value == null || value.Equals(Activator.CreateInstance(value.GetType()));
        }

        private string InsertSql()
        {
            var names = Columns.Select(c => c.Key).ToList();
            // Column names double as parameter names: columns TERMINALCODE and STATUS give INSERT
            // INTO T (TERMINALCODE, STATUS) VALUES (:TERMINALCODE, :STATUS).
            return string.Format("INSERT INTO {0} ({1}) VALUES (:{2})", Table, string.Join(", ", names), string.Join(", :", names));
        }

        private string UpdateSql()
        {
            // Keys are compared case-sensitively with upper-cased column names, so must be upper
            // case; TERMINALALARM yields SET ENDTIME = :ENDTIME WHERE TERMINALCODE = :TERMINALCODE
            // AND ALARMTYPE = :ALARMTYPE AND BEGINTIME = :BEGINTIME.
            var sets = (UpdateColumns ?? Columns.Select(c => c.Key).Where(c => !Keys.Contains(c)).ToArray())
                .Select(c => c + " = :" + c);
            var where = Keys.Select(k => k + " = :" + k);
            return string.Format("UPDATE {0} SET {1} WHERE {2}", Table, string.Join(", ", sets), string.Join(" AND ", where));
        }

        private List<OracleParameter> Values(T entity)
        {
            return Columns.Select(c => new OracleParameter(c.Key, DbValue(c.Value(entity)))).ToList();
        }

        /// <summary>
        /// 表中有、实体也有的列(首次用到时读表结构)
        /// </summary>
        private List<KeyValuePair<string, Func<T, object>>> Columns
        {
            get
            {
                // Read once per module, on first use; WHERE 1 = 0 returns only the column list,
                // and columns without a matching property are left out.
                if (_columns == null)
                {
                    var columns = new List<KeyValuePair<string, Func<T, object>>>();
                    using (var connection = Open())
                    using (var cmd = new OracleCommand("SELECT * FROM " + Table + " WHERE 1 = 0", connection))
                    using (var reader = cmd.ExecuteReader(CommandBehavior.Default))
                    {
                        for (var i = 0; i < reader.FieldCount; i++)
                        {
                            // Upper-cased so parameter names, Keys and UpdateColumns all compare
                            // in one casing.
                            var name = reader.GetName(i).ToUpperInvariant();
                            var getter = GetColumn(name);
                            if (getter != null)
                                columns.Add(new KeyValuePair<string, Func<T, object>>(name, getter));
                        }
                    }
                    _columns = columns;
                }
                return _columns;
            }
        }

        /// <summary>
        /// 列的取值:同名属性,或 DATAn 取 Data[n-1]
        /// </summary>
        private static Func<T, object> GetColumn(string name)
        {
            // IgnoreCase lets TERMINALCODE find TerminalCode; InterfaceId is skipped so it is
            // never written as a column, and a decimal[] property is never bound whole.
            var property = typeof(T).GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            if (property != null && property.Name != "InterfaceId" && property.PropertyType != typeof(decimal[]))
                return e => property.GetValue(e, null);

            var data = typeof(T).GetProperty("Data", typeof(decimal[]));
            int n;
            // DATA3 reads Data[2]; DATA0 and a bare DATA get no getter, and a property such as
            // DataType has already matched above.
            if (data != null && name.StartsWith("DATA") && int.TryParse(name.Substring(4), out n) && n > 0)
            {
                return e =>
                {
                    var values = (decimal[])data.GetValue(e, null);
                    // A null Data or an index past its end gives null, which DbValue turns into
                    // DBNull; e.g. DATA5 of a 4-value array.
                    return values != null && n <= values.Length ? (object)values[n - 1] : null;
                };
            }
            return null;
        }
    }
}
