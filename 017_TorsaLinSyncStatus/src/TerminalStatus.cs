/*
 * Holds one terminal's state as kept by TerminalManager: the sync point it is logged into and the
 * one before, its status, its login and receive times, the latest realtime data and a rolling
 * message sequence number. The CurrentLoginedTorsaLin setter keeps OldLoginedTorsaLin up to date.
 * The RealtimeData setter passes the previous sample into the new one so GPS status can carry
 * across updates.
 */
using TorsaLin.API.Protocols;
using TorsaLin.API.Protocols.Entitys;
using TorsaLin.Utilities;
using TorsaLin.Utilities.Protocol;
using System;
using System.Collections.Concurrent;
using System.Threading;
namespace TorsaLin.SyncStatus
{
    /// <summary>
    /// 终端登录状态。
    /// </summary>
    public class TerminalStatus
    {
        /// <summary>
        /// 终端的Code。
        /// <para>如果是国标则翻译成1123，如果是部标则翻译成19111。</para>
        /// </summary>
        public uint TerminalCode { get; set; }

       /// <summary>
       /// Written only through the property setter, so that the previous sync point is tracked.
       /// </summary>
       private SyncPoint _CurrentLoginedTorsaLin = null;
        /// <summary>
        /// 当前登录在的Com Point。
        /// </summary>
        public SyncPoint CurrentLoginedTorsaLin
        {
            get
            {
                return _CurrentLoginedTorsaLin;
            }
            set
            {
                //保存旧值。
                if (_CurrentLoginedTorsaLin != null) OldLoginedTorsaLin = _CurrentLoginedTorsaLin;
                // Only a non-null previous value is saved, so clearing to null keeps the old one:
                // setting A, then null, then B leaves OldLoginedTorsaLin as A.
                _CurrentLoginedTorsaLin = value;
            }
        }

        /// <summary>
        /// 原来登录的Com Point。
        /// </summary>
        public SyncPoint OldLoginedTorsaLin { get; protected set; }
        /// <summary>
        /// 流水号随机数。
        /// </summary>
        private int _SEQ = 0;
        /// <summary>
        /// 取得流水号。
        /// </summary>
        public byte SEQ
        {
            get
            {
                // Every read consumes a number: the counter goes 1, 2, … and the result cycles
                // through 1 to 15, so 15 gives 15 and 16 gives 1, never 0; the uint cast keeps the
                // result in that range after the int counter wraps.
                uint seq = (uint)Interlocked.Increment(ref _SEQ);
                return (byte)((seq - 1) % 15 + 1);
            }
        }
        /// <summary>
        /// 终端状态。（连接林状态）。
        /// </summary>
        public TerminalStatusEnum Status { get; set; }
        /// <summary>
        /// 活动命令集合。（可能9器不在状态同步器里，由于涉及指令集取消或重发，该为保护属性）。
        /// </summary>
        protected ConcurrentDictionary<byte, System.Collections.Generic.List<CommandEntity>> ActivedCommand { get; set; }
        private RealtimeUpEntity realtimeData;
        /// <summary>
        /// 实时数据。
        /// </summary>
        public RealtimeUpEntity RealtimeData
        {
            get { return realtimeData; }
            set
            {
                // On the first assignment the previous value passed in is null; assigning null
                // skips the merge and clears the stored data.
                if (value != null)
                {//2013-2-16：发现终端不管咋样，GPS状态在开关机或无gps信号后，会自动保留上次的GPSstatus
                    //即上次值为1， 这次打开开不开gps都返回1，如应答data10。
                    //将上次的10器带入这次的计算中，判断终端信号指示灯的状态1>0,或0<1，以确定语音播报时机。
                    value.FillLastGPSPosition(realtimeData, value);
                }
                realtimeData = value;
            }
        }
        /// <summary>
        /// 令牌。
        /// </summary>
        public object ToKen { get; set; }
        /// <summary>
        /// 最后的接收数据时间。（2013-2-22：此时间不是终端的时间，而是10器程序产生（由程序代表终端发送心跳时）
        /// <para>（也可能是实时数据的时间【终端的时间】）。</para>
        /// </summary>
        public DateTime LastReceiveTime { get; set; }
        /// <summary>
        /// 最后的登录时间。
        /// </summary>
        public DateTime LoginTime { get; set; }
        /// <summary>
        /// 最后收到或发送数据的ComPoint。
        /// </summary>
        public SyncPoint LastReceiveTorsaLin { get; set; }
    }
}
