/*
 * 替身（stand-in）：ODP.NET 的 OracleConnection。本机没有 Oracle 服务器和客户端，打开时转交 SQLite
 * （Mono.Data.Sqlite，库 libsqlite3）。连接串的 Data Source 指一个文件，相对路径按程序目录：
 * .sql 脚本（建表和数据）在每次打开时执行到这个连接私有的内存库里；其他文件按 SQLite 数据库文件打开。
 * 只有 TorsaLin.Forward.DAL 调用的成员。
 */
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using Mono.Data.Sqlite;

namespace Oracle.DataAccess.Client
{
    public sealed class OracleConnection : IDisposable
    {
        private readonly string connectionString;

        public OracleConnection(string connectionString)
        {
            this.connectionString = connectionString;
        }

        internal SqliteConnection Inner { get; private set; }

        public ConnectionState State
        {
            get { return Inner == null ? ConnectionState.Closed : Inner.State; }
        }

        public void Open()
        {
            var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, (string)builder["Data Source"]);
            var script = Path.GetExtension(file).Equals(".sql", StringComparison.OrdinalIgnoreCase);
            // Each Open builds a new SQLite connection, and with a .sql source a fresh in-memory
            // database, so anything written before a Close is gone on the next Open, unlike a real
            // Oracle database.
            Inner = new SqliteConnection("Data Source=" + (script ? ":memory:" : file));
            try
            {
                Inner.Open();
                if (script)
                {
                    using (var cmd = new SqliteCommand(File.ReadAllText(file), Inner))
                    {
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e) when (e is SqliteException || e is IOException)
            {
                Inner.Close();
                throw new OracleException(e);
            }
        }

        public void Close()
        {
            if (Inner != null)
            {
                Inner.Close();
            }
        }

        public void Dispose()
        {
            if (Inner != null)
            {
                Inner.Dispose();
            }
        }

        public OracleCommand CreateCommand()
        {
            return new OracleCommand(null, this);
        }
    }
}
