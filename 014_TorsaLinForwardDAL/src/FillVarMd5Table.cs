/*
 * Turns rows of a mapping table with a variable set of columns into VarMd5TableItemEntity objects.
 * It reads the reader's schema to find column ordinals and requires columns named MAPPING and
 * MD5CODE in any letter case. Those two go into fixed properties, and every other column is copied
 * into DynamicColunms as a string keyed by the column's name.
 */
using TorsaLin.Forward.DBEntity;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace TorsaLin.Forward.DAL
{
    public class FillVarMd5Table
    {
        /// <summary>
        /// Consumes the reader to its end but leaves closing it to the caller.
        /// </summary>
        public List<VarMd5TableItemEntity> FillFromReader(IDataReader reader)
        {
            List<VarMd5TableItemEntity> dynamicList = new List<VarMd5TableItemEntity>();
            DataTable schema = reader.GetSchemaTable();
            // Every listed metadata column must exist in the schema table, since DataRow's string
            // indexer throws ArgumentException for an unknown name; null metadata becomes an empty
            // string, or false for AllowDBNull.
            var DynamicColums = from dataRow in schema.Rows.Cast<DataRow>()
                                select new
                                {
                                    ColumnName = dataRow["ColumnName"] == System.DBNull.Value ? string.Empty : dataRow["ColumnName"].ToString(),
                                    ColumnOrdinal = dataRow["ColumnOrdinal"] == System.DBNull.Value ? string.Empty : dataRow["ColumnOrdinal"].ToString(),
                                    ColumnSize = dataRow["ColumnSize"] == System.DBNull.Value ? string.Empty : dataRow["ColumnSize"].ToString(),
                                    NumericPrecision = dataRow["NumericPrecision"] == System.DBNull.Value ? string.Empty : dataRow["NumericPrecision"].ToString(),
                                    NumericScale = dataRow["NumericScale"] == System.DBNull.Value ? string.Empty : dataRow["NumericScale"].ToString(),
                                    IsUnique = dataRow["IsUnique"] == System.DBNull.Value ? string.Empty : dataRow["IsUnique"].ToString(),
                                    IsKey = dataRow["IsKey"] == System.DBNull.Value ? string.Empty : dataRow["IsKey"].ToString(),
                                    IsRowID = dataRow["IsRowID"] == System.DBNull.Value ? string.Empty : dataRow["IsRowID"].ToString(),
                                    BaseColumnName = dataRow["BaseColumnName"] == System.DBNull.Value ? string.Empty : dataRow["BaseColumnName"].ToString(),
                                    BaseSchemaName = dataRow["BaseSchemaName"] == System.DBNull.Value ? string.Empty : dataRow["BaseSchemaName"].ToString(),
                                    BaseTableName = dataRow["BaseTableName"] == System.DBNull.Value ? string.Empty : dataRow["BaseTableName"].ToString(),
                                    DataType = dataRow["DataType"] == System.DBNull.Value ? string.Empty : dataRow["DataType"].ToString(),
                                    ProviderType = dataRow["ProviderType"] == System.DBNull.Value ? string.Empty : dataRow["ProviderType"].ToString(),
                                    AllowDBNull = dataRow["AllowDBNull"] == System.DBNull.Value ? false : bool.Parse(dataRow["AllowDBNull"].ToString()),
                                    IsAliased = dataRow["IsAliased"] == System.DBNull.Value ? string.Empty : dataRow["IsAliased"].ToString(),
                                    IsByteSemantic = dataRow["IsByteSemantic"] == System.DBNull.Value ? string.Empty : dataRow["IsByteSemantic"].ToString(),
                                    IsExpression = dataRow["IsExpression"] == System.DBNull.Value ? string.Empty : dataRow["IsExpression"].ToString(),
                                    IsHidden = dataRow["IsHidden"] == System.DBNull.Value ? string.Empty : dataRow["IsHidden"].ToString(),
                                    IsReadOnly = dataRow["IsReadOnly"] == System.DBNull.Value ? string.Empty : dataRow["IsReadOnly"].ToString(),
                                    IsLong = dataRow["IsLong"] == System.DBNull.Value ? string.Empty : dataRow["IsLong"].ToString(),
                                    UdtTypeName = dataRow["UdtTypeName"] == System.DBNull.Value ? string.Empty : dataRow["UdtTypeName"].ToString()
                                };

            // The query is deferred, so this line and the dictionary below each rebuild the
            // projection from the schema rows; ToLower makes the exclusion case-insensitive, so
            // "Mapping" and "MAPPING" are both left out.
            var vv = DynamicColums.Where(p => p.ColumnName.ToLower() != "mapping" && p.ColumnName.ToLower() != "md5code").ToList();

            // Keys are lowercased names, so ToDictionary throws if two columns differ only in
            // case, and the lookups below throw KeyNotFoundException when the table lacks a
            // mapping or md5code column.
            var dic = DynamicColums.ToDictionary(p => p.ColumnName.ToLower());
            // Ordinals are kept as strings in the projection and parsed back here so each row can
            // be read by position.
            int mappingbeginindex = int.Parse(dic["mapping"].ColumnOrdinal);
            int md5index = int.Parse(dic["md5code"].ColumnOrdinal);
            while (reader.Read())
            {
                VarMd5TableItemEntity entity = new VarMd5TableItemEntity();
                // GetString expects a non-null string value in these two columns.
                entity.MAPPING = reader.GetString(mappingbeginindex);
                entity.MD5CODE = reader.GetString(md5index);
                foreach (var item in vv)
                {
                    int index = int.Parse(item.ColumnOrdinal);
                    
                    // A NULL value yields DBNull, whose ToString is empty, so a row with MAPPING
                    // "a", MD5CODE "x" and NULL in COL1 gets DynamicColunms["COL1"] equal to "";
                    // keys keep the column's original case.
                    entity.DynamicColunms.TryAdd(item.ColumnName,reader.GetValue(index).ToString());
                }
                dynamicList.Add(entity);
            }
            return dynamicList;
        }
    }
}
