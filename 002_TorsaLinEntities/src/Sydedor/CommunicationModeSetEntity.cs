using TorsaLin.Utilities.Forwarding.SydeDor;

namespace TorsaLin.Entities.Sydedor
{
    //通讯方式设置指令
    public class CommunicationModeSetEntity: PT_BaseProtocolEntity
    {
        public CommunicationModeSetEntity()
        {
            CommanType = PT_CommandType.CommunicationModeSet;

            //设置上传频率初始值为15秒
            UpTimeSpan = 15;
        }

        /// <summary>
        /// 本次序列的用户id
        /// </summary>
        public ushort UserId { get; set; }

        /// <summary>
        /// 命令序列号
        /// </summary>
        public ushort OrderNumber { get; set; }

        /// <summary>
        /// 通讯模式:0x00 主动通讯，0x01 被动通讯
        /// </summary>
        public byte CommunicationMode { get; set; }

        /// <summary>
        /// 上传频率:10/15/20/30/45/60
        /// </summary>
        public byte UpTimeSpan { get; set; }


    }
}
