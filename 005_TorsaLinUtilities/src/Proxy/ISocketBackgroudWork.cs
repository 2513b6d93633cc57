/*
 * Worker contract for a socket. BeginWork takes an untyped state object, matching thread-start and
 * thread-pool callback signatures, and CurrentSocket exposes the socket being served.
 */
using System;
using System.Net.Sockets;

namespace TorsaLin.Utilities.Proxy
{
    /// <summary>
    /// Socket工作对象
    /// </summary>
    public interface ISocketBackgroudWork
    {
        /// <summary>
        /// 开始工作
        /// </summary>
        /// <param name="state"></param>
        void BeginWork(Object state);

        Socket CurrentSocket { get; }
    }
}
