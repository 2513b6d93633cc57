/*
 * 替身（stand-in）：ODP.NET 的 OracleException，包着 SQLite（或读脚本文件）的原错误。
 */
using System;
using System.Data.Common;

namespace Oracle.DataAccess.Client
{
    /// <summary>
    /// Unlike ODP.NET's OracleException, this one has no Number or Errors.
    /// </summary>
    public sealed class OracleException : DbException
    {
        internal OracleException(string message)
            : base(message)
        {
        }

        internal OracleException(Exception inner)
            : base(inner.Message, inner)
        {
        }
    }
}
