/*
 * Encodes and decodes a unit whose only content is its function code: GetBuffer emits just the
 * entity's FN bytes, and Decompose reads nothing from the buffer.
 */
using TorsaLin.Entities.UnitEntities;
using TorsaLin.Utilities.Protocol;
using System;
using System.Text;

namespace TorsaLin.Protocol.Methods
{
    public class ControlEntityF5Method : IUnitMethod
    {
        /// <summary>
        /// Default AFN, copied into the entity Decompose creates when none is passed in.
        /// </summary>
        private byte _afn = 5;
        public byte AFN
        {
            get
            {
                return this._afn;
            }
            set
            {
                this._afn = value;
            }
        }

        private ushort _fn = 16;
        public ushort FN
        {
            get
            {
                return this._fn;
            }
            set
            {
                this._fn = value;
            }
        }

        public int Ver
        {
            get { return 0; }
        }

        private static string summary = string.Empty;
        public string Summary
        {
            get
            {
                return summary;
            }
        }

        /// <summary>
        /// Writes only the given entity's FN, in the machine's byte order via BitConverter; this
        /// class's own FN field is not used here.
        /// </summary>
        public byte[] GetBuffer(IUnitEntity entity)
        {
            return BitConverter.GetBytes(entity.FN);
        }

        /// <summary>
        /// Leaves offset unchanged and never returns null; a passed-in entity must be a
        /// BaseFNEntity or the cast throws.
        /// </summary>
        public IUnitEntity Decompose(byte[] buff, ref int offset, int surplusDataLength, IUnitEntity entity = null)
        {
            BaseFNEntity fnObj = null;
            if (entity == null) {
                fnObj = new BaseFNEntity() {
                    FN = this.FN,
                    AFN = this.AFN,
                };
            }
            else {
                fnObj = (BaseFNEntity)entity;
            }
            return fnObj;
        }
    }
}
