/*
 * Control unit F31: the file or directory on the card to delete.
 * AFN 0x05 and FN 0x0340 are set by default; callers may overwrite both.
 */
namespace TorsaLin.Entities.UnitEntities
{
    /// <summary>
    /// 控制F31:删除卡上文件或目录
    /// </summary>
    public class ControlEntityF31 : BaseFNEntity
    {
        public ControlEntityF31()
        {
            AFN = 0x05;
            FN = 0x0340;
        }
        /// <summary>
        /// 文件或目录
        /// </summary>
        public string FileOrDirectory { get; set; }
    }
}
