/*
 * Parses the AFN 32 key-press event. A key byte and a five-byte time are always read. Then, only
 * if more than 26 bytes of the unit remain, a ten-byte coordinate block and a 16-byte card field
 * are read. freeLen counts down from surplusDataLength as bytes are consumed, so the optional tail
 * is touched only when the unit is long enough for it. offset is advanced directly as each field
 * is read.
 */
using System.Collections.Generic;
using TorsaLin.Entities.UnitEntities;
using TorsaLin.Utilities.Protocol;
using System;
using TorsaLin.Protocol.Methods;
using TorsaLin.Utilities.Extension;

namespace TorsaLin.Entities.UnitEntities
{
    public class VehicleFaultEntityF4Method : IUnitMethod
    {
        private byte _AFN = 32;
        public byte AFN { get { return this._AFN; } set { _AFN = value; } }
        private ushort _FN = 8;
        public ushort FN { get { return this._FN; } set { this._FN = value; } }

        public byte[] GetBuffer(IUnitEntity entity)
        {
            var item = (VehicleFaultEntityF4)entity;
            List<byte> buffList = new List<byte>();
            buffList.AddRange(BitConverter.GetBytes(entity.FN));

            byte[] buff = buffList.ToArray();
            buffList.Clear();

            buffList = null;
            throw new NotImplementedException("没有实现方法,无法进行数据单元转换操作");
        }
        ConvertHelper convert = new ConvertHelper();
        public IUnitEntity Decompose(byte[] buff, ref int offset, int surplusDataLength, IUnitEntity entity = null)
        {
            VehicleFaultEntityF4 ety = null;
            if (entity == null)
            {
                ety = new VehicleFaultEntityF4();
            }
            else
            {
                ety = (VehicleFaultEntityF4)entity;
            }
            var curOffset = offset;
            var freeLen = surplusDataLength;
            ety.KeyPress = buff[offset];
            offset += 1;
            freeLen -= 1;
            // The time field is five bytes, as in the other fault units.
            ety.KeyActionTime = convert.ParsingDateTime(buff, offset);
            offset += 5;
            freeLen -= 5;
            // freeLen > 26 means at least 27 bytes are left, while the tail itself is 10 + 16 = 26
            // bytes. Example: surplusDataLength 33 leaves 27 after the first six bytes, so the
            // tail is read. With 32, 26 remain, the tail is skipped and offset stays just after
            // the time.
            if (freeLen > 26)
            {
                var coords = buff.ReadBytes(ref offset, 10);
                double latitude = 0.0, longitude = 0.0;
                // ReadCoords is asked for one coordinate starting at index 0 of the ten-byte copy.
                // If it returns none, both values stay 0.0, which passes the range check below.
                var coordxs = TorsaLin.Protocol.Methods.CoordConvert.ReadCoords(coords, 0, 1);
                if (coordxs.Count > 0)
                {
                    var coord = coordxs[0];
                    longitude = coord.Longitude;
                    latitude = coord.Latitude;
                }
                // Coordinates are stored only within ±180 longitude and ±90 latitude, and only
                // then is the card field read as uppercase hex. Otherwise the 16 card bytes are
                // skipped, so offset still ends past the whole tail.
                if (Math.Abs(longitude) <= 180 && Math.Abs(latitude) <= 90)
                {
                    ety.Longitude = longitude;
                    ety.Latitude = latitude;
                    ety.IcCard = BitConverter.ToString(buff.ReadBytes(ref offset, 16)).Replace("-", string.Empty);
                }
                else
                {
                    offset += 16;
                }
            }


            return ety;
        }

        public int Ver { get { return 20150206; } }

        private static string summary = "按钮事件上报,固件h004sFL3或更高版本支持";

        /// <summary>
        /// 摘要
        /// </summary>
        public string Summary
        {
            get { return VehicleFaultEntityF4Method.summary; }
        }
    }
}
