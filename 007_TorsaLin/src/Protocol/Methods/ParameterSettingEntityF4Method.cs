/*
 * Encodes and decodes a polygon area as a coordinate type and a list of points. Both directions
 * share one header byte: bit 7 holds the coordinate type and the low seven bits hold the point
 * count. The header is followed by each point's longitude and latitude converted by
 * uintEx.DoubleToBin. Decompose splits the header, passes the position after it and the count to
 * CoordConvert.ReadCoords, stores the result as Coords and advances offset by 10 bytes per point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TorsaLin.Utilities.Extension;
using TorsaLin.Utilities.Protocol;
using TorsaLin.Entities.UnitEntities;

namespace TorsaLin.Protocol.Methods
{
    /// <summary>
    /// 设置多边形区域坐标。
    /// </summary>
    public class ParameterSettingEntityF4Method : IUnitMethod
    {
        #region IUnitMethod 成员
        private byte _afn = 0x04;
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

        private ushort _fn = 0x0008;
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
            ParameterEntityF4 coreEntity = (ParameterEntityF4)entity;
            List<Byte> buff = new List<Byte>();
            buff.AddRange(BitConverter.GetBytes(entity.FN));

            Int32 coordinateType = coreEntity.CoordinateType;
            // A null Coords counts as zero points, so only the header byte follows the FN.
            Int32 temp = coreEntity.Coords != null ? coreEntity.Coords.Length : 0;
            // Only types 0 and 1 are merged into the header. Any other value leaves bit 7 clear,
            // and Decompose reads that back as type 0.
            if (coordinateType == 0 || coordinateType == 1)
            {
                // The shift binds tighter than &, so type 1 gives (1 << 7) & 0xF0 = 0x80, and with
                // 3 points the header becomes 0x83. The count must stay below 128 to leave bit 7
                // for the type.
                temp = temp | (coordinateType << 7 & 0xF0);
            }
            buff.Add((Byte)temp);
            if (coreEntity.Coords != null && coreEntity.Coords.Length > 0)
            {
                foreach (var coordinate in coreEntity.Coords)
                {
                    Byte[] buffLongitude = uintEx.DoubleToBin(coordinate.Longitude);
                    buff.AddRange(buffLongitude);
                    Byte[] buffLatitude = uintEx.DoubleToBin(coordinate.Latitude);
                    buff.AddRange(buffLatitude);
                }
            }
            Byte[] result = buff.ToArray();
            buff.Clear();
            return result;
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
            ParameterEntityF4 coreEntity;
            if (entity == null)
            {
                coreEntity = new ParameterEntityF4() { AFN = this.AFN, FN = this.FN };
            }
            else
                coreEntity = (ParameterEntityF4)entity;
            // Example: header 0x83 yields CoordinateType 1 and a count of 3. Offset then moves 30
            // bytes past the header.
            Byte orLength = buff[offset];
            offset = offset + 1;
            coreEntity.CoordinateType = orLength >> 7;
            Byte length = (Byte)(orLength & 0x7F);
            Int32 tempOffset = offset;
            // A zero count skips ReadCoords and yields an empty Coords array.
            List<Coordinate> coordinates = length == 0 ? new List<Coordinate>() : CoordConvert.ReadCoords(buff, tempOffset, length);
            offset = offset + length * 10;
            coreEntity.Coords = coordinates.ToArray();
            coordinates.Clear();
            return coreEntity;
        }
        #endregion
    }
}
