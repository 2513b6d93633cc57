/*
 * 替身（stand-in）：ODP.NET 的 OracleDataAdapter，用 SQLite 的 SqliteDataAdapter 填 DataSet。
 */
using System;
using System.Data;
using Mono.Data.Sqlite;

namespace Oracle.DataAccess.Client
{
    public sealed class OracleDataAdapter : IDisposable
    {
        private readonly OracleCommand selectCommand;

        public OracleDataAdapter(OracleCommand selectCommand)
        {
            this.selectCommand = selectCommand;
        }

        public OracleDataAdapter(string selectCommandText, OracleConnection selectConnection)
            : this(new OracleCommand(selectCommandText, selectConnection))
        {
        }

        public int Fill(DataSet dataSet, string srcTable)
        {
            try
            {
                using (var adapter = new SqliteDataAdapter(selectCommand.ToSqlite()))
                {
                    return adapter.Fill(dataSet, srcTable);
                }
            }
            catch (SqliteException e)
            {
                throw new OracleException(e);
            }
        }

        /// <summary>
        /// Does nothing in this stub, whereas the ODP.NET adapter releases its resources.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
