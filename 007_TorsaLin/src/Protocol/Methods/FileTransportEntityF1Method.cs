/*
 * Serializes a file-transfer block entity under AFN 0x0F, FN 1, and on decode hands back one
 * shared response entity. GetBuffer writes FN, the flag, the attribute, the block counters, the
 * block length and the block data. It adds a length-prefixed file name only for the closing block.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TorsaLin.Utilities.Protocol;
using TorsaLin.Entities.UnitEntities;

namespace TorsaLin.Protocol.Methods
{
    public class FileTransportEntityF1Method : IUnitMethod
    {
        /// <summary>
        /// 上行：9-10   Byte XX	AFN = 0x0F
        ///下行：13-14	Byte	XX	AFN = 0x0F
        /// </summary>
        private byte _afn = 0x0F;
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

        private ushort _fn = 1;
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

        /// <summary>
        /// Ver is always 0, and Summary is always the empty static string.
        /// </summary>
        public int Ver
        {
            get { return 0; }
        }

        private static string summary = string.Empty;
        public string Summary
        {
            get { return summary; }
        }

        /// <summary>
        /// Field widths follow the declared types of the entity properties through BitConverter, in
        /// host byte order. Changing a property type therefore changes the byte layout.
        /// </summary>
        public byte[] GetBuffer(TorsaLin.Utilities.Protocol.IUnitEntity entity)
        {
            FileTransportEntityF1 realEntity = (FileTransportEntityF1)entity;
            List<byte> list = new List<byte>();
            list.AddRange(BitConverter.GetBytes(entity.FN));
            list.Add(realEntity.Flag);
            list.Add(realEntity.FileAttribute);
            byte[] bytes = BitConverter.GetBytes(realEntity.FileTotalBlock);
            list.AddRange(bytes);
            bytes = BitConverter.GetBytes(realEntity.FileCurrentBlock);
            list.AddRange(bytes);
            bytes = BitConverter.GetBytes(realEntity.CurrentBlockLenght);
            list.AddRange(bytes);
            list.AddRange(realEntity.CurrentBlockData);
            // The name is appended only when Flag is 2 and the current block number is one past
            // the total. Its GB2312 byte length is cast to one byte, so the prefix holds the
            // length modulo 256. The gb2312 code page must be available to the runtime.
            if ((realEntity.Flag == 2) && (realEntity.FileCurrentBlock == (realEntity.FileTotalBlock + 1)))
            {
                string name = realEntity.StorePath + realEntity.FileName;
                byte[] nameBytes = Encoding.GetEncoding("gb2312").GetBytes(name);
                list.Add((byte)nameBytes.Length);
                list.AddRange(nameBytes);
            }
            byte[] dataBuff = list.ToArray();
            list.Clear();
            return dataBuff;
        }

        /// <summary>
        /// Decompose ignores its input and returns the static ResponseEntity without moving offset,
        /// so every caller receives, and can change, the same object.
        /// </summary>
        public IUnitEntity Decompose(byte[] buff, ref int offset, int surplusDataLength, IUnitEntity entity = null)
        {
            return ResponseEntity;
        }

        public static FileTransportEntityF1 ResponseEntity = new FileTransportEntityF1();
    }
}
