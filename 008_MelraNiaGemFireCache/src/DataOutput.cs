using System;
using System.IO;
using System.Runtime.InteropServices;

using MelraNia.GemFire.Cache.Generic;


namespace MelraNia.GemFire.Cache
{
  /// <summary>
  /// This class encapsulates the various methods used to serialize data.
  /// </summary>
  /// <remarks>
  /// Serialization here relates to the GemFire custom serialization. An object
  /// can be written to a <c>DataOutput</c> with one of the
  /// <c>DataOutput.WriteObject</c> flavors.
  /// </remarks>
  [Obsolete("Use classes and APIs from the MelraNia.GemFire.Cache.Generic namespace")]
  public sealed partial class DataOutput : Internal.NativeDataOutputHandle
  {
    #region Private members

    private int m_cursor = 0;
    private unsafe byte* m_bytes = null;
    private uint m_remainingBufferLength = 0;
    private bool m_isManagedObject = false;
    #endregion

    internal unsafe DataOutput(gemfire.DataOutput* nativeptr, bool managedObject)
      : base((void*)nativeptr, false)
    {
      bool mustDelete = false;
      try
      {
        m_isManagedObject = managedObject;
        m_cursor = 0;
        m_bytes = nativeptr->getCursor();
        m_remainingBufferLength = nativeptr->getRemainingBufferLength();

        mustDelete = true;
      }
      finally
      {
        if (!mustDelete)
        {
          this.Dispose(true);
        }
      }
    }

    #region Public methods

    /// <summary>
    /// Write an array of bytes to the <c>DataOutput</c>.
    /// </summary>
    /// <param name="bytes">The bytes to write</param>
    public void WriteBytes(byte[] bytes)
    {
      WriteBytes(bytes, (bytes == null ? -1 : bytes.Length));
    }

    /// <summary>
    /// Write an array of signed bytes to the <c>DataOutput</c>.
    /// </summary>
    /// <param name="bytes">The bytes to write</param>
    public void WriteSBytes(sbyte[] bytes)
    {
      WriteSBytes(bytes, (bytes == null ? -1 : bytes.Length));
    }

    /// <summary>
    /// Write an array bytes (without array length) to the <c>DataOutput</c>.
    /// </summary>
    /// <param name="bytes">The bytes to write</param>
    public void WriteBytesOnly(byte[] bytes)
    {
      WriteBytesOnly(bytes, (uint)(bytes == null ? 0 : bytes.Length));
    }

    /// <summary>
    /// Write a given number of bytes (without array length) from start of a
    /// byte array to the <c>DataOutput</c>.
    /// </summary>
    /// <param name="bytes">The bytes to write</param>
    /// <param name="len">Only these number of bytes will be written from start of byte array</param>
    public void WriteBytesOnly(byte[] bytes, uint len)
    {
      WriteBytesOnly(bytes, len, 0);
    }

    /// <summary>
    /// Write an array of signed bytes (without array length) to the
    /// <c>DataOutput</c>.
    /// </summary>
    /// <param name="bytes">The bytes to write</param>
    public void WriteSBytesOnly(sbyte[] bytes)
    {
      WriteSBytesOnly(bytes, (uint)(bytes == null ? 0 : bytes.Length));
    }

    /// <summary>
    /// Write a signed 16-bit integer to the <c>DataOutput</c>.
    /// </summary>
    /// <param name="value">The 16-bit integer to write</param>
    public void WriteInt16(Int16 value)
    {
      WriteUInt16((UInt16)value);
    }

    /// <summary>
    /// Write a signed 32-bit integer to the <c>DataOutput</c>.
    /// </summary>
    /// <param name="value">The 32-bit integer to write</param>
    public void WriteInt32(Int32 value)
    {
      WriteUInt32((UInt32)value);
    }

    /// <summary>
    /// Write a signed 64-bit integer to the <c>DataOutput</c>.
    /// </summary>
    /// <param name="value">The 64-bit integer to write</param>
    public void WriteInt64(Int64 value)
    {
      WriteUInt64((UInt64)value);
    }

    /// <summary>
    /// This method handles upto 64k length of UTF String. A null string is
    /// written as a zero length.
    /// </summary>
    /// <param name="value">The string to write</param>
    public void WriteUTF(string value)
    {
      if (value != null)
      {
        int len = value.Length * 3;
        if (len > 8192)
        {
          len = getEncodedLength(value);
        }
        if (len > 0xFFFF)
        {
          len = 0xFFFF;
        }
        EnsureCapacity(len);
        m_cursor += 2;
        int strLen = EncodeString(value, len);
        m_cursor -= (2 + strLen);
        WriteUInt16((UInt16)strLen);
        m_cursor += strLen;
      }
      else
      {
        WriteUInt16(0);
      }
    }

