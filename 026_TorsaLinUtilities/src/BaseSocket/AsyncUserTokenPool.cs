using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace TorsaLin.Utilities.BaseSocket
{
    /// <summary>
    /// Creating a SocketAsyncEventArgs context object pool here makes it easy to 
    /// reuse them. 
    /// This class opens up an API to push and pop tokens onto and off of the pool. 
    /// There's also a readonly property to return the number of items in the pool.
    /// </summary>
    internal class AsyncUserTokenPool
    {
        private readonly Queue<AsyncUserToken> m_pool;

        public AsyncUserTokenPool(int capacity)
        {
            m_pool = new Queue<AsyncUserToken>(capacity);
		}

        public void Push(AsyncUserToken item)
        {
            if (item == null) throw new ArgumentNullException("item");

            bool lockTaken = default(bool);
            Queue<AsyncUserToken> locker_sk = null;
            try
            {
                System.Threading.Monitor.Enter(locker_sk = m_pool, ref lockTaken);
                m_pool.Enqueue(item);
            }
            finally
            {
                if (lockTaken) System.Threading.Monitor.Exit(locker_sk);
            }
        }

        public AsyncUserToken Pop()
        {
            AsyncUserToken result;
            bool lockTaken = default(bool);
            Queue<AsyncUserToken> locker_sk = null;
            try
            {
                System.Threading.Monitor.Enter(locker_sk = m_pool, ref lockTaken);
                if (m_pool.Count > 0)
                {
                    return m_pool.Dequeue();
                }
                else
                {
                    result = new AsyncUserToken(CoreConfig.Create().OptionConfig.TCReceiveBuffSize * 5);
                    return result;
                }
            }
            finally
            {
                if (lockTaken) System.Threading.Monitor.Exit(locker_sk);
            }
        }


        /// <summary>
        /// The count of tokens in the pool.
        /// </summary>
        public int Count
        {
            get { return m_pool.Count; }
        }
    }
}
