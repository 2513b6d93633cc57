using System;
using System.Collections.Generic;

using System.Net.Sockets;
using System.Collections;

namespace TorsaLin.Utilities.BaseSocket
{
    /// <summary>
    /// This class creates a single large buffer which can be divided up and assigned to SocketAsyncEventArgs objects for use with each socket I/O operation.  
    /// This enables buffers to be easily reused and guards against heap fragmentation
    /// </summary>
    internal class BufferManager
    {
        // This is the total number of bytes controlled by the buffer pool
        readonly int MaxBufferBytes;

        // Create a large reusable set of buffers for all socket operations
        byte[] m_buffer;

        // Pool of indices for all the SocketAsyncEventArgs buffers in m_buffer.
        readonly Stack<int> freeIndexPool;

        // Keeps track of the buffer space assigned for a single SocketAsyncEventArgs 
        // object.  The same amount will be assigned to each SocketAsyncEventArgs object.
        readonly int m_bufferSize;

        // The current location within the buffer for the next assignment.
        int m_currentIndex;

        /// <summary>
        /// Initialization
        /// </summary>
        /// <param name="totalBytes">Buffer capacity</param>
        /// <param name="bufferSize">Buffer size per connection</param>
        public BufferManager(int totalBytes, int bufferSize)
        {
            MaxBufferBytes = totalBytes;
            m_currentIndex = 0;
            m_bufferSize = bufferSize;
            freeIndexPool = new Stack<int>();
        }

        /// <summary>
        /// set buffer
        /// </summary>
        public void InitBuffer()
        {
            m_buffer = new byte[MaxBufferBytes];
        }

        /// <summary>
        /// Set up a byte array for each SocketAsyncEventArgs object
        /// </summary>
        /// <param name="args">SocketAsyncEventArgs object</param>
        /// <returns>True for success, False for failure (not enough space in buffer)</returns>
        public bool SetBuffer(SocketAsyncEventArgs args)
        {
            if (freeIndexPool.Count > 0) //Reuse a segment that was freed earlier
            {
                args.SetBuffer(m_buffer, freeIndexPool.Pop(), m_bufferSize);
            }
            else
            {
                if ((MaxBufferBytes - m_bufferSize) <m_currentIndex) //Already assigned all buffer pool
                {
                    return false;
                }
                args.SetBuffer(m_buffer, m_currentIndex, m_bufferSize);
                m_currentIndex += m_bufferSize;
            }
            return true;
        }

        /// <summary>
        /// Data processing is complete, released processing connection buffer
        /// </summary>
        /// <param name="args">Aio argument class</param>
        public void FreeBuffer(SocketAsyncEventArgs args)
        {
            freeIndexPool.Push(args.Offset);
            args.SetBuffer(null, 0, 0);
        }
    }
}
