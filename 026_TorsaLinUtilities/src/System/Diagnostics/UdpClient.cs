/*
 * Sends log text as GB2312 bytes over UDP to an endpoint read from CoreConfig when the sender is
 * created. UDPGroup keeps one shared sender in a static field. DEBUG is defined so that the
 * Debug.WriteLine echo is compiled in.
 */
#define DEBUG
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using TorsaLin.Utilities;
using TorsaLin.Utilities.Protocol;

namespace System.Diagnostics
{
    public class UdpGroupSend
    {
        public IPEndPoint ep = new IPEndPoint(IPAddress.Parse(CoreConfig.Create().OptionConfig.LogUdpGroupIp),
            int.Parse(CoreConfig.Create().OptionConfig.LogUdpGroupPort+""));

        private UdpClient udpClient = new UdpClient();
        // 发送GB2312字符串方法
        public void SendStrGB2312(string str)
        {
            Debug.WriteLine(str);
            var b = Encoding.GetEncoding("GB2312").GetBytes(str);
            udpClient.Send(b, b.Length, ep);
        }
    }

   public class UDPGroup
   {

       public static UdpGroupSend group = new UdpGroupSend();
       public static void SendStrGB2312(String str)
       {
           group.SendStrGB2312(str);
       }
    }
}
