/*
 * Builds and parses the enterprise platform authentication message, type 0x07, whose body is a
 * 40-byte user ID, a 20-byte password and a one-byte enterprise type, 61 bytes in all. The fields
 * are fixed-width, so Decompose reads them by position right after the header.
 */
using TorsaLin.Forward.Protocols.SH.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
 using System.Threading.Tasks;  using TorsaLin.Utilities.Extension;

namespace TorsaLin.Forward.Protocols.SH.ProtocolParses
{
    public class EnterprisePlatformAuthenticationParse : SHBaseForwardDBConvert, IForwardDBConvert, IForwardTarget
    {
        public EnterprisePlatformAuthenticationParse()
        {
            var  messageType = 0x07;
            MessageType = messageType;
            TargetDBType = 2;
            Ver = 0.4;
            summary = "企业认证平台";
        }

        public int TargetDBType { get; set; }


        public byte[] ConvertForward(BaseForwardProtocol sourceData)
        {
            var entity = (EnterprisePlatformAuthentication)sourceData;
            var buffer = new List<byte>(200);
            CreateHeader(buffer, entity);
            var bodyBeginIndex = buffer.Count;
            // User ID and password are copied into zero-filled fixed buffers, which keeps the body
            // length fixed: shorter values are padded with zeros, longer ones are cut to the field
            // width, and null gives all zeros.
            var userId= new byte[40];
            if(entity.UserID!=null)
            {
                var temp= entity.UserID;
                Buffer.BlockCopy(temp,0,userId,0,Math.Min(userId.Length, temp.Length));
            }

            buffer.AddRange(userId);
            var pwd= new byte[20];
            if(entity.Pwd!=null)
            {
                var temp= entity.Pwd;
                Buffer.BlockCopy(temp,0,pwd,0,Math.Min(pwd.Length,temp.Length));
            }
            buffer.AddRange(pwd);
            buffer.Add(entity.EnterpriseType);


            CreateMessageEndless(buffer, bodyBeginIndex);
            return buffer.Escape();
        }

        public BaseForwardProtocol Decompose(byte[] message, ref int offset)
        {
            var entity = new EnterprisePlatformAuthentication();

            ParsingMessageHeader(entity, message, ref offset);
            var bodyItemIndex = offset;
            // The fixed-width bytes are kept as read, padding included.
            entity.UserID = message.ReadBytes(ref offset, 40);
            entity.Pwd = message.ReadBytes(ref offset, 20);
            entity.EnterpriseType = message.ReadByte(ref offset);
            return entity;
        }

        public double Ver { get; set; }

        private string summary = "企业认证平台";
        public string Summary { get { return summary; } set { summary = value; } }
    }
}
