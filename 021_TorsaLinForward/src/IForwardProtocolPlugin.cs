using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
namespace TorsaLin.Forward
{
    /// <summary>
    /// 多转发协议
    ///  
    /// </summary>

    public interface IForwardProtocolPlugin : IForwardTarget
    {
        /** <summary>
         * NOTE: 同一个类型的转换对象有且仅有一个 类型转换的匹配KEY是目标数据库类型
         * </summary>
         */
        /// <summary>
        /// 刷新 转换器类型
        /// </summary>     
        void RefreshConvert();

        /// <summary>
        /// 协议和扩展版本
        /// 协议版本
        /// 由小数点分为两部分
        /// 1.整数部分（协议）
        /// 2. 小数部分（协议扩展）
        /// 同一个协议版本 不同的扩展部分
        /// 各个 转发协议版本不一样
        /// 由各个IForwardDBConvert插件中 Ver定义
        /// 1 目标数据库类型 转换为 对应的 协议 ， 并一对一获得其协议版本
        /// 2 目标插件运行时所提供的协议版本有且仅有一个
        /// </summary>
        double Ver { get; }

        /// <summary>
        /// 协议解析类型定义
        /// </summary>
        ConcurrentDictionary<long, IForwardDBConvert> ConvertDictionary { get; }
        /// <summary>
        /// 转换实用的解析对象 一个数据库类型只有一个定义与之对应
        /// </summary>
        /// <param name="MessageType"></param>
        /// <returns></returns>
          IForwardDBConvert GetParse(long MessageType, long Append= -1);

        /// <summary>
        /// 从消息队列从获得一个int 长度的数据
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
          long GetConvertKey(byte[] message);

          List<OTAForwardData> TargetEntityConvert(ForwardData data);

          ITargetNodeLogic TargetNodeSend
          { get; set; }

          /// <summary>
          /// 协议序列号
          /// </summary>
          long ProtocolSerial
          {
              get;
              set;
          }

          /// <summary>
          /// 车辆 遥测数据检查 并返回检查 后的结果 保证符合协议规则
          /// </summary>
          ConcurrentDictionary<String, IProtocolRange> DbcValueCheckerParse
          { get; set; }


    }
}
