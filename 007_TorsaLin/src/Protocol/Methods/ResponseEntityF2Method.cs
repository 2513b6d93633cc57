/*
 * Handles the AFN 0, FN 2 unit, which carries no payload. GetBuffer emits just the two FN bytes of
 * the entity passed in. Decompose consumes no bytes and leaves offset unchanged. It returns either
 * the caller's entity or a new BaseFNEntity with FN 2 and AFN 0.
 */
using TorsaLin.Entities.UnitEntities;
using System;
using System.Text;
using TorsaLin.Utilities.Protocol;

namespace TorsaLin.Protocol.Methods
{
    public class ResponseEntityF2Method : IUnitMethod
    {

        private byte _afn = 0x00;
        public byte AFN { get { return this._afn; } set { _afn = value; } }
        private ushort _fn = 2;
        public ushort FN { get { return this._fn; } set { this._fn = value; } }

        public int Ver { get { return 0; } }

        private static string summary = string.Empty;

        /// <summary>
        /// 摘要
        /// </summary>
        public string Summary
        {
            get { return ResponseEntityF2Method.summary; }
        }



        public byte[] GetBuffer(IUnitEntity entity)
        {
            // The FN written is whatever the entity holds, not necessarily 2.
            return BitConverter.GetBytes(entity.FN);
        }

        public IUnitEntity Decompose(byte[] buff, ref int offset, int surplusDataLength, IUnitEntity entity = null)
        {
            BaseFNEntity result=null;
            if (entity == null)
            {
                // These fixed values ignore the AFN and FN properties, so setting them on this
                // instance changes only what the properties report.
                result = new BaseFNEntity() 
                {
                    FN = 2,
                    AFN = 0
                };
            }
            else
            {
                result = (BaseFNEntity)entity;
            }
            return result;
        }
    }
}
