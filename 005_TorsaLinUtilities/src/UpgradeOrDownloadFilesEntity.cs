using System;
using System.Collections.Generic;

namespace TorsaLin.Utilities
{
    /// <summary>
    /// 升级的文件
    /// </summary>
    public class UpgradeOrDownloadFilesEntity
    {
        #region Field

        /// <summary>
        /// 升控制器文件2进制流
        /// </summary>
        public List<Byte> UpgradeFilesBytes = new List<byte>();

        /// <summary>
        /// 升级文件是否传输完成
        /// </summary>
        public bool UpgradeFilesIsCompleted = true;

        /// <summary>
        /// 目前文件内容已传递的长度
        /// </summary>
        public int CurrentActionIndex = 0;

        /// <summary>
        /// 文件大小
        /// </summary>
        public int TotalActionIndex = 0;

        #endregion
    }
}
