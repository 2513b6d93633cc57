/*
 * Defines the battery registration message: message type 0x01 with a fixed sub-command 0x02, then
 * a pack count and the list of pack code entries. It implements IChildForward alongside the shared
 * protocol base.
 */
namespace TorsaLin.Forward.Protocols.SH.Entities
{
    using System.Collections.Generic;
    using CarRegister;
    using DBEntity;

    /// <summary>
    /// 动力蓄电池注册信息
    /// </summary>
    public class DongLiXuDianChiZhuCeInfo : SHBaseForwardProtocol, IChildForward
    {
        /// <summary>
        /// 动力蓄电池包总数
        /// </summary>
        private byte dongLiXuDianChiBaoTotal;

        /// <summary>
        /// 动力蓄电池编码链表
        /// </summary>
        private List<DongLiXuDianChiCodeData> list;

        /// <summary>
        /// 构造函数
        /// </summary>
        public DongLiXuDianChiZhuCeInfo()
        {
            byte msgType = 0x01;

            this.MessageType = msgType;

            this.CmdUnit = new ForwardCmdUnit { CmdTag = msgType };

            this.Ver = 0.4;
            this.Summary = "动力蓄电池注册信息";
        }

        /// <summary>
        /// 子命令
        /// </summary>
        [TargetProperty(Order = 1, Size = 1)]
        public byte ChildCmd
        {
            get
            {
                // ChildCmd has only a getter and always returns 0x02, so it fills Order 1 of the
                // layout and cannot be changed per instance.
                return 0x02;
            }
        }

        /// <summary>
        /// 动力蓄电池包总数
        /// </summary>
        [TargetProperty(Order = 2, Size = 1)]
        public byte DongLiXuDianChiBaoTotal
        {
            get
            {
                return this.dongLiXuDianChiBaoTotal;
            }

            // The pack count is stored apart from List; nothing here keeps it equal to List.Count,
            // so set both, for example 2 with two entries of 20 declared bytes each.
            set
            {
                this.dongLiXuDianChiBaoTotal = value;
            }
        }

        /// <summary>
        /// 动力蓄电池编码链表
        /// </summary>
        [TargetProperty(Order = 3)]
        public List<DongLiXuDianChiCodeData> List
        {
            get
            {
                return this.list;
            }

            set
            {
                this.list = value;
            }
        }
    }
}
