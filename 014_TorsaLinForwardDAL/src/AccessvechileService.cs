/*
 * Loads protocol configurations and vehicle access records from an Oracle platform database and
 * links them into in-memory object graphs. Each protocol row names two more tables: a mapping
 * table read through FillVarMd5Table and a variable table read generically. Both tables are loaded
 * per protocol and attached to it, and the mapping items are also indexed by MD5 code. Access
 * information rows are then matched to protocols by PROTOCOLID. Every query opens its own
 * connection through DBHelperOracle.ExecuteReader and releases the reader and connection in a
 * finally block.
 */
using TorsaLin.Forward.DBEntity;
using System.Data;
using Oracle.DataAccess.Client;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace TorsaLin.Forward.DAL
{
    public class AccessvechileService
    {
        /// <summary>
        /// Shared by every call to GetVarMd5TableItemByTableName; FillVarMd5Table keeps no fields,
        /// so one instance serves all reads.
        /// </summary>
        FillVarMd5Table md5FIll = new FillVarMd5Table();
        /// <summary>
        /// Issues one query for the protocol table plus two per protocol row, so three protocols
        /// cost seven queries, each on its own connection, while this method's reader stays open
        /// until it returns.
        /// </summary>
        public List<ProtocolConfigureEntity> GetProtocolConfigureList()
        {
            string sql = "select * from PROTOCOLCONFIGURE";
            OracleConnection tempConnection;
            var list = new List<ProtocolConfigureEntity>();
            OracleDataReader readers = DBHelperOracle.ExecuteReader(sql, DBHelperOracle.OracleconnectionstringPlatform, out tempConnection);
            try
            {
                list = readers.ReaderToList<ProtocolConfigureEntity>(true);

                list.ForEach(p =>
                {
                    // Both table names come from the protocol row itself; a null or malformed name
                    // makes CheckTableName throw ArgumentException, which aborts the whole load
                    // rather than skipping that protocol.
                    p.VarMd5List = GetVarMd5TableItemByTableName(p.VARMAPPINGTABLENAME);
                    p.VarTableList = GetVarTableItemEntityByTableName(p.PROTOCOLVARTABLENAME);

                    // TryAdd keeps the first item for a repeated MD5CODE and drops later ones
                    // without error, so lookups by code see the earliest row read.
                    p.VarMd5List.ForEach(entity => { p.VarMd5TableItemEntityDic.TryAdd(entity.MD5CODE, entity); });
                });
                return list;
            }
            finally
            {
                // The reader was opened with CommandBehavior.CloseConnection, so closing it
                // already closes the connection; the later calls release the connection object as
                // well.
                if (readers != null)
                {
                    readers.Close();
                    readers.Dispose();
                }
                tempConnection.Close();
                tempConnection.Dispose();
            }
        }

        /// <summary>
        /// Builds protocols exactly as GetProtocolConfigureList does, then keys them by SERIAL for
        /// direct lookup.
        /// </summary>
        public ConcurrentDictionary<long, ProtocolConfigureEntity> GetProtocolConfigureDic()
        {
            string sql = "select * from PROTOCOLCONFIGURE";
            OracleConnection tempConnection;
            var list = new List<ProtocolConfigureEntity>();
            OracleDataReader readers = DBHelperOracle.ExecuteReader(sql, DBHelperOracle.OracleconnectionstringPlatform, out tempConnection);
            try
            {
                list = readers.ReaderToList<ProtocolConfigureEntity>(true);

                list.ForEach(p =>
                {
                    p.VarMd5List = GetVarMd5TableItemByTableName(p.VARMAPPINGTABLENAME);
                    p.VarTableList = GetVarTableItemEntityByTableName(p.PROTOCOLVARTABLENAME);

                    p.VarMd5List.ForEach(entity => { p.VarMd5TableItemEntityDic.TryAdd(entity.MD5CODE, entity); });
                });
                ConcurrentDictionary<long, ProtocolConfigureEntity> pDic = new ConcurrentDictionary<long, ProtocolConfigureEntity>();
                list.ForEach(p =>
                {
                    // Rows with a null SERIAL are left out, and when two rows share a SERIAL the
                    // first in list order is kept because TryAdd refuses the second.
                    if (p.SERIAL!= null)
                           pDic.TryAdd((long)(p.SERIAL), p);               
                });
                return pDic;
            }
            finally
            {
                if (readers != null)
                {
                    readers.Close();
                    readers.Dispose();
                }
                tempConnection.Close();
                tempConnection.Dispose();
            }
        }



        /// <summary>
        /// Joins each access record to its protocol in memory after both sets are read;
        /// GetProtocolConfigureList runs on its own connections while this method's reader is still
        /// open.
        /// </summary>
        public List<Accessinformation> GetAccessinfomationList()
        {
            string sql = "select * from ACCESSINFORMATION";
            var list = new List<Accessinformation>();
            OracleConnection tempConnection;
            var readers = DBHelperOracle.ExecuteReader(sql, DBHelperOracle.OracleconnectionstringPlatform, out tempConnection);
            try
            {
                list = readers.ReaderList<Accessinformation>(true, true);

                List<ProtocolConfigureEntity> entitys;
                

                entitys = GetProtocolConfigureList();
                entitys.ForEach(p =>
                {
                    list.ForEach(p2 =>
            {
                // Compares every protocol with every access record; if several protocols share a
                // PROTOCOLID the last one in list order is assigned, and a record with no match
                // keeps ProtocolConfigEntity at its default.
                if(p.PROTOCOLID == p2.PROTOCOLID)
                    {
                        p2.ProtocolConfigEntity = p;
                    }
            });
                });

                return list;
            }
            finally
            {
                if (readers != null)
                {
                    readers.Close();
                    readers.Dispose();
                }
                tempConnection.Close();
                tempConnection.Dispose();
            }
        }


        public List<VarTableItemEntity> GetVarTableItemEntityByTableName(string tableName)
        {
            CheckTableName(tableName);
            // A table name cannot be bound as a parameter, so the validated identifier is
            // interpolated directly; rows are then mapped through ReaderToList.
            string sql = $"select * from {tableName}";
            OracleConnection tempConnection;
            OracleDataReader readers = DBHelperOracle.ExecuteReader(sql, DBHelperOracle.OracleconnectionstringPlatform, out tempConnection);
            List<VarTableItemEntity> list = new List<VarTableItemEntity>();
            try
            {
                list = readers.ReaderToList<VarTableItemEntity>(true);
            }
            finally
            {
                if (readers != null)
                {
                    readers.Close();
                    readers.Dispose();
                }
                tempConnection.Close();
                tempConnection.Dispose();
            }
            return list;
        }








        public List<Accessvechile> GetAccessvechile()
        {
            string sql = "select * from Accessvechile";
            OracleConnection tempConnection;
            OracleDataReader readers = DBHelperOracle.ExecuteReader(sql, DBHelperOracle.OracleconnectionstringPlatform, out tempConnection);
            List<Accessvechile> list = new List<Accessvechile>();

            try
            {
                list = readers.ReaderList<Accessvechile>(true, true);
            }
            finally
            {
                if (readers != null)
                {
                    readers.Close();
                    readers.Dispose();
                }
                tempConnection.Close();
                tempConnection.Dispose();
            }
            return list;
        }



        /// <summary>
        /// Reads a mapping table whose columns vary per protocol; FillFromReader needs MAPPING and
        /// MD5CODE columns and stores every other column as a string keyed by its name.
        /// </summary>
        public List<VarMd5TableItemEntity> GetVarMd5TableItemByTableName(string tableName)
        {
            CheckTableName(tableName);
            string sql = $"select * from {tableName}";
            OracleConnection tempConnection;
            OracleDataReader readers = DBHelperOracle.ExecuteReader(sql, DBHelperOracle.OracleconnectionstringPlatform, out tempConnection);
            List<VarMd5TableItemEntity> list = new List<VarMd5TableItemEntity>();
            try
            {
                list = md5FIll.FillFromReader(readers);
            }
            finally
            {
                if (readers != null)
                {
                    readers.Close();
                    readers.Dispose();
                }
                tempConnection.Close();
                tempConnection.Dispose();
            }
            return list;
        }

        /// <summary>
        /// Accepts only one or more letters, digits, underscores, dollar signs, hashes or dots, so
        /// "SCHEMA.VAR_T1" passes while null, an empty string or "T1; X" (space and semicolon)
        /// throw ArgumentException before any connection opens.
        /// </summary>
        private static void CheckTableName(string tableName)
        {
            if (tableName == null || !Regex.IsMatch(tableName, @"^[A-Za-z0-9_$#\.]+$"))
            {
                throw new ArgumentException("Invalid table name.", "tableName");
            }
        }
    }
}
