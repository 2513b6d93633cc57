/*
 * Control unit F6: a diagnosis command and whether the terminal executed it.
 * AFN 0x05 and FN 0x0020 are set by default; callers may overwrite both.
 */
namespace TorsaLin.Entities.UnitEntities
{
    /// <summary>
    /// 控制F6:诊断命令
    /// </summary>
    public class ControlEntityF6 : BaseFNEntity
    {
        public ControlEntityF6()
        {
            AFN = 0x05;
            FN = 0x0020;
        }
        /// <summary>
        /// 诊断命令
        /// </summary>
        public string DiagnosisCommand { get; set; }
        /// <summary>
        /// 诊断命令执行状态
        /// </summary>
        public bool DiagnosisCommandExecuteState { get; set; }
    }
}
