/*
 * Finds converter classes by reflection and indexes them by command byte and optional child
 * command, so incoming messages can be mapped to a converter. RefreshConvert runs from the
 * constructor and fills two maps: cmdCaches, which records each command and its child commands,
 * and ConvertDictionary, which maps a long key to a converter instance. GetConvertKey rebuilds the
 * same key from raw message bytes, and GetParse then looks that key up. Entity conversion is
 * delegated to ShConvert.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using TorsaLin.Forward.Caching;
using TorsaLin.Forward.DBEntity;
using TorsaLin.Forward.Protocols.SH.Entities;

namespace TorsaLin.Forward.Protocols.SH
{
    /// <summary>
    /// 插件实现
    /// </summary>
    public class ForwardProtocolPlugin : IForwardProtocolPlugin, IForwardTarget
    {
        public ForwardProtocolPlugin()
        {
            RefreshConvert();
        }

        /// <summary>
        /// 刷新转换类型
        /// </summary>
        public void RefreshConvert()
        {
            // Only cmdCaches is cleared here. ConvertDictionary is filled with TryAdd, so a key
            // that is already present keeps its first converter across refreshes.
            cmdCaches.Clear();
            var allConvert = GetType().Assembly.GetTypes();
            var baseType = typeof (SHBaseForwardDBConvert);
            foreach (var t in allConvert)
            {
                // This matches direct subclasses of SHBaseForwardDBConvert only; a class derived
                // from such a subclass is skipped. Each match needs a parameterless constructor
                // for Activator.CreateInstance.
                if (t.BaseType == baseType)
                {
                    var instance = Activator.CreateInstance(t) as SHBaseForwardDBConvert;
                    var cmd = (byte) instance.MessageType;
                    ParseCacheItem parseCacheItem = null;
                    // Gets or creates the per-command entry, so that converters sharing a command
                    // byte add their children to one shared entry.
                    if (!cmdCaches.ContainsKey(cmd))
                    {
                        var cmdItem = new ParseCacheItem() {Cmd = cmd};
                        if (cmdCaches.TryAdd(cmd, cmdItem))
                        {
                            parseCacheItem = cmdItem;
                        }
                    }
                    else
                    {
                        cmdCaches.TryGetValue(cmd, out parseCacheItem);
                    }
                    long key;
                    if (instance is IChildForward)
                    {
                        var childForward = ((IChildForward) instance);
                        // On a little-endian host, the message type becomes the low byte and the
                        // child command the high byte. For example, type 0x02 with child 0x03
                        // gives 0x0302, which is 770. ParseCmdKey.Key builds the same value.
                        key =
                            BitConverter.ToUInt16(
                                new[] {(byte) instance.MessageType, childForward.ChildCmd},
                                0);
                        // Dictionary.Add throws if two converters register the same child command
                        // under the same command.
                        parseCacheItem.Childs.Add(childForward.ChildCmd,
                            new ParseCmdKey() {ChildCmd = childForward.ChildCmd, Cmd = cmd});
                    }
                    else
                    {
                        // A converter without child commands is keyed by its message type alone,
                        // so 0x07 becomes 7.
                        key = instance.MessageType;
                    }
                    ConvertDictionary.TryAdd(key, (IForwardDBConvert)instance);
                }
            }


            // Creates the node sender only while targetNodeSend is null, so calling refresh again
            // keeps an existing or externally assigned sender.
            LazyInitializer.EnsureInitialized(ref targetNodeSend, () =>
            {
                targetNodeSend = new ShTargetNodeLogic(null) { ParsePlugin = this };
                return targetNodeSend;
            });
        }

        /// <summary>
        /// 当前使用的协议版本
        /// </summary>
        public double Ver { get { return 0.4; } }

        /// <summary>
        /// 系统 协议解析器 字典
        /// </summary>
        public ConcurrentDictionary<long, IForwardDBConvert> ConvertDictionary
        {
            get { return convertDictionary; }
        }

        /// <summary>
        /// 据消息类型和附加数据得到一个数据存储对象
        /// </summary>
        /// <param name="MessageType">消息类型</param>
        /// <param name="Append">附加数据</param>
        /// <returns>有的话返回缓存数据 没有返回空</returns>
        public IForwardDBConvert GetParse(long MessageType, long Append = -1)
        {
            IForwardDBConvert parseConvert;
            // Append is not used. When the key is absent, TryGetValue leaves parseConvert null,
            // and null is returned.
            convertDictionary.TryGetValue(MessageType, out parseConvert);
            return parseConvert;
        }

        /// <summary>
        /// 获取POST data的解析ID KEY
        /// </summary>
        /// <param name="message">消息体</param>
        /// <returns>解析数据 缓存的ID值</returns>
        /// <exception cref="NullReferenceException"></exception>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        /// <exception cref="IndexOutOfRangeException">数据体位最少需要6个字节 指定命令字,子命令</exception>
        public long GetConvertKey(byte[] message)
        {
            if (message.Length < 6)
            {
                throw new IndexOutOfRangeException(
                    "数据体最少需要6字节");
            }
            // Byte 3 of the message is taken as the command.
            var cmd = message[3];
            ParseCacheItem parseCache;
            if (cmdCaches.TryGetValue(cmd, out parseCache))
            {
                if (parseCache.Childs.Count > 0)
                {
                    // Byte 27 is read only for commands that have children. The length check above
                    // only guarantees 6 bytes, so a message shorter than 28 bytes fails here with
                    // IndexOutOfRangeException.
                    var childCmd = message[27];
                    ParseCmdKey childResult = null;
                    if (parseCache.Childs.TryGetValue(childCmd, out childResult))
                    {
                        // Returns the key in the same form RefreshConvert stored. For example,
                        // command 0x01 with child 0x01 gives 0x0101, which is 257.
                        return childResult.Key;
                    }
                    throw new KeyNotFoundException(string.Format("没的找对对应命令字:0x{0},子命令:0x{1}",
                        cmd.ToString("X2"),
                     childCmd.ToString("X2")));
                }
                // A command without children maps to its own byte value, matching the plain
                // MessageType key.
                return cmd;
            }
            // A command byte that no converter registered raises KeyNotFoundException rather than
            // returning a default key.
            throw new KeyNotFoundException(string.Format("没的找对对应命令字:0x{0}",
                      cmd.ToString("X2")));
        }

        /// <summary>
        /// 转换平台实体
        /// </summary>
        /// <param name="data">遥测数据实体</param>
        /// <returns>协议实体类型</returns>
        public List<OTAForwardData> TargetEntityConvert(ForwardData data)
        {
            // Passes this plugin along so ShConvert can reach ProtocolSerial and
            // DbcValueCheckerParse.
            return shConvert.TargetEntityConvert(this, data);
        }

        /// <summary>
        /// 目标数据库类型 IOT or DISTRIBUTION
        /// </summary>
        public int TargetDBType { get { return 2; } }

        /// <summary>
        /// 插件目标数据 发送接口
        /// </summary>
        public ITargetNodeLogic TargetNodeSend
        {
            get
            {
                return targetNodeSend;
            }
            set { targetNodeSend = value; }
        }

        private ITargetNodeLogic targetNodeSend;


        /// <summary>
        /// DBC VALUE 值 检查器 协议解析器
        /// </summary>
        public ConcurrentDictionary<string, IProtocolRange> DbcValueCheckerParse
        {
            get { return dbcValueCheckerParse; }
            set { dbcValueCheckerParse = value; }
        }

        private ConcurrentDictionary<string, IProtocolRange> dbcValueCheckerParse;

        /// <summary>
        /// Computes the key lazily on first read and caches it in the nullable field, which assumes
        /// Cmd and ChildCmd are not changed after that first read.
        /// </summary>
        internal class ParseCmdKey
        {
            private long? key;

            /// <summary>
            /// 命令字
            /// </summary>
            public byte Cmd { get; internal set; }

            /// <summary>
            /// 子命令字
            /// </summary>
            public byte? ChildCmd { get; internal set; }

            public long Key
            {
                get
                {
                    if (!key.HasValue)
                    {
                        // A null ChildCmd becomes 0. On a little-endian host the key then equals
                        // Cmd, the same value as the plain command key.
                        key =
                            BitConverter.ToUInt16(new[] {Cmd, ChildCmd ?? (byte) 0}, 0);
                    }
                    return key.Value;
                }
            }
        }

        internal class ParseCacheItem
        {
            /// <summary>
            /// 命令字
            /// </summary>
            public byte Cmd { get; set; }

            /// <summary>
            /// 具有的子命令
            /// </summary>
            public Dictionary<byte, ParseCmdKey> Childs
            {
                get { return childs; }
                set { childs = value; }
            }

            private Dictionary<byte, ParseCmdKey> childs = new Dictionary<byte, ParseCmdKey>();
        }

        /// <summary>
        /// Keyed by the command byte; each entry lists that command's child commands.
        /// </summary>
        private ConcurrentDictionary<byte, ParseCacheItem> cmdCaches = new ConcurrentDictionary<byte, ParseCacheItem>();

        private ConcurrentDictionary<long, IForwardDBConvert> convertDictionary =
            new ConcurrentDictionary<long, IForwardDBConvert>();

        private ShConvert shConvert=new ShConvert();
        /// <summary>
        /// The Ota converters use ProtocolSerial as the key into ConfigCaching's protocol
        /// configurations.
        /// </summary>
        private long protocolSerial;

        /// <summary>
        /// 协议流水号
        /// </summary>
        public long ProtocolSerial
        {
            get { return protocolSerial; }
            set { protocolSerial = value; }
        }
    }
}
