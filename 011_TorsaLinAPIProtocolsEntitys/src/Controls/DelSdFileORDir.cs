/*
 * Message entity for the SD card delete command; its constructor sets the inherited data item
 * code, and its properties wrap two private fields under data contract labels.
 */
using System;
using TorsaLin.Utilities.Protocol;
using System.Runtime.Serialization;

namespace TorsaLin.API.Protocols.Entitys.Controls
{
    [Serializable]
    [DataContract(Name = "删除SD卡文件或目录")]
    public class DelSdFileORDir : ProtocolUnitEntity
    {
        /// <summary>
        /// Has no initializer, so FileName stays null until it is assigned, unlike Remark.
        /// </summary>
        private string cl ;
        private string remark = string.Empty;

        public DelSdFileORDir()
        {
            DATA_ITEM = 0x0B;//数据单元:文件或目录名
        }

        [DataMember(Name = "文件或目录名")]
        public string FileName
        {
            get { return cl; }
            set { cl = value; }
        }

        [DataMember(Name = "删除SD卡文件或目录")]
        public string Remark
        {
            get { return remark; }
            set { remark = value; }
        }
    }
}
