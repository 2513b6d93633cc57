/*
 * Static helpers that run SQL text or stored procedures against Oracle, using a connection string
 * passed on each call; the platform connection string is read once from configuration.
 * ExecuteScalar, ExecuteSql, ExecuteProc and both Query overloads open, use and close a connection
 * within the call and return a plain value or a filled DataSet. Both ExecuteReader overloads
 * instead return a live reader and hand its connection out to the caller, who must close them.
 * Oracle errors are rethrown unchanged after the connection is closed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Configuration;

using Oracle.DataAccess.Client;

namespace TorsaLin.Forward.DAL
{
    public abstract class DBHelperOracle
    {
        /// <summary>
        /// Read when the class is first used; if the configuration has no entry with this name, the
        /// indexer yields null and that first use fails during type initialization.
        /// </summary>
        public static string OracleconnectionstringPlatform = ConfigurationManager.ConnectionStrings["oracleconnectionstring_platform"].ConnectionString;
        
        public static object ExecuteScalar(string sqlString,string connstr)
        {

            using (OracleConnection connection = new OracleConnection(connstr))
            {
                using (OracleCommand cmd = new OracleCommand(sqlString, connection))
                {
                    try
                    {
                        connection.Open();
                        object obj = cmd.ExecuteScalar();
                        // Both an empty result set and a SQL NULL in the first column come back as
                        // null, so callers cannot tell them apart.
                        if ((object.Equals(obj, null)) || (object.Equals(obj, DBNull.Value)))
                        {
                            return null;
                        }
                        else
                        {
                            return obj;
                        }
                    }
                    catch (Oracle.DataAccess.Client.OracleException e)
                    {
                        connection.Close();
                        // throw; rethrows the original exception with its stack trace, and the
                        // finally block still runs, closing the connection only if it is still
                        // open.
                        throw;
                    }
                    finally
                    {
                        if (connection.State == ConnectionState.Open)
                        {
                            connection.Close();
                        }

                    }
                }
            }
        }

      
        public static int ExecuteSql(string sqlString, string connstr)
        {
            using (OracleConnection connection = new OracleConnection(connstr))
            {
                using (OracleCommand cmd = new OracleCommand(sqlString, connection))
                {
                    try
                    {
                        connection.Open();

                        int rows = cmd.ExecuteNonQuery();
                        return rows;
                    }
                    catch (Oracle.DataAccess.Client.OracleException e)
                    {
                        connection.Close();
                        throw;
                    }
                    finally
                    {
                        if (connection.State == ConnectionState.Open)
                        {
                            connection.Close();
                        }
                    }
                }
            }
        }

        public static int ExecuteProc(string procName,string connstr, params OracleParameter[] cmdParms)
        {

            using (OracleConnection connection = new OracleConnection(connstr))
            {
                // The connection opens before the try block, so a failure to open propagates
                // straight out, disposed only by the using statement.
                connection.Open();
                using (OracleCommand cmd = connection.CreateCommand())
                {
                    try
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.CommandText = procName;
                        foreach (OracleParameter parameter in cmdParms)
                        {
                            cmd.Parameters.Add(parameter);
                        }
                        int reultRow = cmd.ExecuteNonQuery();
                        // Detaches the caller's parameter objects from this command after the
                        // call; any output and return values stay readable on those same objects.
                        cmd.Parameters.Clear();
                        return reultRow;
                    }
                    catch (OracleException e)
                    {
                        throw;
                    }
                    finally
                    {
                        if (connection.State == ConnectionState.Open)
                        {
                            connection.Close();
                        }
                    }
                }
            }

        }


        /// <summary>
        /// 查询
        /// </summary>
        public static DataSet Query(string sqlString,string connstr)
        {
            // Fills a single table named "ds" inside the returned DataSet, so callers read results
            // as ds.Tables["ds"] or ds.Tables[0].
            using (OracleConnection connection = new OracleConnection(connstr))
            {

                DataSet ds = new DataSet();
                try
                {
                    connection.Open();
                    using (OracleDataAdapter command = new OracleDataAdapter(sqlString, connection))
                    {
                        command.Fill(ds, "ds");
                    }
                }
                catch (OracleException ex)
                {
                    throw;
                }
                finally
                {
                    connection.Close();
                }
                return ds;
            }
        }

        public static DataSet Query(string sqlString, OracleParameter[] paras, string connstr)
        {
            using (OracleConnection connection = new OracleConnection(connstr))
            {
                DataSet ds = new DataSet();
                try
                {
                    connection.Open();
                    using (OracleCommand cmd = new OracleCommand(sqlString, connection))
                    {
                        cmd.CommandType = CommandType.Text;
                        // BindByName makes ODP.NET match parameters to placeholders such as :id by
                        // name; without it they bind by position in the order added.
                        cmd.BindByName = true;
                        cmd.Parameters.AddRange(paras);
                        using (OracleDataAdapter command = new OracleDataAdapter(cmd))
                        {
                            command.Fill(ds, "ds");
                        }
                    }
                }
                catch (OracleException ex)
                {
                    throw;
                }
                finally
                {
                    connection.Close();
                }
                return ds;
            }
        }

        /// <summary>
        /// Returns an open reader and passes its connection out as well; the caller then owns both
        /// and must close the reader, as AccessvechileService does in its finally blocks.
        /// </summary>
        public static OracleDataReader ExecuteReader(string sqlString,string connstr, out OracleConnection connection)
        {
            connection = new OracleConnection(connstr);
            OracleDataReader reader = null;
            OracleCommand cmd = new OracleCommand(sqlString, connection);
            try
            {
                connection.Open();
                // CloseConnection ties the connection's lifetime to the reader, so closing the
                // reader is enough to close the connection.
                reader = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                return reader;
            }
            catch (OracleException e)
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }
                // On an OracleException the connection opened here is closed before rethrowing, so
                // the caller gets the exception without a connection left open.
                connection.Close();
                throw;
            }
        }


        /// <summary>
        /// Same contract as the other overload, with the parameters attached and bound by name
        /// before the connection opens.
        /// </summary>
        public static OracleDataReader ExecuteReader(string sqlString, OracleParameter[] param, string connstr, out OracleConnection connection)
        {
            connection = new OracleConnection(connstr);
            OracleDataReader reader = null;
            OracleCommand cmd = new OracleCommand(sqlString, connection);
            try
            {
                cmd.Parameters.AddRange(param);
                cmd.BindByName = true;
                connection.Open();
                reader = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                return reader;
            }
            catch (OracleException e)
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }
                connection.Close();
                throw;
            }
        }
    }
}
