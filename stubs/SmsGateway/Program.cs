/*
 * 替身（stand-in）：短信网关的启动程序。参数为端口（默认 8090），监听 http://127.0.0.1:端口/，
 * 每收到一条短信在控制台打印一行；回车退出。
 */
using System;

namespace SmsGateway
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8090;
            using (var server = new SmsGatewayServer(port))
            {
                server.OnReceived += m => Console.WriteLine("{0} {1} -> {2}: {3}", m.Id, m.CorpId, m.Dest, m.Content);
                server.Start();
                Console.WriteLine("SmsGateway: http://127.0.0.1:{0}/", port);
                Console.ReadLine();
            }
        }
    }
}
