/*
 * Decodes fixed-layout fields of device frames into entity properties or return values. Most
 * fields are packed BCD digits, one decimal digit per nibble, often with sign bits. Each decoder
 * reads at fixed positions from the start of its array, or from an index the caller gives, and
 * builds the number or date text with shifts and masks. It then assigns the result to the entity
 * passed in. The date decoders use StringEdit to pad fields to two digits, and GetGPSInfor uses
 * ConvertDegree to turn minutes into degrees. Anglog moves the caller's index past what it reads,
 * so repeated calls walk a run of typed values.
 */
using System;
using System.Collections.Generic;

namespace TorsaLin.Protocol.Methods
{
    /// <summary>
    /// 数据转换辅助类
    /// </summary>
    public class ConvertHelper
    {
        /// <summary>
        /// Reads three axes from bytes 0-5, two bytes per axis. Bit 7 of the first byte is the
        /// sign, bits 4-6 are the integer digit, and the remaining three nibbles are the decimal
        /// places; these are joined as text and then parsed. For example, 0x91 0x23 gives "1.123",
        /// which is negated to -1.123 because bit 7 is set. The array needs at least six bytes.
        /// </summary>
        public void Accelerometer(byte[] message, ref TorsaLin.Entities.UnitEntities.RealtimeUpDataEntityF10 obj)
        {
            string strValue = "";
            //x,y,z加速度
            strValue = Convert.ToString((message[0] & 0x70) >> 4) + "." + Convert.ToString(message[0] & 0x0F) + Convert.ToString((message[1] & 0xF0) >> 4) + Convert.ToString(message[1] & 0x0F);
            // Shifting a byte right by 7 leaves only its top bit, so this tests the sign bit; a
            // set bit negates the parsed value.
            if (message[0] >> 7 == 1)
            {
                obj.AccelerometerX = (-1) * decimal.Parse(strValue);
            }
            else
            {

                obj.AccelerometerX = decimal.Parse(strValue);
            }

            strValue = Convert.ToString((message[2] & 0x70) >> 4) + "." + Convert.ToString(message[2] & 0x0F) + Convert.ToString((message[3] & 0xF0) >> 4) + Convert.ToString(message[3] & 0x0F);

            if (message[2] >> 7 == 1)
            {
                obj.AccelerometerY = (-1) * decimal.Parse(strValue);
            }
            else
            {

                obj.AccelerometerY = decimal.Parse(strValue);
            }

            strValue = Convert.ToString((message[4] & 0x70) >> 4) + "." + Convert.ToString(message[4] & 0x0F) + Convert.ToString((message[5] & 0xF0) >> 4) + Convert.ToString(message[5] & 0x0F);
            if (message[4] >> 7 == 1)
            {
                obj.AccelerometerZ = (-1) * decimal.Parse(strValue);
            }
            else
            {

                obj.AccelerometerZ = decimal.Parse(strValue);
            }
        }

        /// <summary>
        /// 转换
        /// </summary>
        /// <param name="message"></param>
        /// <param name="obj"></param>
        public void Terminal_CIR_Temp(byte[] message, ref TorsaLin.Entities.UnitEntities.RealtimeUpDataEntityF11 obj)
        {
            // Decodes a signed value with four digits and one decimal place from two bytes. Bit 7
            // of byte 0 is the sign, bits 4-6 are the hundreds digit, the low nibble of byte 0 is
            // the tens, and byte 1 gives units and tenths. For example, 0x82 0x55 gives 0+20+5+0.5
            // = 25.5, which is negated to -25.5.
            int tag = 1;
            if (((message[0] >> 4) & 0x8) == 0x8)
            {
                tag = -1;
            }

            // Masking with 0x7 after the shift drops the sign bit, so the hundreds digit ranges
            // from 0 to 7.
            int i = ((message[0] >> 4) & 0x7) * 100;
            int j = (message[0] & 0xF) * 10;
            int k = (message[1] & 0xF0) >> 4;
            double l = (message[1] & 0xF) * 0.1;

            double flag = i + j + k + l;

            if (tag < 0)
            {
                flag = flag * tag;
            }

            // Convert.ToDecimal keeps at most 15 significant digits of the double, so a tenths
            // step such as 3 * 0.1 (0.30000000000000004 as a double) becomes exactly 0.3.
            obj.TerminalCirTemp = Convert.ToDecimal(flag);
        }


