/*
 * Drives a local load test of the forwarding pipeline. Construction sets up the protocol plugins
 * and a ProcessEnter with its caching, inbound and forwarding stages. A ForwardServer on port
 * 60001 decodes incoming packets and answers each one with RetTag set to 1, while a background
 * task feeds synthetic BaseExchangeProtocolEntity records into ProcessEnter through ManualPlush.
 * The generator limits itself to GenerateSpeed records per second, and the server only logs and
 * replies while that rate is 10 or less.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using TorsaLin.Forward.Core;
using TorsaLin.Utilities.Pool;
using TorsaLin.Forward;
using System.Net.Sockets;
using System.Net;
using TorsaLin.Forward.Protocols.SH;

using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics;
using Newtonsoft.Json;
using TorsaLin.Forward.Caching;
using TorsaLin.Utilities;
using TorsaLin.Utilities.DataStructure;

using TorsaLin.Utilities.Extension;
using TorsaLin.Forward.Connection;


namespace 单元测试
{
    /// <summary>
    /// 模拟Incom数据实体类
    /// </summary>
    [TestClass]
    public class 模拟Incom数据实体类
    {
        /// <summary>
        /// Created and started in 初始化 before any test body runs; every generated record is handed
        /// to it through ManualPlush.
        /// </summary>
        private ProcessEnter entity;


        [TestMethod]
        public void TestMethod1()
        {
            // Starts the server without blocking so the generator can start on this thread; at
            // speed 1 about one record is made per second, and the 1200-second sleep keeps the
            // test alive while the background work runs.
            模拟服务端(false);
            GenerateSpeed = 1;
            CyclePlush循环添加模拟数据();
            Thread.Sleep(1200 * 1000);
        }

        [TestMethod]
        public void 模拟服务端测试()
        {          
            模拟服务端(true);
        }

        [TestMethod]
        public void 模拟服务端(bool nxd=true)
        {
            // This one plugin instance both parses incoming packets and builds the replies through
            // TargetNodeSend.
            var plugin = ForwardProtocolPlugins.PluginsInstance.GetProtocolPlugin(2, 0.4);

            var fs = new ForwardServer();
            fs.Start(60001);

            fs.OnAccepted = (cli) =>
            {
                cli.Receiver.ParsePackegHandler = (bytesArr, n) =>
                {
                    // Packets whose convert key has no parser are not dropped: they become an
                    // empty SHBaseForwardProtocol with a fresh Guid as Vin, so the receive handler
                    // still gets an object.
                    var bs = bytesArr.Decape();
                    var key = plugin.GetConvertKey(bs);
                    var conv = plugin.GetParse(key);
                    if (conv != null)
                    {
                        int readedLen = 0;
                        return conv.Decompose(bs, ref readedLen);
                    }
                    else
                    {
                        return new SHBaseForwardProtocol() { Vin=Guid.NewGuid().ToString()};
                    }

                };

                cli.Receiver.ProtocolReceivedHandler = (v, n) =>
                {
                    // Above 10 records per second, received protocols get neither a log line nor a
                    // reply.
                    if (GenerateSpeed <= 10)
                    {
                        Console.WriteLine(v.Vin);


                        var bs = v as BaseForwardProtocol;

                        Trace.WriteLine($"{v.Summary},{n.TargetEndPoint}");
                        // The cast requires every parsed object to be an SHBaseForwardProtocol;
                        // the received object itself is reused as the reply and sent back on the
                        // same node n.
                        var shbs = (SHBaseForwardProtocol)bs;
                        shbs.CmdUnit.RetTag = 1;
                        n.Send(plugin.TargetNodeSend.GetBytes(shbs));
                    }

                };
            };

            // With nxd false the method returns at once and the server keeps running in the
            // background.
            if (nxd)
            {
                Thread.Sleep(1200 * 1000);
            }
        }


        /// <summary>
        /// 命令行测试
        /// </summary>
        public void 命令行测试()
        {
            // Same sequence as TestMethod1 but without the final sleep, so the caller must keep
            // the process alive.
            模拟服务端(false);
            GenerateSpeed = 1;
            CyclePlush循环添加模拟数据();
        }

        /// <summary>
        /// 随机对象
        /// </summary>
        Random dom = new Random();

        /// <summary>
        /// 随机选用的md5码
        /// </summary>
        List<string> md5 = new List<string>()
        {
            "202cb962ac59075b964b07152d234b70",
            "202cb962ac59075b964b07152d234b71",
            Guid.NewGuid().ToString(),
            "202cb962ac59075b964b07152d234b72",

        };

    

        /// <summary>
        /// 模拟数据创建速度计数
        /// </summary>
        private PerfmonInfo per = new PerfmonInfo(20) {
            Name="创建记数",
            PerfmonAction = (n)=>
        {
                Console.WriteLine($"       创建模拟数据速度{n.PerformanceValue.ToString("F2")}/s");
             
        }
        };

        public 模拟Incom数据实体类()
        {
            初始化();
        }

        public void 初始化()
        {
            // Registers the assembly holding ForwardCmdUnit with the plugin set before InitFullDic
            // is called, then starts the ProcessEnter stages in caching, inbound, forwarding
            // order.
            ForwardProtocolPlugins.PluginsInstance.BaseAssembly .Add(typeof(ForwardCmdUnit).Assembly);

            ForwardProtocolPlugins.PluginsInstance.InitFullDic();
            entity = new ProcessEnter();
            entity.StartLoadDbCaching();
            entity.StartInAccess();
            entity.StartTargetForward();

        }

        private int generateSpeed;

        /// <summary>
        /// Records per one-second window; values below 1, including the default 0, are replaced by
        /// 10000 when CyclePlush循环添加模拟数据 starts.
        /// </summary>
        public int GenerateSpeed
        {
            get { return generateSpeed; }
            set { generateSpeed = value; }
        }
       

        public void CyclePlush循环添加模拟数据()
        {
            per.Start();
           
            

            if (GenerateSpeed < 1)
            {
                GenerateSpeed = 10000;
            }


            // Each popped item is later given a reference to this pool through ap.Pool.
            var pool = new BasePool<TorsaLinProtocolAppendInfo>(10, 1000, false);

            var socket = new Socket(SocketType.Dgram, ProtocolType.Udp);

            // Every record carries this socket and this loopback endpoint on port 60000, not the
            // server's port 60001.
            var ep = new IPEndPoint(IPAddress.Parse("127.0.0.1"), 60000);

             int n = 0;

            // Records built between rate checks; with 1 the check runs after each record, so at
            // most GenerateSpeed records are made per window.
            int setp = 1;

            Action act = () =>
             {
                   
                 Stopwatch sw = new Stopwatch();

                 int sec = 0;
               
                 var varis = new decimal[150];
                 var varisSrc = new byte[varis.Length];
                 dom.NextBytes(varisSrc);

                int s = 1;

                 // The random bytes are ignored because the projection only counts, so varis holds
                 // 1 through 150, and this one array is shared by every generated record.
                 varis = varisSrc.Select(p =>
                 {                    
                     return (decimal)s++;
                 }).ToArray();

                
                 sw.Restart();

                 while (true)
                 {
                     if (sec < GenerateSpeed)
                     {

                            for (int i = 0; i < setp; i++)
                            {
                                var ap = pool.Pop();

                                // Next excludes its upper bound, giving 100 terminal codes;
                                // 8000000 formats as 007A1200, so its vin is A0000038C007A1200.
                                var terminalCode = dom.Next(8000000, 8000100);
                                var vin = $"A0000038C{terminalCode.ToString("X8")}";

                                // GPSMileage takes the running total n, so it grows by one per
                                // record; Md5Code picks one of the four md5 entries at random.
                                var pro = new BaseExchangeProtocolEntity()
                                {
                                    Vin = vin,
                                    VariablesData = varis,
                                    TravelTime = DateTime.Now,
                                    Md5Code = md5[dom.Next(0, md5.Count)],
                                    GPSSpeed = dom.Next(1, 100),

                                    ChargeOrDischarge = 1,
                                    Altitude = dom.Next(1, 100),
                                    DbcVariablesCount = (ushort)varis.Length,
                                    IsDriving = true,
                                    GPSDirection = 12,
                                    GPSMileage = n,
                                    IsGpsEffective = 0x11,
                                    Latitude = (decimal)(30 + dom.NextDouble()),
                                    Longitude = (decimal)(30 + dom.NextDouble()),
                                    TerminalCode =(uint)terminalCode

                                };

                                ap.Handler = socket;
                                ap.Point = ep;
                                ap.Protocol = pro;
                                ap.Pool = pool;

                                // n counts all records ever made, while sec counts only those in
                                // the current window.
                                entity.ManualPlush(ap);
                            
                                n++;
                                sec++;
                                per.AddValue(1);

                            }
                     } else
                      {
                             // Once the window's quota is met, sleeps for the rest of the second;
                             // for example, 300 ms of work is followed by 700 ms of sleep, while a
                             // window longer than 1000 ms still sleeps 500 ms before the counter
                             // resets.
                             sw.Stop();
                             var es = (int)sw.ElapsedMilliseconds;
                             var timesp = 1000 - es;

                             if (timesp > 0)
                             {
                                 Thread.Sleep(timesp);
                             }
                             else
                             {
                                 Thread.Sleep(500);
                             }
                             sec = 0;
                             sw.Restart();
                            
                      }

                 }
             };

            // The loop never exits, so the task runs until the process ends while this method
            // returns immediately.
            Task.Factory.StartNew(act);

        }
    }
}
