/*
 * Define the two halves of a CAN command exchange over the terminal protocol. ChargeCanCmd is the
 * downlink request (AFN 0x41, FN 1) and ChargeCanCmdRet is the uplink reply (AFN 0x41, FN 2). Both
 * constructors stamp the function code, the function-number list and TravelTime. The remaining
 * fields are plain values that Newtonsoft.Json writes under the Chinese keys in their JsonProperty
 * attributes. A reply is tied to its command only through an equal CommandSequenceNumber.
 */
using System;
using System.Collections.Generic;
using TorsaLin.Utilities.Protocol;
using Newtonsoft.Json;

namespace TorsaLin.Entities.ProtocolEntity
{
    public class ChargeCanCmd :TerminalBaseProtocolEntity
    {
        public ChargeCanCmd()
        {
            // Sets the function code and a one-element Fns list holding FN 1, so callers never set
            // these by hand. TravelTime takes the local DateTime.Now when the object is constructed.
            Afn = 0x41;
            Fns = new List<Fn> { Fn.F1 };
            TravelTime = DateTime.Now;
        }

        private UInt32 _commandSequenceNumber;
        /// <summary>
        /// 命令序号 
        /// </summary>
        [JsonProperty(PropertyName = "命令序号")]
        public UInt32 CommandSequenceNumber
        {
            get => _commandSequenceNumber;
            set => _commandSequenceNumber = value;
        }

        private UInt32 _commandID;
        /// <summary>
        /// 命令ID 
        /// </summary>
        [JsonProperty(PropertyName = "命令ID")]
        public UInt32 CommandID
        {
            get => _commandID;
            set => _commandID = value;
        }

        private Byte _commandChannel;
        /// <summary>
        /// 命令通道 
        /// </summary>
        [JsonProperty(PropertyName = "命令通道")]
        public Byte CommandChannel
        {
            get => _commandChannel;
            set => _commandChannel = value;
        }

        /// <summary>
        /// Nothing here derives CommandLength from CommandData.Length or checks the two against
        /// each other. As a Byte it can hold at most 255.
        /// </summary>
        private Byte _commandLength;
        /// <summary>
        /// 命令长度 
        /// </summary>
        [JsonProperty(PropertyName = "命令长度")]
        public Byte CommandLength
        {
            get => _commandLength;
            set => _commandLength = value;
        }

        /// <summary>
        /// Null until assigned. The setter stores the caller's array reference, so later changes to
        /// that array show through this property.
        /// </summary>
        private Byte[] _commandData;
        /// <summary>
        /// 命令数据 
        /// </summary>
        [JsonProperty(PropertyName = "命令数据")]
        public Byte[] CommandData
        {
            get => _commandData;
            set => _commandData = value;
        }

        private Byte _sendTimes;
        /// <summary>
        /// 发送次数 
        /// </summary>
        [JsonProperty(PropertyName = "发送次数")]
        public Byte SendTimes
        {
            get => _sendTimes;
            set => _sendTimes = value;
        }

        /// <summary>
        /// UInt16, so 0 to 65535, and ResponseDelay and ResponseTimeout share that range; no unit
        /// is fixed here.
        /// </summary>
        private UInt16 _transmissionInterval;
        /// <summary>
        /// 发送间隔 
        /// </summary>
        [JsonProperty(PropertyName = "发送间隔")]
        public UInt16 TransmissionInterval
        {
            get => _transmissionInterval;
            set => _transmissionInterval = value;
        }

        /// <summary>
        /// Has the same UInt32 type and JSON key as ChargeCanCmdRet.ResponseID.
        /// </summary>
        private UInt32 _responseID;
        /// <summary>
        /// 应答ID 
        /// </summary>
        [JsonProperty(PropertyName = "应答ID")]
        public UInt32 ResponseID
        {
            get => _responseID;
            set => _responseID = value;
        }

        private UInt16 _responseDelay;
        /// <summary>
        /// 应答延时 
        /// </summary>
        [JsonProperty(PropertyName = "应答延时")]
        public UInt16 ResponseDelay
        {
            get => _responseDelay;
            set => _responseDelay = value;
        }

        private UInt16 _responseTimeout;
        /// <summary>
        /// 应答超时 
        /// </summary>
        [JsonProperty(PropertyName = "应答超时")]
        public UInt16 ResponseTimeout
        {
            get => _responseTimeout;
            set => _responseTimeout = value;
        }
        /// <summary>
        /// Summary and Ver are get-only expressions with no JsonProperty attribute, and they return
        /// the same constants for every instance.
        /// </summary>
        public string Summary => "命令下发数据包（AFN=0x41，FN=0x01，下行）";

        public double Ver => 20160107;
    }

    public class ChargeCanCmdRet :TerminalBaseProtocolEntity
    {
        public ChargeCanCmdRet()
        {
            Afn = 0x41;
            // Same AFN as the command but FN 2. TravelTime again records when this reply object is
            // built.
            Fns = new List<Fn> { Fn.F2 };
            TravelTime = DateTime.Now;
        }

        private UInt32 _commandSequenceNumber;
        /// <summary>
        /// 命令序号 
        /// </summary>
        [JsonProperty(PropertyName = "命令序号")]
        public UInt32 CommandSequenceNumber
        {
            // Pair a reply with its command by comparing this value with
            // ChargeCanCmd.CommandSequenceNumber; both are UInt32 under the same JSON key.
            get => _commandSequenceNumber;
            set => _commandSequenceNumber = value;
        }

        private Byte _implementationResults;
        /// <summary>
        /// 执行结果 
        /// </summary>
        [JsonProperty(PropertyName = "执行结果")]
        public Byte ImplementationResults
        {
            get => _implementationResults;
            set => _implementationResults = value;
        }

        private UInt32 _responseID;
        /// <summary>
        /// 应答ID 
        /// </summary>
        [JsonProperty(PropertyName = "应答ID")]
        public UInt32 ResponseID
        {
            get => _responseID;
            set => _responseID = value;
        }

        /// <summary>
        /// Like CommandLength, ResponseLength is a Byte kept apart from ResponseData, with no check
        /// that it equals ResponseData.Length.
        /// </summary>
        private Byte _responseLength;
        /// <summary>
        /// 应答长度 
        /// </summary>
        [JsonProperty(PropertyName = "应答长度")]
        public Byte ResponseLength
        {
            get => _responseLength;
            set => _responseLength = value;
        }

        private Byte[] _responseData;
        /// <summary>
        /// 应答数据 
        /// </summary>
        [JsonProperty(PropertyName = "应答数据")]
        public Byte[] ResponseData
        {
            get => _responseData;
            set => _responseData = value;
        }
        public string Summary => "命令应答数据包（AFN=0x41，FN=0x02，上行）";

        public double Ver => 20160107;
    }
}
