/*
 * Stores outgoing frames for each sync-point key in a persistence-backed file, and drains each
 * file with its own background loop. Write puts a 4-byte length in front of each frame and appends
 * it. On the first frame for a key, Write creates a SendTagsBuffer whose TaskEx runs Cycle, and
 * RegistTerminal starts or restarts that loop when the sync point becomes usable. Cycle keeps
 * calling SendToPoint, which reads the length-prefixed records back, keeps those framed by 0x7E
 * and sends them in batches through SyncPointManager. When the reader has caught up and writing
 * has been idle, CompleteCycle stops the loop, disposes the file and removes the key, so the next
 * Write for that key builds a fresh buffer.
 */
using torsaLin.Logs;
using TorsaLin.Core.SyncInteractive;
using TorsaLin.SyncStatus;
using TorsaLin.Utilities;
using TorsaLin.Utilities.Logs;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace TorsaLin.Core.TerminalSend.MappedFile
{
    public class RealSendBytesToDisk
    {


        /// <summary>
        /// Holds the per-key files; every read and write position used here comes from the
        /// PersistenceStatus it returns for a key.
        /// </summary>
        internal RealDataSendPersistence persistence = new RealDataSendPersistence();


        /// <summary>
        /// 转发线程
        /// </summary>
        internal ConcurrentDictionary<string, SendTagsBuffer> Sendtasks = new ConcurrentDictionary<string, SendTagsBuffer>();




        internal DateTime startTime=DateTime.Now;

        /// <summary>
        /// 
        /// </summary>
        internal long WritePackCount = 0;


        private List<string> TagNames = new List<string>();

        /// <summary>
        /// 将要发送的实时数据 持久化
        /// </summary>
        /// <param name="data"></param>
        /// <param name="syncPoint"></param>
        public void Write(byte[] data, SyncPoint syncPoint)
        {
            // Each record is a 4-byte length in BitConverter's native byte order followed by the
            // payload. SendToPoint and ReadPack read the length back with BitConverter.ToInt32, so
            // both sides must keep this layout; a 100-byte frame is stored as 104 bytes.
            byte[] sendBytes = new byte[data.Length + 4];
            Buffer.BlockCopy(BitConverter.GetBytes(data.Length), 0, sendBytes, 0, 4);
            Buffer.BlockCopy(data, 0, sendBytes, 4, data.Length);
            // Buffers are keyed by the persistence key derived from the tag name, not by the raw
            // name, so RegistTerminal and CompleteCycle must look entries up with the same key.
            string tag =persistence.GetKey( syncPoint.TagName);

            SendTagsBuffer per = null;
            this.Sendtasks.TryGetValue(tag, out per);

            if (per != null)
            {
                // The cached handle can be missing or closed; the write then goes through
                // persistence and the status is fetched again, so later writes can use the handle
                // directly.
                if (per.PerStatus == null || per.PerStatus.FileReadWrite ==null || !per.PerStatus.FileReadWrite.CanWriteRead)
                {
                    persistence.Write(sendBytes,tag, syncPoint.TagName,true);
                    per.PerStatus = persistence.GetPersistenceStatus(tag);
                }
                else
                {
                    per.PerStatus.FileReadWrite.Write(sendBytes);
                }
                per.WriteCount ++;
            }
            else
            {
                // First frame for this key: the buffer and its loop are created here. The loop
                // starts only if the sync point is usable now; otherwise the task stays in the
                // Created state until RegistTerminal starts it.
                per = new SendTagsBuffer
                {
                    TagKey = tag,
                    StartTime = DateTime.Now  ,
                    CanRun=true,
                    SyncPoint =syncPoint
                
                };
                //创建缓冲区之后立即执行

                per.Task = new TaskEx(Cycle, per, new System.Threading.CancellationTokenSource());

                //创建持将缓冲区
                persistence.Write(sendBytes, syncPoint.TagName);
                // The same lock guards the removal in SendToPoint, so adding the entry and
                // attaching its status happen as one step relative to that removal.
                lock (Sendtasks)
                {
                    Sendtasks.TryAdd(tag, per);
                    per.PerStatus = persistence.GetPersistenceStatus(tag);
                }

                if (syncPoint.CanUser)
                {

                    per.Task.Start();
                }
                per.WriteCount++;
            }
            // Interlocked is used because Write is called from several SendToDisk loops, one per
            // tag, which can run at the same time.
            Interlocked.Add(ref WritePackCount, 1);
        }
        /// <summary>
        /// 注册终端时需要检验是否要启动缓冲队列
        /// </summary>
        /// <param name="syncPoint"></param>
        public void RegistTerminal(SyncPoint syncPoint)
        {
            // Only usable sync points are started. A stopped loop (CanRun false) that is not
            // running gets a new TaskEx with a fresh cancellation source. A loop that was created
            // while the point was unusable is still in the Created state and is simply started.
            if (syncPoint.CanUser)
            {
                string tag = persistence.GetKey(syncPoint.TagName);
                SendTagsBuffer per;
                if (Sendtasks.TryGetValue(tag, out per) && per != null)
                {
                    if (!per.CanRun && per.Task !=null && per.Task.Status != TaskStatus.Running)
                    {
                        per.Task.CanToKen.Cancel();
                        per.Task = new TaskEx(Cycle, per, new System.Threading.CancellationTokenSource());
                        per.CanRun = true;
                        per.Task.Start();
                    }
                    else
                    {
                        if (per.CanRun && per.Task.Status == TaskStatus.Created)
                        {
                            per.Task.Start();
                        }
                    }
                }
            }
        }




        /// <summary>
        /// 发送线程工作轮询
        /// </summary>
        /// <param name="obj"></param>
        protected void Cycle(object obj)
        {
            // Runs until SendToPoint or CompleteCycle clears CanRun; an exception is printed and
            // the loop continues with the next pass.
            SendTagsBuffer per = obj as SendTagsBuffer;
           
            while (per.CanRun)
            {
                try
                {
                    SendToPoint(per);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                    Trace.WriteLine(ex);
                }
            }
        }

        /// <summary>
        /// 发送任务
        /// </summary>
        /// <param name="per"></param>
        protected void SendToPoint(SendTagsBuffer per)
        {
            bool isSyncPointApi = per.SyncPoint.SyncPointType == SyncPointType.ApiSave ? false : true;

           //如果这个数据不能发送时应该被销毁
            byte[] buffer = null;
            // When the sync point is no longer usable, the loop shuts itself down. CanRun is
            // cleared so Cycle exits, the token is cancelled and the key is removed, so a later
            // Write creates a new buffer; SendCount is set to -1 on the removed buffer.
            if (!per.SyncPoint.CanUser)
            {
                //移除此发送线程 
                if (per.CanRun)
                {
                    per.CanRun = false;
                    //cancel线程
                    per.Task.CanToKen.Cancel();

                    //移除发送线程
                    lock (Sendtasks)
                    {
                        SendTagsBuffer rt = null;
                        Sendtasks.TryRemove(per.TagKey, out rt);
                        if (rt != null)
                        {
                            if (per.SendCount > 0)
                            {
                                per.SendCount = -1;
                                Thread.Sleep(10);
                                Console.WriteLine("将线程移除API发送队列,标识"+per.SyncPoint.TagName);
                            }
                        }
                    }
                }
                // Pauses before Cycle rechecks CanRun and leaves.
                Thread.Sleep(200);
                return;
            }

            PersistenceStatus writePersistencePer = persistence.GetPersistenceStatus(per.TagKey);

            // There is no open file for this key yet, so the method waits and lets Cycle retry.
            if (writePersistencePer == null || writePersistencePer.FileReadWrite == null)
            {
                Thread.Sleep(200);                                 
                return;
            }

            int sumRead = 0;
            // One pass reads at most about 120 KB (122,880 bytes) of records. The limit is checked
            // after each record, so the last record can push the total past it.
            int liimtLen = 1024 * 120;
            List<byte[]> ss = new List<byte[]>();
            int len = 0;

            // Batch reading stays at least 10 KB (10,240 bytes) behind the write position.
            // Example: with writes at 50,000 and reads at 45,000, 45,000 is not below 39,760, so
            // the loop is skipped and the single-record ReadPack path below is used.
            while (writePersistencePer.FileReadWrite.CurrentRead < (writePersistencePer.FileReadWrite.CureentWrite-1024*10)) 
            {
                int re = 0;
                //每次读一个字节4个byte的数据 Length
                byte[] bs = persistence.Read(per.TagKey,true,4);
                sumRead +=bs.Length;

                // A short read leaves re at 0, which is treated like an empty record and ends the
                // batch.
                if(bs.Length ==4) re = BitConverter.ToInt32(bs, 0);

                if (re >0)
                {
                    buffer = persistence.Read(per.TagKey, true, re);

                    sumRead += buffer.Length;

                    // A record is accepted as a frame only if it is longer than two bytes and both
                    // its first and last byte are 0x7E.
                    if (buffer.Length >2 && buffer[0] == 0x7E && buffer[buffer.Length - 1] == 0x7E)
                    {
                        per.SendCount ++;

                        len += buffer.Length;
                        ss.Add(buffer);
                    }
                    else
                    {
                        // After a malformed record, the rest of the file is read and dropped in
                        // 2048-byte chunks, up to 1,000,000 chunks. Reaching that bound returns
                        // without sending the frames gathered in this pass.
                        LogProvider.Create().Write(EventType.SystemError, "读取持久化实时数据发送出错..." + per.TagKey);
                        int d = 0;
                        while (persistence.Read(per.TagKey, true, 2048).Length > 0)
                        {
                            d ++ ;
                            if (d > 1000000) { return; }
                        }
                    }
                }
                else
                {
                    // No record is available: check whether the buffer is finished, pause briefly,
                    // then send what has been gathered.
                    CompleteCycle(per);
                    Thread.Sleep(20);
                    break;
                }
                if (sumRead >= liimtLen) { break; }
            }

            if (len > 0)
            {

                // Accepted frames are joined in read order and sent as one block; the shared
                // counter is advanced by the number of frames, not by bytes.
                byte[] buff = new byte[len];
                int i =0;
                foreach (var item in ss)
                {
                    Buffer.BlockCopy(item,0,buff,i,item.Length);
                    i +=   item.Length;
                }
               
                if (!isSyncPointApi)
                {
                    SyncPointManager.Instance.Send(per.SyncPoint, buff,false);
                }
                else
                {
                    SyncPointManager.Instance.Send(per.SyncPoint, buff, false);

                }
                Interlocked.Add(ref  RealDataTransmissionSendBuffer.Instance.sendCount,  ss.Count);
            }

            // Nothing was gathered, which includes the case where the reader is within 10 KB of
            // the writer. At most one record is read and sent, so the tail of the file drains one
            // frame per pass.
            if (len == 0)
            {
                byte[] bs =  ReadPack(per);

                if(bs !=null)
                {
                    SyncPointManager.Instance.Send(per.SyncPoint, bs, false);
                    Interlocked.Add(ref RealDataTransmissionSendBuffer.Instance.sendCount, 1);
                }
            }
        }

        /// <summary>
        /// 读取一个数据包
        /// </summary>
        /// <param name="per"></param>
        /// <returns></returns>
        protected byte[] ReadPack(SendTagsBuffer per)
        {
            byte[] buffer = null;
            //每次读一个字节4个byte的数据 Length
            int re = 0;
            // Uses the same record format and checks as the batch loop, but returns a single
            // frame. It returns null on an empty or short read, after draining a malformed record,
            // or when the buffer is finished.
            byte[] bs = persistence.Read(per.TagKey, true, 4);
            if (bs.Length == 4) re = BitConverter.ToInt32(bs, 0);

            if (re > 0)
            {
                buffer = persistence.Read(per.TagKey, true, re);
                if (buffer.Length > 2 && buffer[0] == 0x7E && buffer[buffer.Length - 1] == 0x7E)
                {
                    per.SendCount ++;
                    return buffer;
                }
                else
                {
                    LogProvider.Create().Write(EventType.SystemError, "读取持久化实时数据发送出错..." + per.TagKey);
                    int d = 0;
                    while (persistence.Read(per.TagKey, true, 2048).Length > 0)
                    {
                        d ++;
                        if (d > 1000000) { return null; }
                    }
                }
            }
            else
            {
                CompleteCycle(per);
                Thread.Sleep(20);
            }
            return  null;
        }



        private void CompleteCycle(SendTagsBuffer per)
        {
            // A buffer counts as finished only when something was written, CurrentIndex has
            // reached the write position, and the last save is more than 5 seconds old. A key
            // saved within the last 5 seconds therefore stays open.
            PersistenceStatus psl = persistence.GetPersistenceStatus(per.TagKey);
            if (psl == null || psl.FileReadWrite == null) return;
            //如果缓冲区写入数借>0 并且已经完成了读写
            if (psl.FileReadWrite.CureentWrite > 0 && psl.CurrentIndex == psl.FileReadWrite.CureentWrite  && psl.FileReadWrite.LastSaveTime.AddSeconds(5) < DateTime.Now)
            {
                // Checking CanRun first keeps the buffer from being finished twice.
                if (!per.CanRun) { return; }
                per.CanRun = false;

                per.Task.CanToKen.Cancel();

                // Throughput is frames sent divided by the seconds since the buffer was created;
                // for example, 1,200 frames over 60 s prints 20/s.
                double SUS = (DateTime.Now - per.StartTime).TotalSeconds;
                Console.WriteLine(per.TagKey + "发送.." + per.SendCount + "完成 用时:" + SUS.ToString("f2") + "  速度" + per.SendCount / SUS + "/s");

                psl.IsComplated = true;

                psl.FileReadWrite.Dispose();


                // Once the handle is disposed and the key removed, the next Write for this key
                // finds no entry and builds a new buffer and task.
                psl.FileReadWrite = null;
              
                //移除缓冲区的对象
                if (Sendtasks.TryRemove(per.TagKey, out per))
                {
                    Console.WriteLine("将线程移除队列,发送总数" + per.SendCount);
                }
            }
        }
    }
}
