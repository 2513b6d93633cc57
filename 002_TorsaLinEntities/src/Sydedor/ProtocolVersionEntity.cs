/*
 * Models the protocol version message a terminal sends after coming online.
 */
using TorsaLin.Utilities.Forwarding.SydeDor;

namespace TorsaLin.Entities.Sydedor
{
   /// <summary>
   ///  终端在线后或每一主动上传协议版本号
   /// </summary>
   public class ProtocolVersionEntity: PT_BaseProtocolEntity
   {
       public ProtocolVersionEntity()
       {
           // The command type is fixed at construction; the identifying fields below are named
           // UserID and CommandSeq.
           CommanType = PT_CommandType.ProtocolVersion;
       }
       /// <summary>
       /// 本次序列的用户id
       /// </summary>
       public ushort UserID { get; set; }

       /// <summary>
       /// 命令序列号
       /// </summary>

       public ushort CommandSeq { get; set; }




   }
}
