/*
 * 替身（stand-in）：ODP.NET 的 OracleCommand，在 OracleConnection 的 SQLite 连接上执行 SQL 文本。
 * 参数按名字绑定（:名字，名字前的冒号可有可无）；SQLite 没有存储过程，CommandType.StoredProcedure
 * 抛 OracleException。SQLite 的错误以 OracleException 抛出。只有 TorsaLin.Forward.DAL 调用的成员。
 */
using System;
using System.Collections.Generic;
using System.Data;
using Mono.Data.Sqlite;

namespace Oracle.DataAccess.Client
{
    public sealed class OracleCommand : IDisposable
    {
        public OracleCommand(string cmdText, OracleConnection conn)
        {
            CommandText = cmdText;
            Connection = conn;
        }

        public string CommandText { get; set; }

        public CommandType CommandType { get; set; } = CommandType.Text;

        public OracleConnection Connection { get; set; }

        /// <summary>
        /// ODP.NET 默认按位置绑定；这里的参数总按名字绑定
        /// </summary>
        public bool BindByName { get; set; }

        /// <summary>
        /// A plain List here, where ODP.NET exposes an OracleParameterCollection.
        /// </summary>
        public List<OracleParameter> Parameters { get; } = new List<OracleParameter>();

        public OracleDataReader ExecuteReader(CommandBehavior behavior)
        {
            return Run(cmd => new OracleDataReader(cmd.ExecuteReader(behavior)));
        }

        public int ExecuteNonQuery()
        {
            return Run(cmd => { using (cmd) return cmd.ExecuteNonQuery(); });
        }

        public object ExecuteScalar()
        {
            return Run(cmd => { using (cmd) return cmd.ExecuteScalar(); });
        }

        internal SqliteCommand ToSqlite()
        {
            if (CommandType != CommandType.Text)
            {
                throw new OracleException("SQLite has no stored procedures: " + CommandText);
            }
            var cmd = new SqliteCommand(CommandText, Connection.Inner);
            foreach (var p in Parameters)
            {
                cmd.Parameters.Add(new SqliteParameter(p.ParameterName, p.Value));
            }
            return cmd;
        }

        private T Run<T>(Func<SqliteCommand, T> execute)
        {
            try
            {
                return execute(ToSqlite());
            }
            catch (SqliteException e)
            {
                throw new OracleException(e);
            }
        }

        /// <summary>
        /// Does nothing in this stub, whereas ODP.NET releases the command's resources.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
