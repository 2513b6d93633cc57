using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using TorsaLin.Utilities.Extension;

namespace TorsaLin.Utilities.Forwarding.Beijing
{
    /// <summary>
    /// 行驶记录上传
    /// </summary>
    public abstract class BJ_Parsing
    {
        /// <summary>
        /// 创建生成报文的固定帧头
        /// </summary>
        /// <param name="Buffer">报文内容容器</param>
        /// <param name="Entity">报文内容实体</param>
        public virtual void CreateMessageHeader(ref List<byte> Buffer, BJ_BaseProtocolEntity Entity)
        {
            //6－7	客户端标识	表明车辆终端的，客户端标识，g3代表ACC的T3接口，g1代表京标准的标准	起始字节	ASCII码	g1/g3
            Buffer.AddRange(Entity.VehicleType.ToAscii());



            //8－18	车牌号码	应为GB2312格式，不足的数据用0X00或者空格（0x20）补齐。	1／gb2312	0x00/0x20	11位
            Buffer.AddRange(Entity.LicensePlate.Trim().Length <= 0 ? new byte[8] : Encoding.GetEncoding("gb2312").GetBytes(Entity.LicensePlate.Trim()));
            //24－28	终端ID	客户端自身定义的ID。少于5个字节，则前补0。	终端自身的ID	ASCII码	5位
            var str = "00000";
            var s = str.Substring(0, 5 - Entity.TerminalCode.ToString(CultureInfo.InvariantCulture).Length) + Entity.TerminalCode;
            Buffer.AddRange(s.ToAscii());
            //19	预留字节	NULL	00	0
            Buffer.AddRange('\0'.EndlessByte());
            Buffer.AddRange(new byte[10]);
            //20	预留字节	NULL	00	0
            Buffer.AddRange('\0'.EndlessByte());
            //9－16	记录仪	表明记录仪的身份信息，包含年月日信息	1/ASCII码	BCD编码	六位数
            s = Entity.TravelTime.ToString("yyyyMMdd");
            var bytes = Encoding.GetEncoding("gb2312").GetBytes(s);
            Buffer.AddRange(bytes);
            //21	预留字节	NULL	00	0
            Buffer.AddRange('\0'.EndlessByte());
            //27－34	记录仪	表明记录仪的身份信息，包含时分秒信息	1/ASCII码	BCD编码	六位数
            s = Entity.TravelTime.ToString("HHmmss");
            bytes = Encoding.GetEncoding("gb2312").GetBytes(s);
            Buffer.AddRange(bytes);
            //22	预留字节	NULL	00	0
            Buffer.AddRange('\0'.EndlessByte());
            //35-38	命令标志	4	ASCII 0000	4位
            Buffer.AddRange(Entity.CommandType.ToAscii());
            //23	预留字节	NULL	00	0
            Buffer.AddRange('\0'.EndlessByte());
            //39－42	报文长度	以字节计算，不含标识信息，占用4个字节	ASCII	＋数字	4位
            Buffer.AddRange(new byte[4]);
            //25	预留字节	NULL	00	0
            Buffer.AddRange('\0'.EndlessByte());

        }

        /// <summary>
        /// 生成报文最后部分，报文长度等
        /// </summary>
        /// <param name="Buffer">报文内容容器</param>
        /// <param name="Entity">报文内容实体</param>
        public virtual void CreateMessageEndless(ref List<byte> Buffer, BJ_BaseProtocolEntity Entity)
        {
            //计算出数据单元长度为  总长度-53 个字节
            int length = Buffer.Count - 53;
            int blen = length.ToString(CultureInfo.InvariantCulture).Length;
            var bytes = new byte[4];
            var s = length.ToString(CultureInfo.InvariantCulture).ToAscii();
            for (var i = 0; i < 4; i++)
            {
                if (i < blen)
                {
                    bytes[i] = s[i];
                }
                else
                {
                    bytes[i] = '\0'.EndlessByte()[0];
                }
            }
            Buffer[48] = bytes[0];
            Buffer[49] = bytes[1];
            Buffer[50] = bytes[2];
            Buffer[51] = bytes[3];

        }

        /// <summary>
        /// 计算报文检验值
        /// </summary>
        /// <param name="message">报文内容容器</param>
        /// <returns>校验和</returns>
        public byte Check(ref List<byte> message)
        {
            var sum = message[0];
            for (var i = 1; i < message.Count - 1; i++)
                sum ^= message[i];
            message[message.Count - 1] = sum;
            return sum;
        }
    }
}
