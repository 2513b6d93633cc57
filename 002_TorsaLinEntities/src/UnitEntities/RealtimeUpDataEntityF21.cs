/*
 * Real-time data unit F21: DBC variable values with the MD5 of the DBC file the terminal uses, and
 * the dynamic (battery) bytes when present.
 * AFN 0x0C and FN 0x0210 are set by default; callers may overwrite both.
 */
namespace TorsaLin.Entities.UnitEntities
{
    /// <summary>
    /// 实时数据F21:自定义变量数据
    /// </summary>
    public class RealtimeUpDataEntityF21 : BaseFNEntity
    {
        public RealtimeUpDataEntityF21()
        {
            AFN = 0x0C;
            FN = 0x0210;
        }
        /// <summary>
        /// 终端DBC文件MD5
        /// </summary>
        public string ClientDbcmd5Value { get; set; }
        /// <summary>
        /// DBC自定义变量个数
        /// </summary>
        public int DBCVariableNameCount { get; set; }
        /// <summary>
        /// 变量值
        /// </summary>
        public decimal[] Data { get; set; }
        /// <summary>
        /// 动力电池数据是否存在
        /// </summary>
        public bool IsHasDynamic { get; set; }
        /// <summary>
        /// 动力电池数据
        /// </summary>
        public byte[] DynamicData { get; set; }
    }
}