    /// <summary>
    /// Writes the length of the ASCII string followed by ASCII string to stream
    /// </summary>
    /// <param name="value">The string to write</param>
    public void WriteASCIIHuge(string value)
    {
      if (value != null)
      {
        EnsureCapacity(value.Length);
        m_cursor += 4;
        int strLen = EncodeString(value, value.Length);
        m_cursor -= (4 + strLen);
        WriteUInt32((UInt32)strLen);
        m_cursor += strLen;
      }
      else
      {
        WriteUInt32(0);
      }
    }

    /// <summary>
    /// Writes length of byte Array and byte Array to stream
    /// </summary>
    /// <param name="objArray">The array to write</param>
    public void WriteByteArray(ref byte[] objArray)
    {
      if (objArray != null)
      {
        int arrayLen = objArray.Length;
        WriteArrayLen(arrayLen);
        for (int index = 0; index < arrayLen; index++)
        {
          WriteByte(objArray[index]);
        }
      }
      else
      {
        WriteByte(0xFF);
      }
    }

    /// <summary>
    /// Writes length of double Array and double Array to stream
    /// </summary>
    /// <param name="objArray">The array to write</param>
    public void WriteDoubleArray(ref double[] objArray)
    {
      if (objArray != null)
      {
        int arrayLen = objArray.Length;
        WriteArrayLen(arrayLen);
        for (int index = 0; index < arrayLen; index++)
        {
          WriteDouble(objArray[index]);
        }
      }
      else
      {
        WriteByte(0xFF);
      }
    }

    /// <summary>
    /// Writes length of float Array and float Array to stream
    /// </summary>
    /// <param name="objArray">The array to write</param>
    public void WriteFloatArray(ref float[] objArray)
    {
      if (objArray != null)
      {
        int arrayLen = objArray.Length;
        WriteArrayLen(arrayLen);
        for (int index = 0; index < arrayLen; index++)
        {
          WriteFloat(objArray[index]);
        }
      }
      else
      {
        WriteByte(0xFF);
      }
    }

    /// <summary>
    /// Writes length of short(int16) Array and short Array to stream
    /// </summary>
    /// <param name="objArray">The array to write</param>
    public void WriteInt16Array(ref Int16[] objArray)
    {
      if (objArray != null)
      {
        int arrayLen = objArray.Length;
        WriteArrayLen(arrayLen);
        for (int index = 0; index < arrayLen; index++)
        {
          WriteInt16(objArray[index]);
        }
      }
      else
      {
        WriteByte(0xFF);
      }
    }

    /// <summary>
    /// Writes length of int(int32) Array and int Array to stream
    /// </summary>
    /// <param name="objArray">The array to write</param>
    public void WriteInt32Array(ref Int32[] objArray)
    {
      if (objArray != null)
      {
        int arrayLen = objArray.Length;
        WriteArrayLen(arrayLen);
        for (int index = 0; index < arrayLen; index++)
        {
          WriteInt32(objArray[index]);
        }
      }
      else
      {
        WriteByte(0xFF);
      }
    }

    /// <summary>
    /// Writes length of long(int64) Array and long Array to stream
    /// </summary>
    /// <param name="objArray">The array to write</param>
    public void WriteInt64Array(ref Int64[] objArray)
    {
      if (objArray != null)
      {
        int arrayLen = objArray.Length;
        WriteArrayLen(arrayLen);
        for (int index = 0; index < arrayLen; index++)
        {
          WriteInt64(objArray[index]);
        }
      }
      else
      {
        WriteByte(0xFF);
      }
    }

    /// <summary>
    /// Writes length  of bool Array and bool Array to stream
    /// </summary>
    /// <param name="objArray">The array to write</param>
    public void WriteBooleanArray(ref bool[] objArray)
    {
      if (objArray != null)
      {
        int arrayLen = objArray.Length;
        WriteArrayLen(arrayLen);
        for (int index = 0; index < arrayLen; index++)
        {
          WriteBoolean(objArray[index]);
        }
      }
      else
      {
        WriteByte(0xFF);
      }
    }

    internal void WriteObject(ref Int64 obj)
    {
      WriteInt64(obj);
    }
    internal void WriteObject(ref Int32 obj)
    {
      WriteInt32(obj);
    }
    internal void WriteObject(ref Int16 obj)
    {
      WriteInt16(obj);
    }

    internal void WriteObject(ref float obj)
    {
      WriteFloat(obj);
    }
    internal void WriteObject(ref double obj)
    {
      WriteDouble(obj);
    }
    internal void WriteObject(ref byte obj)
    {
      WriteByte(obj);
    }
    internal void WriteObject(ref bool obj)
    {
      WriteBoolean(obj);
    }

    /// <summary>
    /// Serialize the given object.
    /// The <c>ToData</c> method of the object is invoked.
    /// </summary>
    /// <param name="obj">The object to serialize</param>
    public void WriteObject(Serializable obj)
    {
      WriteObjectInternal(obj);
    }

