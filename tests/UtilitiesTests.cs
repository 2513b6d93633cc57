/*
 * Exercises xUnit checks on the utility routines: escaping of 0x7E/0x7D frame bytes, validation of
 * two frame formats, reading of shipped options, and restarting of finished tasks by
 * ThreadManager. Only the last test touches the shared ThreadManager singleton.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using TorsaLin.Utilities;
using TorsaLin.Utilities.Extension;
using Xunit;

namespace TorsaLin.Tests
{
    public class UtilitiesTests
    {
        [Fact]
        public void Frame7EEscapeAndDecapeRoundTrip()
        {
            byte[] frame = { 0x7E, 0x01, 0x7E, 0x7D, 0x02, 0x7E };
            byte[] escaped = frame.Escape();
            // Each inner 0x7E becomes 7D 02 and each 0x7D becomes 7D 01, while the outer 0x7E
            // markers stay as they are.
            Assert.Equal(new byte[] { 0x7E, 0x01, 0x7D, 0x02, 0x7D, 0x01, 0x02, 0x7E }, escaped);
            Assert.Equal(frame, escaped.Decape());
            // A trailing 0x7D with nothing after it cannot be decoded, so Decape returns null.
            Assert.Null(new byte[] { 0x01, 0x7D }.Decape());
        }

        [Fact]
        public void CheckApiTestsLengthAndXorSum()
        {
            // 7E, MSGSEQ 2 bytes, length (high bit: multi-packet) 2 bytes, phone length, phone, 2 bytes, body, sum, 7E
            byte[] body = { 0x11, 0x22, 0x33 };
            // XOR over the body only: 0x11 ^ 0x22 = 0x33, and 0x33 ^ 0x33 = 0x00, so sum is 0.
            byte sum = (byte)(0x11 ^ 0x22 ^ 0x33);
            // The length bytes 00 03 match the three-byte body.
            byte[] frame = { 0x7E, 0x07, 0x01, 0x00, 0x03, 0x01, 0xAA, 0x00, 0x00, 0x11, 0x22, 0x33, sum, 0x7E };
            Assert.True(frame.CheckApi());
            frame[frame.Length - 2] ^= 0xFF;
            Assert.False(frame.CheckApi());
            // Start and end markers with nothing between them are rejected.
            Assert.False(new byte[] { 0x7E, 0x7E }.CheckApi());
        }

        [Fact]
        public void Check68TestsMarkersLengthAndSum()
        {
            byte[] data = { 0x01, 0x02, 0x03 };
            // The 8 extra bytes are 68, two little-endian length copies, 68, the sum byte and 16.
            byte[] frame = new byte[data.Length + 8];
            frame[0] = 0x68;
            BitConverter.GetBytes((ushort)data.Length).CopyTo(frame, 1);
            BitConverter.GetBytes((ushort)data.Length).CopyTo(frame, 3);
            frame[5] = 0x68;
            data.CopyTo(frame, 6);
            // The sum is 1 + 2 + 3 = 6.
            frame[frame.Length - 2] = (byte)(data.Sum(b => b) % 0x100);
            frame[frame.Length - 1] = 0x16;
            Assert.True(frame.Check());
            // Changes data byte 0x02 to 0x09 without updating the sum, so the check fails.
            frame[7] = 0x09;
            Assert.False(frame.Check());
        }

        [Fact]
        public void CoreConfigReadsShippedOptions()
        {
            // 不用单例：其他测试会改单例上的刷新时间
            var config = new CoreConfig();
            Assert.NotNull(config.OptionConfig);
            Assert.Equal(new[] { "127.0.0.1" }, config.OptionConfig.IpAddress);
            Assert.Equal(new[] { 60001 }, config.OptionConfig.Port);
            Assert.Equal(100, config.MaxTerminalCount);
            Assert.Equal(60, config.OptionConfig.HistoryBufferRefresh);
        }

        [Fact]
        public void ThreadManagerRestartsStoppedTask()
        {
            int runs = 0;
            var task = new TaskEx(() => Interlocked.Increment(ref runs)) { ThreadName = "test", AutoReRun = true };
            task.Start();
            task.Wait();
            ThreadManager.Instance.Add(task);
            // Calls the private check loop directly, so the test does not wait for the singleton's
            // own timing.
            var doWork = typeof(ThreadManager).GetMethod("DoWork", BindingFlags.Instance | BindingFlags.NonPublic);
            var check = new Thread(() => doWork.Invoke(ThreadManager.Instance, null)) { IsBackground = true };
            check.Start();
            // 单例自己的检查线程也可能同时检查一次，所以至少重新运行一次
            SpinWait.SpinUntil(() => Volatile.Read(ref runs) >= 2, 5000);
            Assert.True(runs >= 2);
            Assert.Contains(task, ThreadManager.Instance.StopedTask);
        }
    }
}
