using System;

namespace TorsaLin.Forward
{
    /// <summary>
    /// 协议转换器
    /// </summary>
    public interface IForwardDBConvert : IForwardTarget
    {
        /// <summary>
        /// 协议版本
        /// </summary>
        double Ver { get; }

        /// <summary>
        /// 协议简介
        /// </summary>
        String Summary { get; }

        /// <summary>
        /// 将数据库中的数据转换为 目标数据库所用的类型
        /// </summary>
        /// <param name="sourceData">转换后的数据</param>
        /// <returns>返回转换后的字节序列</returns>
        byte[] ConvertForward(BaseForwardProtocol sourceData);

        /// <summary>
        /// 拆包
        /// </summary>
        /// <param name="message"></param>
        /// <param name="offset"> 返回解析时消耗的总字节数</param>
        /// <returns></returns>
        BaseForwardProtocol Decompose(byte[] message, ref int offset);
    }
}
