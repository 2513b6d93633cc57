/*
 * Encodes and decodes a control command whose payload is only its FN. GetBuffer returns
 * BitConverter's bytes for the entity's FN. Decompose reads nothing and leaves offset as it was.
 * Decompose returns the supplied entity cast to BaseFNEntity, or a new BaseFNEntity carrying this
 * method's current FN and AFN.
 */
using System;
using System.Text;
using TorsaLin.Utilities.Protocol;
using TorsaLin.Entities.UnitEntities;

namespace TorsaLin.Protocol.Methods
{
    /// <summary>
    /// 校准 RTC 时钟。
    /// </summary>
    public class ControlEntityF3Method : IUnitMethod
    {
        #region IUnitMethod 成员
        private byte _afn = 0x05;
        /// <summary>
        /// AFN
        /// </summary>
        public byte AFN
        {
            get
            {
                return _afn;
            }
            set
            {
                _afn = value;
            }
        }

        /// <summary>
        /// FN defaults to 0x0004. Entities that Decompose creates copy whatever value this property
        /// holds at that moment.
        /// </summary>
        private ushort _fn = 0x0004;
        /// <summary>
        /// FN
        /// </summary>
        public ushort FN
        {
            get
            {
                return _fn;
            }
            set
            {
                _fn = value;
            }
        }

        private static String summary = String.Empty;
        /// <summary>
        /// 版本
        /// </summary>
        public Int32 Ver
        {
            get { return 0; }
        }

        /// <summary>
        /// 摘要
        /// </summary>
        public String Summary
        {
            get { return summary; }
        }

        /// <summary>
        /// 组实体信息。
        /// </summary>
        /// <param name="entity">实体。</param>
        /// <returns>实体对应的二进制数据。</returns>
        public Byte[] GetBuffer(IUnitEntity entity)
        {
            // Nothing follows the FN. The entity's FN is used, not this method's property.
            return BitConverter.GetBytes(entity.FN);
        }

        /// <summary>
        /// 将数据流拆分成实体对象。
        /// </summary>
        /// <param name="buff">二进制数据流。</param>
        /// <param name="offset">数据流偏移量。</param>
        /// <param name="surplusDataLength">剩余数据长度。</param>
        /// <param name="entity">实体对象。</param>
        /// <returns>拆分完成的实体对象。</returns>
        public IUnitEntity Decompose(Byte[] buff, ref Int32 offset, Int32 surplusDataLength, IUnitEntity entity = null)
        {
            BaseFNEntity coreEntity;
            // A supplied entity of any other type than BaseFNEntity makes the cast throw
            // InvalidCastException.
            if (entity == null)
                coreEntity = new BaseFNEntity() { FN = this.FN ,AFN= this.AFN };
            else
                coreEntity = (BaseFNEntity)entity;
            return coreEntity;
        }
        #endregion
    }
}
