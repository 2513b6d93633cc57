/*
 * Query unit F21: a page of DBC custom variable names with the MD5 and name of the DBC file.
 * AFN 0x0A and FN 0x0210 are set by default; callers may overwrite both.
 */
using System.Collections.Generic;

namespace TorsaLin.Entities.UnitEntities
{
    /// <summary>
    /// 参数查询F21:DBC自定义变量
    /// </summary>
    public class ParameterEntityF21 : BaseFNEntity
    {
        public ParameterEntityF21()
        {
            AFN = 0x0A;
            FN = 0x0210;
        }
        /// <summary>
        /// DBC文件MD5
        /// </summary>
        public string Md5 { get; set; }
        /// <summary>
        /// DBC自定义变量起始下标
        /// </summary>
        public ushort DBCParameterNameStartIndex { get; set; }
        /// <summary>
        /// DBC自定义变量终止下标
        /// </summary>
        public ushort DBCParameterNameEndIndex { get; set; }
        /// <summary>
        /// DBC文件名
        /// </summary>
        public string DBCFileName { get; set; }
        /// <summary>
        /// 自定义变量集合
        /// </summary>
        public List<CustomerVariableName> VariableNames { get; set; }
    }
}
