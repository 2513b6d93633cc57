namespace TorsaLin.Utilities.Protocol
{
    public interface IBaseUdpProtocolEntityMethod
    {
        /// <summary>
        /// 通过字节解析成该对象  每一条协议一个单独类
        /// </summary>
        /// <param name="protocolData"></param>
        /// <param name="receiveDataLength"></param>
        /// <param name="offset"></param>
        /// <param name="messageObj"></param>
        BaseUdpProtocolEntity Decompose(byte[] protocolData, int receiveDataLength, int offset = 0, BaseUdpProtocolEntity messageObj = null);


        /// <summary>
        /// 转换成可发送的字节
        /// </summary>
        byte[] GetBuffer(BaseUdpProtocolEntity messageEntity);
    }

    /// <summary>
    /// 应用层数据处理
    /// </summary>
    public enum AFN : byte
    {
        /// <summary>
        /// 主站回答应答
        /// </summary>
        RESPOND = 0x00,
        /// <summary>
        /// 鉴权认证AFN=2 
        /// </summary>
        AUTHERTICATION = 0x02,
        /// <summary>
        /// 参数设置AFN=04
        /// </summary>
        PARAMETER_SETTINGS = 0x04,
        /// <summary>
        /// 控制命令AFN=5
        /// </summary>
        CONTROL = 0x05,
        /// <summary>
        /// 数据透传AFN=6
        /// </summary>
        PASSTHROUGH = 0x06,
        /// <summary>
        ///参数查询AFN=10
        /// </summary>
        PARAMETER_QUERY = 0x0A,
        /// <summary>
        /// 数据上报AFN=12
        /// </summary>
        REPORTED_DATA = 0x0C,
        /// <summary>
        /// 状态查询AFN=13
        /// </summary>
        STATUS_QUERY = 0x0D,
        /// <summary>
        /// 文件传输操作
        /// </summary>
        FILE_TRANSFER = 0x0F,
        /// <summary>
        /// 故障请求
        /// </summary>
        VEHICLE_FAULT = 0x20
    }

    /// <summary>
    /// FN 定义： 具体数据标识/缺省值/取值范围
    ///eg:AF N=01H FN=250；
    ///FN 1 2 3 4 5 6 7 8 9 10 11 12 13 14 15 16 
    /// </summary>
    public enum FN : ushort
    {
        /// <summary>
        /// 复位命令FN=1 方式1 
        /// </summary>
        F1 = 0x0001,
        /// <summary>
        /// 2
        /// </summary>
        F2 = 0x0002,
        /// <summary>
        /// 3
        /// </summary>
        F3 = 0x0004,
        /// <summary>
        /// 4
        /// </summary>
        F4 = 0x0008,
        /// <summary>
        /// 5
        /// </summary>
        F5 = 0x0010,
        /// <summary>
        /// 6
        /// </summary>
        F6 = 0x0020,
        /// <summary>
        /// 7
        /// </summary>
        F7 = 0x0040,
        /// <summary>
        /// 8
        /// </summary>
        F8 = 0x0080,
        /// <summary>
        /// 9 遥测终端应答命令 FN=9 方式2序列号、登录/心跳/退出类型
        /// </summary>
        F9 = 0x0101,
        /// <summary>
        /// 10
        /// </summary>
        F10 = 0x0102,
        /// <summary>
        /// 11
        /// </summary>
        F11 = 0x0104,
        /// <summary>
        /// 12
        /// </summary>
        F12 = 0x0108,
        /// <summary>
        /// 13
        /// </summary>
        F13 = 0x0110,
        /// <summary>
        /// 14
        /// </summary>
        F14 = 0x0120,
        /// <summary>
        /// 15
        /// </summary>
        F15 = 0x0140,
        /// <summary>
        /// 16
        /// </summary>
        F16 = 0x0180,
        /// <summary>
        /// 17:主站身份认证及加密标识
        /// </summary>
        F17 = 0x0201,
        /// <summary>
        /// 18:主站链路检测
        /// </summary>
        F18 = 0x0202,
        /// <summary>
        /// 19
        /// </summary>
        F19 = 0x0204,
        /// <summary>
        /// 20
        /// </summary>
        F20 = 0x0208,
        /// <summary>
        /// 21
        /// </summary>
        F21 = 0x0210,
        /// <summary>
        /// 22
        /// </summary>
        F22 = 0x0220,
        /// <summary>
        /// 23
        /// </summary>
        F23 = 0x0240,
        /// <summary>
        /// 24
        /// </summary>
        F24 = 0x0280,
        /// <summary>
        /// 25:遥测终端主动登录/退出:典型远程升级过程所涉及包括下述通讯内容如下:
        /// 1,终端向主站发起登录包,发送终端类型 SEQ PSW
        /// 2,主站收到后回发登录包，发送SEQ
        /// 3,终端每隔数秒向主站发送链路状态检测（ 交互状态） 包，发送包秒延时等待一个应答包（ 交互状态） 如果没有收到应答则重发三次
        /// 4,三次后发送登录包（ 参照1) 
        /// 5,每5分钟左右计算心跳周期发送心跳包
        /// 6,重复3) --6)过程
        /// 
        /// </summary>
        F25 = 0x0301,
        /// <summary>
        /// 26
        /// </summary>
        F26 = 0x0302,
        /// <summary>
        /// 27
        /// </summary>
        F27 = 0x0304,
        /// <summary>
        /// 28
        /// </summary>
        F28 = 0x0308,
        /// <summary>
        /// 29
        /// </summary>
        F29 = 0x0310,
        /// <summary>
        /// 30
        /// </summary>
        F30 = 0x0320,
        /// <summary>
        /// 31
        /// </summary>
        F31 = 0x0340,
        /// <summary>
        /// 32
        /// </summary>
        F32 = 0x0380,
        /// <summary>
        /// 33 ：遥测终端查询信息:
        ///      终端向后台索要信息。
        ///     1,类型 SEQ 类型
        /// 2,后台将响应数据返回该终端
        /// </summary>
        F33 = 0x0401
    }
}
