/*
 * Handles the AFN 0x02, FN 2 unit, which carries no payload. GetBuffer writes only the entity's FN
 * as two bytes in host byte order. Decompose consumes no bytes and leaves offset unchanged. It
 * returns the caller's entity cast to BaseFNEntity, or a new one built from this instance's AFN
 * and FN.
 */
using System.Text;
using TorsaLin.Entities.UnitEntities;
using System;
using System.Security.Cryptography;
using TorsaLin.Utilities.Protocol;
using TorsaLin.Utilities.Extension;

namespace TorsaLin.Protocol.Methods
{
    public class AuthenticateEntityF2Method : IUnitMethod
    {
        private byte _afn = 0x02;
        public byte AFN { get { return this._afn; } set { _afn = value; } }
        private ushort _fn = 2;
        public ushort FN { get { return this._fn; } set { this._fn = value; } }
        public int Ver { get { return 0; } }

        private static string summary = string.Empty;

        public byte[] GetBuffer(IUnitEntity entity)
        {
            // The FN comes from the entity argument, so a mismatched entity writes its own code
            // rather than 2.
            return BitConverter.GetBytes(entity.FN);
        }


        /// <summary>
        /// 摘要
        /// </summary>
        public string Summary
        {
            get { return AuthenticateEntityF2Method.summary; }
        }



        public IUnitEntity Decompose(byte[] buff, ref int offset, int surplusDataLength, IUnitEntity entity = null)
        {
            BaseFNEntity result = null;
            if (entity == null)
            {
                // Taking AFN and FN from the properties means any value set on this instance flows
                // into the new entity.
                result = new BaseFNEntity()
                {
                    FN = this.FN,
                    AFN = this.AFN,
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
