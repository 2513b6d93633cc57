/*
 * Adds the header values shared by the message classes, namely command unit, serial number,
 * encryption mode and data length, on top of BaseForwardProtocol, and sets TargetDBType to 2. None
 * of these properties carries a TargetProperty, so they stay outside the body layouts that the
 * subclasses declare.
 */
namespace TorsaLin.Forward.Protocols.SH
{
    using System;

    using Caching;

    using DBEntity;

    /// <summary>
    /// 协议基类
    /// </summary>
    public class SHBaseForwardProtocol : BaseForwardProtocol
    {
        /// <summary>
        /// 命令单元
        /// </summary>
        private ForwardCmdUnit cmdUnit;

        /// <summary>
        /// 流水号
        /// </summary>
        private UInt16 serialNumber;

        /// <summary>
        /// 加密方式
        /// </summary>
        private Byte encryptionMode;

        /// <summary>
        /// 数据长度
        /// </summary>
        private UInt16 length;

        /// <summary>
        /// 初始化<see cref="SHBaseForwardProtocol"/>类的新实例。
        /// </summary>
        public SHBaseForwardProtocol()
        {
            // Base constructors run before derived ones, so TargetDBType is already 2 when a
            // message constructor sets MessageType, CmdUnit, Ver and Summary.
            this.TargetDBType = 2;
        }

        /// <summary>
        /// 命令单元
        /// </summary>
        public ForwardCmdUnit CmdUnit
        {
            get
            {
                // CmdUnit stays null unless a subclass or caller assigns it; SerialNumber,
                // EncryptionMode and Length default to 0.
                return this.cmdUnit;
            }

            set
            {
                this.cmdUnit = value;
            }
        }

        /// <summary>
        /// 流水号
        /// </summary>
        public UInt16 SerialNumber
        {
            get
            {
                return this.serialNumber;
            }

            set
            {
                this.serialNumber = value;
            }
        }

        /// <summary>
        /// 加密方式
        /// </summary>
        public Byte EncryptionMode
        {
            get
            {
                return this.encryptionMode;
            }

            set
            {
                this.encryptionMode = value;
            }
        }

        /// <summary>
        /// 数据长度
        /// </summary>
        public UInt16 Length
        {
            get
            {
                return this.length;
            }

            set
            {
                this.length = value;
            }
        }
    }
}
