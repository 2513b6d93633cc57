/*
 * Keeps AsyncUserToken entries sorted ascending by Serial in a list, shared through Create. Push
 * and Remove hold the wrl writer lock while they search and change the list. GetConnection holds a
 * reader lock on the same wrl, so its lookup can't overlap those writes. Lookups use a binary
 * search, and inserts go where the order is kept.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using TorsaLin.Utilities.BaseSocket;
using System.Threading;

namespace TorsaLin.Utilities.Queue
{
    /// <summary>
    /// TCP客户端队列
    /// </summary>
    public class TcpConnetionQueue
    {
        private static TcpConnetionQueue Instance;
        private readonly List<AsyncUserToken> AsyncUserTokenList;
        private readonly ReaderWriterLock rwl;
        private readonly ReaderWriterLock wrl;

        /// <summary>
        /// 构造方法
        /// </summary>
        public static TcpConnetionQueue Create()
        {
            return Instance ?? (Instance = new TcpConnetionQueue());
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public TcpConnetionQueue()
        {
            // The initial capacity comes from the configured TCP pool size.
            if (AsyncUserTokenList == null) AsyncUserTokenList = new List<AsyncUserToken>(CoreConfig.Create().TcpPoolSize);
            if (rwl == null) rwl = new ReaderWriterLock();
            if (wrl == null) wrl = new ReaderWriterLock();
        }

        /// <summary>
        /// 推送一个线程到待执行列表
        /// </summary>
        public void Push(AsyncUserToken Token)
        {
            // Waits up to 10000 ms; ReaderWriterLock throws ApplicationException when the timeout
            // passes. The search and the change share one lock, so no other Push or Remove can
            // shift indexes in between.
            wrl.AcquireWriterLock(10000);
            int Index = IndexOf(Token.Serial, AsyncUserTokenList);
            if (Index == -1)
            {
                //已经删除,检查当前点的数据情况
                Index = GetIndexOf(Token.Serial, AsyncUserTokenList);
                // Serials already present were replaced above, so only new ones reach this point.
                // Example: serials 2,4,7 and a new 5. Mid 1 holds 4, so start becomes 2, and 5 < 7
                // returns 2, giving 2,4,5,7.
                if (Index >= 0) AsyncUserTokenList.Insert(Index, Token);
            }
            else
            {
                AsyncUserTokenList[Index] = Token;
            }
            wrl.ReleaseWriterLock();
        }

        /// <summary>
        /// 获取连接
        /// </summary>
        public AsyncUserToken GetConnection(int ConnectID)
        {
            wrl.AcquireReaderLock(10000);
            // The ConnectID argument is matched against each token's Serial.
            int Index = IndexOf(ConnectID, AsyncUserTokenList);
            AsyncUserToken Token = Index == -1 ? null : AsyncUserTokenList[Index];
            wrl.ReleaseReaderLock();
            return Token;
        }

        /// <summary>
        /// 获取所有连接
        /// </summary>
        public List<AsyncUserToken> GetConnections()
        {
            lock (AsyncUserTokenList)
            {
                // Returns the internal list itself, not a copy.
                return AsyncUserTokenList;
            }
        }

        /// <summary>
        /// 移除指定等待线程
        /// </summary>
        public bool Remove(int SEQ)
        {
            wrl.AcquireWriterLock(10000);
            int Index = IndexOf(SEQ, AsyncUserTokenList);
            if (Index != -1) AsyncUserTokenList.RemoveAt(Index);
            wrl.ReleaseWriterLock();
            // Returns true whether or not the serial was present.
            return true;
        }
        /// <summary>
        /// 在原有的基础上做排序查找
        /// </summary>
        private int IndexOf(int ConnectID, List<AsyncUserToken> lst)
        {
            // Each round checks both ends and a midpoint rounded up. With serials 1,3,6, target 6
            // matches the end on the first round. An empty list returns -1.
            int start = 0, end = lst.Count - 1;
            while (start <= end)
            {
                if (lst[start].Serial == ConnectID) return start;//匹配首位
                if (lst[end].Serial == ConnectID) return end;//匹配尾位

                int mid = ((start + end) % 2 == 0) ? (start + end) / 2 : (start + end) / 2 + 1;//匹配中间节点
                if (lst[mid].Serial == ConnectID)
                    return mid;
                else
                {
                    if (ConnectID < lst[mid].Serial)
                        end = mid - 1;
                    else
                        start = mid + 1;
                }
            }
            return -1;
        }
        /// <summary>
        /// 在原有的基础上做排序查找
        /// </summary>
        private int GetIndexOf(int Serial, IList<AsyncUserToken> lst)
        {
            // An empty list inserts at 0. A serial below the first returns start, and one above
            // the last returns end + 1.
            if (lst.Count == 0) return 0;
            int start = 0, end = lst.Count - 1;
            while (start <= end)
            {
                if (Serial < lst[start].Serial) return start;//匹配首位
                if (Serial > lst[end].Serial) return end + 1;//匹配尾位

                int mid = ((start + end) % 2 == 0) ? (start + end) / 2 : (start + end) / 2 + 1;//匹配中间节点
                if (Serial < lst[mid].Serial)
                    end = mid - 1;
                else
                    start = mid + 1;

            }
            return start;
        }
    }
}
