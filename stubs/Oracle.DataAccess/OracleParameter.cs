/*
 * 替身（stand-in）：ODP.NET 的 OracleParameter，OracleCommand 把它按名字交给 SQLite。
 */
namespace Oracle.DataAccess.Client
{
    /// <summary>
    /// Unlike ODP.NET's OracleParameter, this is not a DbParameter and holds only a name and a
    /// value.
    /// </summary>
    public sealed class OracleParameter
    {
        public OracleParameter(string parameterName, object obj)
        {
            ParameterName = parameterName;
            Value = obj;
        }

        public string ParameterName { get; set; }

        public object Value { get; set; }
    }
}
