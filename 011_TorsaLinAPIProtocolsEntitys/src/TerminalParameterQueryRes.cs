/*
 * Reply to a settings query: it keeps every member of TerminalParameterQuery, adds a success flag
 * and sets its own message sequence in the constructor.
 */
using System;
using TorsaLin.Utilities;
using TorsaLin.API.Protocols;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using System.Runtime.Serialization.Json;

namespace TorsaLin.API.Protocols.Entitys
{
    [DataContract(Name = "终端参数查询回应")]//当实体类型 需要JSON序列化时 解决DataConvert.SerializeObject(Object obj)方法使用反射进行序列化
    [Serializable]
    public class TerminalParameterQueryRes : TerminalParameterQuery
    {
        public TerminalParameterQueryRes()
        {
            // The base constructor runs first, so this value replaces any sequence it set.
            this.MSGSEQ = 0x702;
        }

        /// <summary>
        /// Defaults to true, so a reply reports success unless a caller clears it.
        /// </summary>
        private bool isSuccess = true;

        public bool IsSuccess
        {
            get { return isSuccess; }
            set { isSuccess = value; }
        }
    }
}
