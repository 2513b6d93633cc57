/*
 * Sends text as GB2312-encoded UDP datagrams to a group address and port read from CoreConfig's
 * option settings, and echoes each string to Debug output. UDPGroup keeps one shared UdpGroupSend
 * in a static field and forwards its static call to it.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;

#region

using TorsaLin.Utilities;

#endregion

namespace System.Diagnostics
{
    public class UdpGroupSend
    {
        /// <summary>
        /// 定义终结点IPEndPoint
        /// </summary>
        public IPEndPoint ep =
            new IPEndPoint(IPAddress.Parse(CoreConfig.Create().OptionConfig.LogUdpGroupIp),
                int.Parse(CoreConfig.Create().OptionConfig.LogUdpGroupPort.ToString()));

        /// <summary>
        /// 定义UDP Client 
        /// </summary>
        private UdpClient udpClient = new UdpClient();

        /// <summary>
        /// 向目标发送字符串
        /// </summary>
        /// <param name="str">要发送的字符串</param>
        public void SendStrGB2312(string str)
        {

            Debug.WriteLine(str);
            // The GB2312 code page must be available; on .NET Core this needs
            // CodePagesEncodingProvider registered.
            var bytes = Encoding.GetEncoding("GB2312").GetBytes(str);
            udpClient.Send(bytes, bytes.Length, ep);
        }
    }

    public class UDPGroup
    {
        public static UdpGroupSend group = new UdpGroupSend();

        // Methods
        public static void SendStrGB2312(string str)
        {
            group.SendStrGB2312(str);
        }
    }
}