    /// <summary>
    /// Serialize the given object which implements
    /// <c>IGFSerializable</c>.
    /// The <c>ToData</c> method of the object is invoked.
    /// </summary>
    /// <param name="obj">The object to serialize</param>
    public void WriteObject(IGFSerializable obj)
    {
      WriteObjectInternal(obj);
    }

    /// <summary>
    /// Advance the buffer cursor by the given offset.
    /// </summary>
    /// <remarks>
    /// This can be used to allow for holes that can be filled later using
    /// <c>BufferLength</c> property.
    /// </remarks>
    /// <exception cref="GemFireIOException">
    /// If the length of the buffers overflows.
    /// </exception>
    public void AdvanceCursor(UInt32 offset)
    {
      m_cursor += (int)offset;
    }

    /// <summary>
    /// Rewind the buffer cursor by the given offset.
    /// </summary>
    /// <exception cref="GemFireIOException">
    /// If the length of the buffers overflows.
    /// </exception>
    public unsafe void RewindCursor(UInt32 offset)
    {
      WriteBytesToUMDataOutput();

      NativePtr->rewindCursor(offset);
      SetBuffer();
    }

    /// <summary>
    /// Get the current length of the byte stream.
    /// </summary>
    public unsafe UInt32 BufferLength
    {
      get
      {
        WriteBytesToUMDataOutput();
        SetBuffer();
        return NativePtr->getBufferLength();
      }
    }

    /// <summary>
    /// Reset the current length of the byte stream to zero.
    /// </summary>
    public unsafe void Reset()
    {
      WriteBytesToUMDataOutput();

      NativePtr->reset();
      SetBuffer();
    }

    #endregion

    #region Internal methods and properties

    internal static int getEncodedLength(string input)
    {
      int utflen = 0;

      for (int index = 0; index < input.Length; ++index)
      {
        char c = input[index];
        if ((c >= 0x0001) && (c <= 0x007F))
        {
          utflen++;
        }
        else if (c > 0x07FF)
        {
          utflen += 3;
        }
        else if (c == 0x0000)
        {
          utflen += 2;
        }
        else
        {
          utflen += 2;
        }
      }
      return utflen;
    }

    internal static SByte GetTypeId(UInt32 classId)
    {
      //Serializable
      if (classId >= 0x80000000)
      {
        return (SByte)(classId + 0x80000000);
      }

      //one-byte class id
      if (classId <= 0x7F)
      {
        return 39;
      }

      //four-byte class id
      if (classId > 0x7FFF)
      {
        return 37;
      }
      //two-byte class id
      return 38;
    }

    internal static SByte DSFID(UInt32 classId)
    {
      if (classId >= 0x80000000)
      {
        return (SByte)((classId + 0x80000000) >> 29);
      }
      return 0;
    }

    internal unsafe void WriteBytesToUMDataOutput()
    {
      NativePtr->advanceCursor((uint)m_cursor);
      m_cursor = 0;
      m_remainingBufferLength = 0;
      m_bytes = null;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal bool IsManagedObject()
    {
      return m_isManagedObject;
    }

    internal unsafe void SetBuffer()
    {
      m_cursor = 0;
      m_bytes = NativePtr->getCursor();
      m_remainingBufferLength = NativePtr->getRemainingBufferLength();
    }

    public unsafe IntPtr NativeIntPtr
    {
      get
      {
        return (IntPtr)_NativePtr;
      }
    }

    #endregion

    /// <summary>
    /// Write a <c>DateTime</c> object to the <c>DataOutput</c>.
    /// </summary>
    /// <param name="dt">The <c>DateTime</c> to write</param>
    public void WriteDate(DateTime dt)
    {
      if (dt.Ticks == 0)
        WriteInt64(-1);
      else
        CacheableDate.Create(dt).ToData(this);
    }
  }

  namespace Template
  {
    [Obsolete("Use classes and APIs from the MelraNia.GemFire.Cache.Generic namespace")]
    class BultinHashcodes
    {

      public static Int32 GetHash(Object val)
      {
        return val.GetHashCode();
      }

      public static Int32 GetHash(Int64 val)
      {
        Int64 tmp = (Int64)val;
        return tmp.GetHashCode();
      }

      public static Int32 GetHash(double val)
      {
        double tmp = (double)val;
        return tmp.GetHashCode();
      }

      public static Int32 GetHash(Int32 val)
      {
        Int32 tmp = (Int32)val;
        return tmp.GetHashCode();
      }

      public static Int32 GetHash(byte val)
      {
        return val;
      }

      public static Int32 GetHash(float val)
      {
        float tmp = (float)val;
        return tmp.GetHashCode();
      }

      public static Int32 GetHash(UInt32 val)
      {
        return unchecked((Int32)val);
      }



      public static Int32 GetHash(UInt16 val)
      {
        return val;
      }

      public static Int32 GetHash(Int16 val)
      {
        return val;
      }

      public static Int32 GetIntHash(Int32 val)
      {
        return val;
      }

      public static Int32 GetHash(bool val)
      {
        return val ? 1231 : 1237;
      }
    }
  }
}