        /// <summary>
        /// 时间转换
        /// </summary>
        /// <param name="recGPS2"></param>
        /// <param name="objModule"></param>
        public void GetDateInfor(byte[] recGPS2, ref TorsaLin.Entities.UnitEntities.RealtimeUpDataEntityF2 objModule)
        {
            // Bytes 0-6 are BCD, with the high nibble as tens and the low nibble as units. So 0x59
            // becomes 5*10+9 = 59, and 0x07 becomes 7, which StringEdit pads to "07". The year
            // gets a "20" prefix, and byte 6 becomes the fractional-second digits after the dot.
            string strYear = "20" + StringEdit(
          Convert.ToString((Convert.ToInt32(recGPS2[0]) & 0x0f) + ((Convert.ToInt32(recGPS2[0]) >> 4) & 0xF) * 10)); //BCD 年转换为十进制数  
            string strMonth = StringEdit(Convert.ToString(
          (Convert.ToInt32(recGPS2[1]) & 0x0f) + ((Convert.ToInt32(recGPS2[1]) >> 4) & 0xF) * 10));	//BCD 月转换为十进制数  
            string strDay = StringEdit(Convert.ToString(
          (Convert.ToInt32(recGPS2[2]) & 0x0f) + ((Convert.ToInt32(recGPS2[2]) >> 4) & 0xF) * 10));	//BCD 日转换为十进制数  
            string strHour = StringEdit(Convert.ToString(
          (Convert.ToInt32(recGPS2[3]) & 0x0f) + ((Convert.ToInt32(recGPS2[3]) >> 4) & 0xF) * 10));
            string strMint = StringEdit(Convert.ToString(
          (Convert.ToInt32(recGPS2[4]) & 0x0f) + ((Convert.ToInt32(recGPS2[4]) >> 4) & 0xF) * 10));
            string strSec = StringEdit(Convert.ToString(
          (Convert.ToInt32(recGPS2[5]) & 0x0f) + ((Convert.ToInt32(recGPS2[5]) >> 4) & 0xF) * 10));
            //毫秒
            string mSec = StringEdit(Convert.ToString(
                (Convert.ToInt32(recGPS2[6]) & 0x0f) + ((Convert.ToInt32(recGPS2[6]) >> 4) & 0xF) * 10));

            string strData = strYear + "-" + strMonth + "-" + strDay + " " + strHour + ":" + strMint + ":" + strSec + "." + mSec; //拼接成时间格式

            strData = System.Text.RegularExpressions.Regex.Replace(strData, "\\.$", ""); //过滤毫秒

            //创建正则表达式检验时间格式YYYY-MM-dd

            if (System.Text.RegularExpressions.Regex.IsMatch(strData, "^20[\\d]{2}-[\\d]{1,2}-[\\d]{1,2} [\\d]{1,2}\\:[\\d]{1,2}\\:[\\d]{1,2}(\\.[\\d]{1,3})?$", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                // The regex accepts only fields of one or two digits. A nibble above 9 (0xAB gives
                // 10*10+11 = 111) therefore rejects the whole text, and TravelTime keeps its
                // value. Text that matches but is not a real time, such as month 13, falls back to
                // DateTime.Now.
                DateTime dt;
                objModule.TravelTime = DateTime.TryParse(strData, out dt) ? dt : DateTime.Now;
            }
        }


        /// <summary>
        /// 时间转换
        /// </summary>
        /// <param name="message"></param>
        /// <param name="objModule"></param>
        public void GetAlarmDateInfor(IList<byte> message, ref TorsaLin.Entities.UnitEntities.RealtimeUpDataEntityF7 objModule)
        {
            // Uses the same BCD decoding as GetDateInfor over items 0-5, with no fractional-second
            // byte; any IList<byte> with six items will do.
            string strYear = "20" + StringEdit(
          Convert.ToString((Convert.ToInt32(message[0]) & 0x0f) + ((Convert.ToInt32(message[0]) >> 4) & 0xF) * 10)); //BCD 年转换为十进制数  
            string strMonth = StringEdit(Convert.ToString(
          (Convert.ToInt32(message[1]) & 0x0f) + ((Convert.ToInt32(message[1]) >> 4) & 0xF) * 10));	//BCD 月转换为十进制数  
            string strDay = StringEdit(Convert.ToString(
          (Convert.ToInt32(message[2]) & 0x0f) + ((Convert.ToInt32(message[2]) >> 4) & 0xF) * 10));	//BCD 日转换为十进制数  
            string strHour = StringEdit(Convert.ToString(
          (Convert.ToInt32(message[3]) & 0x0f) + ((Convert.ToInt32(message[3]) >> 4) & 0xF) * 10));
            string strMint = StringEdit(Convert.ToString(
          (Convert.ToInt32(message[4]) & 0x0f) + ((Convert.ToInt32(message[4]) >> 4) & 0xF) * 10));
            string strSec = StringEdit(Convert.ToString(
          (Convert.ToInt32(message[5]) & 0x0f) + ((Convert.ToInt32(message[5]) >> 4) & 0xF) * 10));

            // The text is built without a fractional part, so the optional millisecond group of
            // the regex below never applies here.
            string strData = strYear + "-" + strMonth + "-" + strDay + " " + strHour + ":" + strMint + ":" + strSec; //拼接成时间格式

            strData = System.Text.RegularExpressions.Regex.Replace(strData, "\\.$", ""); //过滤毫秒

            //创建正则表达式检验时间格式yyyy-mm-dd hh:mm:ss.fff
            if (System.Text.RegularExpressions.Regex.IsMatch(strData, "^20[\\d]{2}-[\\d]{1,2}-[\\d]{1,2} [\\d]{1,2}\\:[\\d]{1,2}\\:[\\d]{1,2}(\\.[\\d]{1,3})?$", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                DateTime dt;
                // Unlike GetDateInfor, a failed parse leaves AlarmBeginTime unchanged rather than
                // substituting the current time.
                if (System.DateTime.TryParse(strData, out dt))
                    objModule.AlarmBeginTime = dt;
            }
        }


        /// <summary>
        /// Decodes a 21-byte GPS block: bytes 0-4 are longitude, 5-9 latitude, 10-11 altitude,
        /// 12-13 direction, 14-15 speed and 16-20 mileage, all as BCD digits. Longitude and
        /// latitude are whole degrees plus minutes, and the minutes are divided by 60 inline. All
        /// six values are computed before any property is written.
        /// </summary>
        public void GetGpsInforLonLat(byte[] recGPS2, ref TorsaLin.Entities.UnitEntities.RealtimeUpDataEntityF9 objModule)
        {
            byte firByteLon = recGPS2[0];
            byte secByteLon = recGPS2[1];
            byte thrByteLon = recGPS2[2];
            byte fouByteLon = recGPS2[3];
            byte fifByteLon = recGPS2[4];

            byte firByteLat = recGPS2[5];
            byte secByteLat = recGPS2[6];
            byte thrByteLat = recGPS2[7];
            byte fouByteLat = recGPS2[8];
            byte fifByteLat = recGPS2[9];

            byte firByteHeight = recGPS2[10];
            byte secByteHeight = recGPS2[11];

            byte firByteDirection = recGPS2[12];
            byte secByteDirection = recGPS2[13];

            byte firByteSpeed = recGPS2[14];
            byte secByteSpeed = recGPS2[15];

            byte firByteGpsMileage = recGPS2[16];
            byte secByteGpsMileage = recGPS2[17];
            byte thrByteGpsMileage = recGPS2[18];
            byte fouByteGpsMileage = recGPS2[19];
            byte fifByteGpsMileage = recGPS2[20];

            //======================第一位至第五位为经度，第一位高2位数值表示正负，低6位和第二位高4位表示经度的度数，剩下的为经度的分数
            int firByteLon2 = Convert.ToInt32(firByteLon);
            int secByteLon2 = Convert.ToInt32(secByteLon);
            int thrByteLon2 = Convert.ToInt32(thrByteLon);
            int fouByteLon2 = Convert.ToInt32(fouByteLon);
            int fifByteLon2 = Convert.ToInt32(fifByteLon);

            // The top two bits of the first byte are the hemisphere flag; only the value 1 makes
            // the longitude negative.
            int lonEmi = Convert.ToInt32(firByteLon2 >> 6);

            // Masking with 0x3F, then shifting left 2 and right 6, isolates bits 4-5 of the byte
            // as the hundreds digit (0-3). The low nibble gives the tens and the high nibble of
            // the next byte the units. For example, 0x11 0x63 gives 100+10+6 = 116 degrees.
            double firAndSec2Lon = (((firByteLon2 & 0x3F) << 2 >> 6) * 100) + ((firByteLon2 & 0x0F) * 10) + (secByteLon2 >> 4);

            // The remaining seven nibbles are minutes with five decimal places, converted to
            // degrees by dividing by 60. With 0x63 then 0x04 0x56 0x78, the minutes are 30.45678,
            // which adds 0.507613 for a longitude of about 116.507613.
            double otherBitLon = (((secByteLon2 & 0x0f) * 10) + (thrByteLon2 >> 4) + ((thrByteLon2 & 0x0f) * 0.1) + ((fouByteLon2 >> 4) * 0.01)
                + ((fouByteLon2 & 0xf) * 0.001) + ((fifByteLon2 >> 4) * 0.0001) + ((fifByteLon2 & 0xf) * 0.00001)) / 60;

            double lon = Math.Round(firAndSec2Lon + otherBitLon, 10);


            if (lonEmi == 1)
                lon = 0 - lon;

            //值为0表示东经，值为1表示西经
            //=====================第六位至第十位是纬度，第六位高2位表示正负，低6位和第七位高四位表示纬度的度，剩下的表示纬度的分秒
            int firByteLat2 = Convert.ToInt32(firByteLat);
            int secByteLat2 = Convert.ToInt32(secByteLat);
            int thrByteLat2 = Convert.ToInt32(thrByteLat);
            int fouByteLat2 = Convert.ToInt32(fouByteLat);
            int fifByteLat2 = Convert.ToInt32(fifByteLat);

            int latEmi = Convert.ToInt32(firByteLat2 >> 6);
            double firAndSec2Lat = (((firByteLat2 & 0x3F) << 2 >> 6) * 100) + ((firByteLat2 & 0x0F) * 10) + (secByteLat2 >> 4);

            double otherBitLat = (((secByteLat2 & 0x0F) * 10) + (thrByteLat2 >> 4) + ((thrByteLat2 & 0x0F) * 0.1) + ((fouByteLat2 >> 4) * 0.01)
                + ((fouByteLat2 & 0xf) * 0.001) + ((fifByteLat2 >> 4) * 0.0001) + ((fifByteLat2 & 0xf) * 0.00001)) / 60;

            double lat = Math.Round((firAndSec2Lat + otherBitLat), 10);

            // Latitude uses the opposite convention: a flag of 0 makes it negative, and any other
            // flag value keeps it positive.
            if (latEmi == 0)
                lat = 0 - lat;

            //值为0表示南纬，1表示北纬
            //====================第十一位至第十二位为海拔高度，第十一位最高位表示海拔高度的正负，第十一位的低7位表示海拔高度的千位和百位，第十二位表示十位和个位

            int ninByteHeight = Convert.ToInt32(firByteHeight);
            int tenByteHeight = Convert.ToInt32(secByteHeight);

            // Bit 7 is the altitude sign. Bits 4-6 give the thousands, the low nibble the
            // hundreds, and the second byte the tens and units, so 0x81 0x23 gives -123.
            int altitudeEmi = Convert.ToInt32(ninByteHeight >> 7);
            //==================

            double height = ((((ninByteHeight >> 4) & 7) * 1000) + ((ninByteHeight & 0xf) * 100) + ((tenByteHeight >> 4) * 10) + (tenByteHeight & 0xf));


            if (altitudeEmi == 1)
            {
                height = 0 - height;
            }

            //===========获取方向
            int ninByteDirection = Convert.ToInt32(firByteDirection);
            int teByteDirection = Convert.ToInt32(secByteDirection);

            //===========获取速度
            int ninByteSpeed = Convert.ToInt32(firByteSpeed);
            int tenByteSpeed = Convert.ToInt32(secByteSpeed);

            //===========获取GPS里程
            int ninByteGpsMileage = Convert.ToInt32(firByteGpsMileage);
            int tenByteGpsMileage = Convert.ToInt32(secByteGpsMileage);
            int elevByteGpsMileage = Convert.ToInt32(thrByteGpsMileage);
            int twelByteGpsMileage = Convert.ToInt32(fouByteGpsMileage);
            int checkByteGpsMileage = Convert.ToInt32(fifByteGpsMileage);


            // Direction and speed each take four BCD digits, the last being tenths; for example,
            // 0x12 0x34 gives 123.4.
            double direction = (((ninByteDirection >> 4) * 100) + ((ninByteDirection & 0xf) * 10) + (teByteDirection >> 4) + ((teByteDirection & 0xf) * 0.1f));

            double speed = (((ninByteSpeed >> 4) * 100) + ((ninByteSpeed & 0xf) * 10) + (tenByteSpeed >> 4) + ((tenByteSpeed & 0xf) * 0.1f));

            // Mileage takes ten BCD digits across bytes 16-20, the last being tenths, so it spans
            // 0 to 999999999.9.
            double gpsKilo = (((ninByteGpsMileage >> 4) * 100000000) + ((ninByteGpsMileage & 0xf) * 10000000) +
                ((tenByteGpsMileage >> 4) * 1000000) + ((tenByteGpsMileage & 0xf) * 100000) +
                ((elevByteGpsMileage >> 4) * 10000) + ((elevByteGpsMileage & 0xf) * 1000) +
                ((twelByteGpsMileage >> 4) * 100) + ((twelByteGpsMileage & 0xf) * 10) +
                (checkByteGpsMileage >> 4) + ((checkByteGpsMileage & 0xf) * 0.1f));

            objModule.Longitude = (decimal)lon;
            objModule.Latitude = (decimal)lat;
            objModule.GpsDirection = Convert.ToDecimal(direction);
            objModule.GpsMileage = Convert.ToDecimal(gpsKilo);
            objModule.GpsCarSpeed = Convert.ToDecimal(speed);
            objModule.Altitude = (decimal)height;


        }
        /// <summary>
        /// GPS信息转换
        /// </summary>
        /// <param name="recGPS2"></param>
        /// <param name="objModule"></param>
        public void GetGPSInfor(byte[] recGPS2, ref TorsaLin.Entities.UnitEntities.RealtimeUpDataEntityF9 objModule)
        {
            //======================第一位至第五位为经度，第一位高2位数值表示正负，低6位和第二位高4位表示经度的度数，剩下的为经度的分数
            int ninByte = Convert.ToInt32(recGPS2[0]);
            // Decodes the same 21-byte layout as GetGpsInforLonLat. Here the minutes-to-degrees
            // step goes through ConvertDegree, and altitude is built as an int. The coordinate
            // signs are applied at the end, while rounding to 10 decimal places as decimal.
            int tenByte = Convert.ToInt32(recGPS2[1]);
            int elevByte = Convert.ToInt32(recGPS2[2]);
            int twelByte = Convert.ToInt32(recGPS2[3]);
            int thirByte = Convert.ToInt32(recGPS2[4]);

            // The top two bits of byte 0 are the longitude hemisphere flag; it is applied below,
            // where only the value 1 negates.
            int lonEmi = Convert.ToInt32(ninByte >> 6);
            double firAndSecLon = (((ninByte & 0x3F) << 2 >> 6) * 100) + ((ninByte & 0x0F) * 10) + ((tenByte) >> 4) + ConvertDegree(((tenByte & 0x0F) * 10) + (elevByte >> 4) + ((elevByte & 0x0F) * 0.1) + ((twelByte >> 4) * 0.01) + ((twelByte & 0x0F) * 0.001) + ((thirByte >> 4) * 0.0001) + ((thirByte & 0x0F) * 0.00001));


            //---------------------
            //值为0表示东经，值为1表示西经
            //=====================第六位至第十位是纬度，第六位高2位表示正负，低6位和第七位高四位表示纬度的度，剩下的表示纬度的分秒
            int secByte3 = Convert.ToInt32(recGPS2[5]);
            int eigByte2 = Convert.ToInt32(recGPS2[6]);
            int nigByte2 = Convert.ToInt32(recGPS2[7]);
            int tenByteLat = Convert.ToInt32(recGPS2[8]);
            int elevByteLat = Convert.ToInt32(recGPS2[9]);

            //---------------
            int latEmi = Convert.ToInt32(secByte3 >> 6);
            // Latitude degrees use the same bit layout as longitude; its flag is applied below,
            // where 0 negates and any other value keeps the value positive.
            double firAndSecLat = (((secByte3 & 0x3F) << 2 >> 6) * 100) + ((secByte3 & 0x0F) * 10) + (eigByte2 >> 4) + ConvertDegree(((eigByte2 & 0x0F) * 10) + (nigByte2 >> 4) + ((nigByte2 & 0x0F) * 0.1) + ((tenByteLat >> 4) * 0.01) + ((tenByteLat & 0x0F) * 0.001) + ((elevByteLat >> 4) * 0.0001) + ((elevByteLat & 0x0F) * 0.00001));

            //值为0表示南纬，1表示北纬
            //====================第十一位至第十二位为海拔高度，第十一位最高位表示海拔高度的正负，第十一位的低7位表示海拔高度的千位和百位，第十二位表示十位和个位

            int ninByteHeight = Convert.ToInt32(recGPS2[10]);
            int tenByteHeight = Convert.ToInt32(recGPS2[11]);
            int altitudeEmi = Convert.ToInt32(ninByteHeight >> 7);
            //==================

            int height = ((((ninByteHeight >> 4) & 7) * 1000) + ((ninByteHeight & 0xf) * 100) + ((tenByteHeight >> 4) * 10) + (tenByteHeight & 0xf));


            if (altitudeEmi == 1)
            {
                height = height * (-1);
            }

            //===========获取方向
            int ninByteDirection = Convert.ToInt32(recGPS2[12]);
            int teByteDirection = Convert.ToInt32(recGPS2[13]);

            //===========获取速度
            int ninByteSpeed = Convert.ToInt32(recGPS2[14]);
            int tenByteSpeed = Convert.ToInt32(recGPS2[15]);

            //===========获取GPS里程
            int ninByteGpsMileage = Convert.ToInt32(recGPS2[16]);
            int tenByteGpsMileage = Convert.ToInt32(recGPS2[17]);
            int elevByteGpsMileage = Convert.ToInt32(recGPS2[18]);
            int twelByteGpsMileage = Convert.ToInt32(recGPS2[19]);
            int thirByteGpsMileage = Convert.ToInt32(recGPS2[20]);


            double direction = (((ninByteDirection >> 4) * 100) + ((ninByteDirection & 0xf) * 10) + (teByteDirection >> 4) + ((teByteDirection & 0xf) * 0.1));

            double speed = (((ninByteSpeed >> 4) * 100) + ((ninByteSpeed & 0xf) * 10) + (tenByteSpeed >> 4) + ((tenByteSpeed & 0xf) * 0.1));

            // Mileage is summed in stages across bytes 16-20: ten BCD digits, the last being
            // tenths, up to 999999999.9.
            double gpsKilo = (((ninByteGpsMileage >> 4) * 100000000) + ((ninByteGpsMileage & 0xf) * 10000000));

            gpsKilo = gpsKilo + ((tenByteGpsMileage >> 4) * 1000000) + ((tenByteGpsMileage & 0xf) * 100000);

            gpsKilo = gpsKilo + ((elevByteGpsMileage >> 4) * 10000) + ((elevByteGpsMileage & 0xf) * 1000);

            gpsKilo = gpsKilo + ((twelByteGpsMileage >> 4) * 100) + ((twelByteGpsMileage & 0xf) * 10);

            gpsKilo = gpsKilo + (thirByteGpsMileage >> 4) + ((thirByteGpsMileage & 0xf) * 0.1);


            // decimal.Round to 10 places runs before the sign is applied, so both hemispheres get
            // the same magnitude.
            if (lonEmi == 1)
            {

                objModule.Longitude = decimal.Round(Convert.ToDecimal(firAndSecLon), 10) * -1;
            }
            else
            {

                objModule.Longitude = decimal.Round(Convert.ToDecimal(firAndSecLon), 10);
            }

            if (latEmi == 0)
            {
                objModule.Latitude = decimal.Round(Convert.ToDecimal(firAndSecLat), 10) * -1;
            }
            else
            {
                objModule.Latitude = decimal.Round(Convert.ToDecimal(firAndSecLat), 10);
            }
            objModule.GpsDirection = Convert.ToDecimal(direction);
            objModule.GpsMileage = Convert.ToDecimal(gpsKilo);
            objModule.GpsCarSpeed = Convert.ToDecimal(speed);
            objModule.Altitude = height;




        }

        /// <summary>
        /// 解析车辆状态信息
        /// </summary>
        /// <param name="carState"></param>
        /// <param name="objModule"></param>
        public void GetCarState(byte[] carState, ref TorsaLin.Entities.UnitEntities.RealtimeUpDataEntityF4 objModule)
        {
            // Splits five status bytes into properties. Each property receives its masked bits,
            // and one-bit flags are first shifted down to bit 0, so they are 0 or 1.
            byte bit = carState[0];
            objModule.IsGpsPosition = bit & 0x01;
            objModule.IsCanHasData = (bit >> 1) & 0x01;
            objModule.IsMainPowerExists = (bit >> 2) & 0x01;
            objModule.IsSlopOver = (bit >> 3) & 0x01;
            objModule.IsHypervelocity = (bit >> 4) & 0x01;
            // Bits 5-7 of byte 0 give a three-bit field, 0-7.
            objModule.Destination = (bit >> 5) & 0x07;
            //
            bit = carState[1];
            // IsLock keeps the two low bits, so it ranges from 0 to 3.
            objModule.IsLock = bit & 0x03;
            objModule.TerminalState = (bit >> 2) & 0x01;
            objModule.IsVehicleHasFault = (bit >> 3) & 0x01;
            objModule.LockCarEquipmentState = (bit >> 4) & 0x01;
            objModule.CanError = (bit >> 5) & 0x07;
            // ChargeDischarge is masked without a shift, so it is 0 or 2; bit 1 is also the upper
            // bit of IsLock.
            objModule.ChargeDischarge = (0x02) & bit;
            //
            bit = carState[2];
            // Signal strength is two BCD digits, so 0x25 becomes 25.
            objModule.GprsSignalStrength = ((bit >> 4) * 10) + (bit & 0x0f);
            //
            objModule.Switching = carState[3];
            //
            bit = carState[4];
            objModule.IsTravel = bit & 0x01;
            objModule.IsCache = (bit >> 1) & 0x01;
            objModule.IsRealtimeCoordinate = (bit >> 2) & 0x01;
            // Masking before shifting gives the same one-bit result as shifting before masking, as
            // above; SleepMode takes bits 4-6 and SdCardError takes bit 7.
            objModule.IsTriedDrive = (bit & 0x08) >> 3;
            objModule.SleepMode = (bit & 0x70) >> 4;
            objModule.SdCardError = (bit & 0x80) >> 7;

            // The five raw bytes are zero-extended to eight and read as one Int64. BitConverter
            // uses host byte order, so on little-endian machines carState[0] becomes the lowest
            // byte.
            objModule.StateParameters = BitConverter.ToInt64(new byte[] { carState[0], carState[1], carState[2], carState[3], carState[4], 0, 0, 0 }, 0);
        }

        /// <summary>
        /// 解析复位次数
        /// </summary>
        /// <param name="data"></param>
        /// <param name="objModule"></param>
        public void GetResetNumber(byte[] data, ref TorsaLin.Entities.UnitEntities.RealtimeUpDataEntityF1 objModule)
        {
            // Four BCD digits across two bytes; for example, 0x12 0x34 gives 1234.
            int flag = ((data[0] >> 4) * 1000) + ((data[0] & 0xf) * 100) + ((data[1] >> 4) * 10) + (data[1] & 0xf);
            objModule.ResetNumber = flag;

        }


        /// <summary>
        /// 电压 解析
        /// </summary>
        /// <param name="data"></param>
        /// <param name="objModule"></param>
        public void GetVoltage(byte[] data, ref TorsaLin.Entities.UnitEntities.RealtimeUpDataEntityF3 objModule)
        {
            // The first pair is BCD with two decimals (0x12 0x34 gives 12.34); the second pair has
            // one integer digit and three decimals (0x01 0x23 gives 0.123).
            double tempVal = (((data[0] >> 4) * 10) + (data[0] & 0xf) + ((data[1] >> 4) * 0.1) + ((data[1] & 0xf) * 0.01));

            double tempVal2 = (data[2] >> 4) + ((data[2] & 0xf) * 0.1) + ((data[3] >> 4) * 0.01) + ((data[3] & 0xf) * 0.001);
            objModule.Voltage1 = tempVal;
            objModule.Voltage2 = tempVal2;
        }



        /// <summary>
        /// 度格式化
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public double ConvertDegree(double strData)
        {
            // Turns minutes into a fraction of a degree; for example, 30.45678 / 60 = 0.507613.
            double response = strData / 60;
            return response;
        }


        /// <summary>
        /// 单数格式化
        /// </summary>
        /// <param name="strRec"></param>
        /// <returns></returns>
        public string StringEdit(string strRec)
        {
            string resp;
            // Pads one-character text to two characters, so "7" becomes "07". An empty string
            // becomes "0", and longer text is returned unchanged; null throws when Length is read.
            if (strRec.Length < 2)
            {
                resp = "0" + strRec;
            }
            else
            {
                resp = strRec;
            }
            return resp;
        }



        /// <summary>
        /// Reads one typed value: the type byte at index selects the width and encoding of the
        /// value after it, and index ends up past both. If too few bytes remain, or the type is
        /// unknown, it returns 0 with index moved only past the type byte. Callers therefore see
        /// the same result as a real zero. Multi-byte values use BitConverter, so the byte order
        /// follows the host.
        /// </summary>
        public decimal Anglog(byte[] message, ref int index)
        {
            decimal result = 0;
            int tag = 0;
            double flte;
            // The post-increment reads the type byte and moves index onto the value before the
            // bounds checks, which then compare against the moved index.
            int type = message[index++];
            switch (type)
            {
                case 0x01://无符号8位模拟量
                    if (message.Length < index + 1)
                        return result;
                    result = message[index];
                    index += 1;
                    break;
                case 0x02://有符号8位模拟量
                    if (message.Length < index + 1)
                        return result;
                    // Type 0x02 is sign and magnitude, not two's complement: 0x85 gives -5 and
                    // 0x05 gives 5.
                    tag = message[index] & 0x80;
                    if (tag == 0x80)
                        result = (message[index] & 0x7F) * -1;
                    else
                        result = message[index] & 0x7F;
                    index += 1;
                    break;
                case 0x03://无符号16位模拟量
                    if (message.Length < index + 2)
                        return result;
                    // BitConverter reads from index in host byte order; on little-endian machines,
                    // 0x34 0x12 gives 0x1234 = 4660.
                    result = BitConverter.ToUInt16(message, index);
                    index += 2;
                    break;
                case 0x04://有符号16位模拟量
                    if (message.Length < index + 2)
                        return result;
                    result = BitConverter.ToInt16(message, index);
                    index += 2;
                    break;
                case 0x05://无符号32位模拟量
                    if (message.Length < index + 4)
                        return result;
                    result = BitConverter.ToUInt32(message, index);
                    index += 4;
                    break;
                case 0x06://有符号32位模拟量
                    if (message.Length < index + 4)
                        return result;
                    result = BitConverter.ToInt32(message, index);
                    index += 4;
                    break;
                // The float is widened to double and then converted; Convert.ToDecimal throws
                // OverflowException for NaN, for infinity, or for values beyond the decimal range,
                // and the same holds for type 0x0a.
                case 0x07://单精度浮点
                    if (message.Length < index + 4)
                        return result;
                    flte = BitConverter.ToSingle(message, index);
                    result = Convert.ToDecimal(flte);
                    index += 4;
                    break;
                case 0x08://无符号64位整型
                    if (message.Length < index + 8)
                        return result;
                    result = BitConverter.ToUInt64(message, index);
                    index += 8;
                    break;
                case 0x09://有符号64位整型
                    if (message.Length < index + 8)
                        return result;
                    result = BitConverter.ToInt64(message, index);
                    index += 8;
                    break;
                case 0x0a://双精度浮点
                    if (message.Length < index + 8)
                        return result;
                    result = Convert.ToDecimal(BitConverter.ToDouble(message, index));
                    index += 8;
                    break;
                default:
                    break;
            }
            return result;
        }


        /// <summary>
        /// 解析时间格式
        /// </summary>
        /// <param name="message">时间数据</param>
        /// <param name="index">时间处理位置</param>
        /// <returns></returns>
        public DateTime ParsingDateTime(byte[] message, int index)
        {
            // Unpacks a bit-packed time from the four bytes at index, plus a millisecond byte at
            // index+4. For example, byte 0 = 0x5A gives seconds 0x1A = 26 and minute low bits 01.
            // With byte 1 = 0x3C, the minute becomes (0xC << 2) | 1 = 49 and the low nibble of the
            // hour becomes 3.
            DateTime result;
            //ss 第一位低6位
            int ss = (message[index + 0] & 0x3f);
            //mi 第一位高2位+第二位低4位
            int mi = (((message[index + 1] & 0x0f) << 2) | (((message[index + 0] >> 6) & 0x03)));
            //hh 第二位高4位+第三位低1位
            int hh = (((message[index + 2] & 0x01) << 4) | ((message[index + 1] & 0xf0) >> 4));
            //dd 第三位2-6位
            int dd = ((message[index + 2] >> 1) & 0x1f);
            //mm 第三位高2位+第四位低2位
            int mm = (((message[index + 3] & 0x03) << 2) | ((message[index + 2] >> 6) & 0x03));
            //yy 第四位高6位
            int yy = (2000 + ((message[index + 3] >> 2) & 0x3f));

            // The millisecond byte is taken raw, 0-255, and printed with three digits; for
            // example, 7 becomes ".007".
            byte ms = ((byte)message[index + 4]);

            //格式化
            string timeStr = string.Format("{0}-{1}-{2} {3}:{4}:{5}.{6:D3}", yy, mm, dd, hh, mi, ss, ms);
            // Fields that form no valid time, such as month 0 or minute 63, make TryParse fail,
            // and the method returns DateTime.MinValue instead of throwing.
            return DateTime.TryParse(timeStr, out result) ? result : DateTime.MinValue;
        }

        /// <summary>
        /// 解析时间格式
        /// </summary>
        /// <param name="message">时间数据</param>
        /// <param name="index">时间处理位置</param>
        /// <returns></returns>
        public DateTime ParsingDateTimeEndSecond(byte[] message, int index)
        {
            // Uses the same bit unpacking as ParsingDateTime, but over the four bytes at index
            // only, with no millisecond byte.
            DateTime result;
            //ss 第一位低6位
            int ss = (message[index + 0] & 0x3f);
            //mi 第一位高2位+第二位低4位
            int mi = (((message[index + 1] & 0x0f) << 2) | (((message[index + 0] >> 6) & 0x03)));
            //hh 第二位高4位+第三位低1位
            int hh = (((message[index + 2] & 0x01) << 4) | ((message[index + 1] & 0xf0) >> 4));
            //dd 第三位2-6位
            int dd = ((message[index + 2] >> 1) & 0x1f);
            //mm 第三位高2位+第四位低2位
            int mm = (((message[index + 3] & 0x03) << 2) | ((message[index + 2] >> 6) & 0x03));
            //yy 第四位高6位
            int yy = (2000 + ((message[index + 3] >> 2) & 0x3f));

            //格式化
            string timeStr = string.Format("{0}-{1}-{2} {3}:{4}:{5}", yy, mm, dd, hh, mi, ss);
            // Invalid fields give DateTime.MinValue here as well.
            return DateTime.TryParse(timeStr, out result) ? result : DateTime.MinValue;
        }




    }
}
