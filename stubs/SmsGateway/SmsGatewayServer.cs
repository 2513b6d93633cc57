/*
 * 替身（stand-in）：短信网关。027 MessageOperation.SendMessageByUrl 对每个号码发
 * GET http://{地址}?Corp_id={企业号}&Dest={手机号}&Content={GBK 百分号编码的内容}，把应答正文当作消息号。
 * 本替身在本机监听 HTTP，给每条短信一个新的消息号作答，并记下收到的内容：Received 列表，以及程序目录下
 * SmsGateway.log 的一行（时间、消息号、路径、Corp_id、Dest、Content）。缺 Dest 的请求答 400。
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;

namespace SmsGateway
{
    /// <summary>
    /// 收到的一条短信
    /// </summary>
    public class SmsMessage
    {
        public string Id { get; set; }
        public string Path { get; set; }
        public string CorpId { get; set; }
        public string Dest { get; set; }
        public string Content { get; set; }
        public DateTime Time { get; set; }
    }

    /// <summary>
    /// 短信网关替身
    /// </summary>
    public class SmsGatewayServer : IDisposable
    {
        private static readonly Encoding Gbk = Encoding.GetEncoding("gbk");
        private readonly HttpListener listener = new HttpListener();
        private readonly object sync = new object();
        private readonly string logPath;
        private long sequence;

        public event Action<SmsMessage> OnReceived;

        public SmsGatewayServer(int port)
        {
            Port = port;
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            logPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SmsGateway.log");
            Received = new List<SmsMessage>();
        }

        public int Port { get; private set; }

        /// <summary>
        /// 收到的短信，按到达顺序
        /// </summary>
        public List<SmsMessage> Received { get; private set; }

        public void Start()
        {
            listener.Start();
            new Thread(Listen) { IsBackground = true, Name = "SmsGateway" }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        public void Dispose()
        {
            Stop();
        }

        private void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (HttpListenerException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                Answer(context);
            }
        }

        private void Answer(HttpListenerContext context)
        {
            string raw = context.Request.RawUrl;
            int mark = raw.IndexOf('?');
            var query = HttpUtility.ParseQueryString(mark < 0 ? string.Empty : raw.Substring(mark + 1), Gbk);
            string answer;
            if (string.IsNullOrEmpty(query["Dest"]))
            {
                context.Response.StatusCode = 400;
                answer = "Dest?";
            }
            else
            {
                var message = new SmsMessage
                {
                    Id = DateTime.Now.ToString("yyyyMMddHHmmss") + Interlocked.Increment(ref sequence).ToString("d6"),
                    Path = mark < 0 ? raw : raw.Substring(0, mark),
                    CorpId = query["Corp_id"],
                    Dest = query["Dest"],
                    Content = query["Content"],
                    Time = DateTime.Now
                };
                lock (sync)
                {
                    Received.Add(message);
                    File.AppendAllText(logPath, string.Format("{0:yyyy-MM-dd HH:mm:ss}\t{1}\t{2}\t{3}\t{4}\t{5}\r\n",
                        message.Time, message.Id, message.Path, message.CorpId, message.Dest, message.Content), Encoding.UTF8);
                }
                var handler = OnReceived;
                if (handler != null)
                    handler(message);
                answer = message.Id;
            }
            byte[] body = Encoding.ASCII.GetBytes(answer);
            context.Response.ContentType = "text/plain";
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
}
