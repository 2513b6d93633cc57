using System;
using System.Collections.Generic;
using MelraNia.GemFire.Cache.Internal;

namespace MelraNia.GemFire.Cache
{
  [Obsolete("Use classes and APIs from the MelraNia.GemFire.Cache.Generic namespace")]
  public sealed partial class DataInput : Internal.NativeDataInputHandle
  {
    #region Private members
    private const long NullObjTypeId = 41;
    private const long ClrArrayTypeId = 69;
    private const long UserDataTypeId = 39;
    private const long UserData2TypeId = 38;
    private const long UserData4TypeId = 37;
    private const long FixedIdByteTypeId = 1;
    private const long FixedIdShortTypeId = 2;
    private const long FixedIdIntTypeId = 3;
    private const long DSFidStart = 0x80000000L;

    private unsafe byte* m_buffer = null;
    private uint m_bufferLength;
    private int m_cursor;
    private bool m_isManagedObject;

    internal unsafe DataInput(gemfire.DataInput* nativeptr, bool managedObject)
      : base(nativeptr, false)
    {
      bool throwEx = false;
      try
      {
        m_cursor = 0;
        m_isManagedObject = managedObject;
        byte* buffptr = gemfire.DataInputHelper.getCursor(nativeptr);
        m_buffer = buffptr;
        if (buffptr != null)
          m_bufferLength = (uint)gemfire.DataInputHelper.getRemainingBytes(nativeptr);
        else
          m_bufferLength = 0;
        throwEx = true;
      }
      finally
      {
        if (!throwEx) {
          base.Dispose(true);
        }
      }
    }

    #endregion

    #region Private methods

    private void Cleanup()
    {
      InternalCleanup();
    }

    private void CheckArrayLength(int len, int elementSize)
    {
      if (m_cursor + (long)len * elementSize > m_bufferLength)
        throw new OutOfRangeException("DataInput: attempt to read beyond buffer");
    }

    #endregion

    // Region: Public methods

    /// <summary>
    /// Reads an array of bytes preceded by its length.
    /// </summary>
    /// <returns>The byte array read, or null for a null array</returns>
    public byte[] ReadBytes()
    {
      int len = ReadArrayLen();
      if (len >= 0)
      {
        if (len == 0)
          return new byte[0];
        CheckArrayLength(len, 1);
        return ReadBytesOnly((uint)len);
      }
      return null;
    }

    /// <summary>
    /// Reads an array of signed bytes preceded by its length.
    /// </summary>
    /// <returns>The signed byte array read, or null for a null array</returns>
    public sbyte[] ReadSBytes()
    {
      int len = ReadArrayLen();
      if (len >= 0)
      {
        if (len == 0)
          return new sbyte[0];
        CheckArrayLength(len, 1);
        return ReadSBytesOnly((uint)len);
      }
      return null;
    }

    /// <summary>
    /// Reads the length of an array.
    /// </summary>
    /// <returns>The length read, or -1 for a null array</returns>
    public int ReadArrayLen()
    {
      int code = Convert.ToInt32(ReadByte());
      if (code == 0xFF)
        return -1;
      uint len = (uint)code;
      if ((uint)code > 0xFC)
      {
        if (code == 0xFE)
          len = ReadUInt16();
        else if (code == 0xFD)
          len = ReadUInt32();
        else
          throw new IllegalStateException("unexpected array length code");
      }
      return (int)len;
    }

    /// <summary>
    /// Reads a 16-bit signed integer.
    /// </summary>
    public short ReadInt16()
    {
      return (short)ReadUInt16();
    }

    /// <summary>
    /// Reads a 32-bit signed integer.
    /// </summary>
    public int ReadInt32()
    {
      return (int)ReadUInt32();
    }

    /// <summary>
    /// Reads a 64-bit signed integer.
    /// </summary>
    public long ReadInt64()
    {
      return (long)ReadUInt64();
    }

    /// <summary>
    /// Reads a single-precision float.
    /// </summary>
    public float ReadFloat()
    {
      byte[] bytes;
      if (BitConverter.IsLittleEndian)
        bytes = ReadReverseBytesOnly(4);
      else
        bytes = ReadBytesOnly(4);
      float val = BitConverter.ToSingle(bytes, 0);
      return val;
    }

    /// <summary>
    /// Reads a double-precision float.
    /// </summary>
    public double ReadDouble()
    {
      byte[] bytes;
      if (BitConverter.IsLittleEndian)
        bytes = ReadReverseBytesOnly(8);
      else
        bytes = ReadBytesOnly(8);
      return BitConverter.ToDouble(bytes, 0);
    }

    /// <summary>
    /// Reads a .NET string.
    /// </summary>
    /// <returns>String read</returns>
    public string ReadUTF()
    {
      int len = (ushort)ReadUInt16();
      // Also check for buffer overrun
      if ((uint)(m_cursor + len) > m_bufferLength)
        throw new OutOfRangeException("DataInput: attempt to read beyond buffer");
      return DecodeBytes(len);
    }

    /// <summary>
    /// Reads a .NET huge string.
    /// </summary>
    /// <returns>String read</returns>
    public string ReadUTFHuge()
    {
      int len = (int)ReadUInt32();
      // Also check for buffer overrun
      CheckArrayLength(len, 2);
      char c;
      char[] chars = new char[len];
      for (int i = 0; i < len; ++i)
      {
        c = (char)ReadByte();
        c = (char)((c) << 8 | ReadByte());
        chars[i] = c;
      }
      return new string(chars);
    }

    /// <summary>
    /// Reads a .NET huge ASCII string.
    /// </summary>
    /// <returns>String read</returns>
    public string ReadASCIIHuge()
    {
      int len = (int)ReadUInt32();
      // Also check for buffer overrun
      if ((uint)(m_cursor + len) > m_bufferLength)
        throw new OutOfRangeException("DataInput: attempt to read beyond buffer");
      return DecodeBytes(len);
    }


    public void ReadByteArray(ref byte[] objArray)
    {
      int len = ReadArrayLen();
      if (len > 0)
      {
        CheckArrayLength(len, 1);
        objArray = new byte[len];
        for (int i = 0; i < len; i++)
        {
          byte val = ReadByte();
          objArray[i] = val;
        }
      }
    }

    public void ReadDoubleArray(ref double[] objArray)
    {
      int len = ReadArrayLen();
      if (len > 0)
      {
        CheckArrayLength(len, 8);
        objArray = new double[len];
        for (int i = 0; i < len; i++)
        {
          double val = ReadDouble();
          objArray[i] = val;
        }
      }
    }

    public void ReadFloatArray(ref float[] objArray)
    {
      int len = ReadArrayLen();
      if (len > 0)
      {
        CheckArrayLength(len, 4);
        objArray = new float[len];
        for (int i = 0; i < len; i++)
        {
          float val = ReadFloat();
          objArray[i] = val;
        }
      }
    }

    public void ReadInt16Array(ref short[] objArray)
    {
      int len = ReadArrayLen();
      if (len > 0)
      {
        CheckArrayLength(len, 2);
        objArray = new short[len];
        for (int i = 0; i < len; i++)
        {
          short val = ReadInt16();
          objArray[i] = val;
        }
      }
    }

    public void ReadInt32Array(ref int[] objArray)
    {
      int len = ReadArrayLen();
      if (len > 0)
      {
        CheckArrayLength(len, 4);
        objArray = new int[len];
        for (int i = 0; i < len; i++)
        {
          int val = ReadInt32();
          objArray[i] = val;
        }
      }
    }

    public void ReadInt64Array(ref long[] objArray)
    {
      int len = ReadArrayLen();
      if (len > 0)
      {
        CheckArrayLength(len, 8);
        objArray = new long[len];
        for (int i = 0; i < len; i++)
        {
          long val = ReadInt64();
          objArray[i] = val;
        }
      }
    }

    public void ReadBooleanArray(ref bool[] objArray)
    {
      int len = ReadArrayLen();
      if (len > 0)
      {
        CheckArrayLength(len, 1);
        objArray = new bool[len];
        for (int i = 0; i < len; i++)
        {
          bool val = ReadBoolean();
          objArray[i] = val;
        }
      }
    }

    public void ReadCharArray(ref char[] objArray)
    {
      int len = ReadArrayLen();
      if (len > 0)
      {
        CheckArrayLength(len, 2);
        objArray = new char[len];
        for (int i = 0; i < len; i++)
        {
          char val = (char)ReadUInt16();
          objArray[i] = val;
        }
      }
    }


    internal void ReadObject(ref long obj)
    {
      obj = ReadInt64();
    }

    internal void ReadObject(ref int obj)
    {
      obj = ReadInt32();
    }

    internal void ReadObject(ref short obj)
    {
      obj = ReadInt16();
    }

    internal void ReadObject(ref float obj)
    {
      obj = ReadFloat();
    }

    internal void ReadObject(ref double obj)
    {
      obj = ReadDouble();
    }

    internal void ReadObject(ref char obj)
    {
      obj = (char)ReadUInt16();
    }

    internal void ReadObject(ref byte obj)
    {
      obj = ReadByte();
    }

    internal void ReadObject(ref bool obj)
    {
      obj = ReadBoolean();
    }

    /// <summary>
    /// Reads an object serialized by <see cref="DataOutput.WriteObject"/>.
    /// </summary>
    /// <returns>The object read.</returns>
    public IGFSerializable ReadObject()
    {
      return ReadInternalObject();
    }

    /// <summary>
    /// read how many bytes have been read
    /// </summary>
    public unsafe uint BytesRead
    {
      get
      {
        //Advance native buffer pointer by how much cursor has advanced
        gemfire.DataInputHelper.advanceCursor(_NativePtr, m_cursor);
        m_cursor = 0;
        // Required reset after advancing native ptr because otherwise the
        // destructor of DataInput may try to advance it further when m_buffer != 0
        m_bufferLength = 0;
        SetBuffer();
        return (uint)gemfire.DataInputHelper.getBytesRead(_NativePtr);
      }
    }

    /// <summary>
    /// read how many bytes have remaining
    /// </summary>
    public unsafe uint BytesRemaining
    {
      get
      {
        //Advance native buffer pointer by how much cursor has advanced
        gemfire.DataInputHelper.advanceCursor(_NativePtr, m_cursor);
        m_cursor = 0;
        // Required reset after advancing native ptr because otherwise the
        // destructor of DataInput may try to advance it further when m_buffer != 0
        m_bufferLength = 0;
        SetBuffer();
        return (uint)gemfire.DataInputHelper.getRemainingBytes(_NativePtr);
      }
    }

    /// <summary>
    /// This cursor can be advanced to skip byte position
    /// </summary>
    /// <param name="offset">Advance by the number of bytes</param>
    public void AdvanceCursor(int offset)
    {
      m_cursor += offset;
    }
    
    /// <summary>
    /// This cursor can be rewound to previous byte position
    /// </summary>
    /// <param name="offset">Rewind by the number of bytes</param>
    public unsafe void RewindCursor(int offset)
    {
      //Advance native buffer pointer by how much cursor has advanced
      gemfire.DataInputHelper.advanceCursor(_NativePtr, m_cursor);
      m_cursor = 0;
      // Required reset after advancing native ptr because otherwise the
      // destructor of DataInput may try to advance it further when m_buffer != 0
      m_bufferLength = 0;
      gemfire.DataInputHelper.rewindCursor(_NativePtr, offset);
      SetBuffer();
    }
    
    /// <summary>
    /// Resets the cursor to the start of the buffer.
    /// </summary>
    public unsafe void Reset() {
      //Advance native buffer pointer by how much cursor has advanced
      gemfire.DataInputHelper.advanceCursor(_NativePtr, m_cursor);
      m_cursor = 0;
      // Required reset after advancing native ptr because otherwise the
      // destructor of DataInput may try to advance it further when m_buffer != 0
      m_bufferLength = 0;
      gemfire.DataInputHelper.reset(_NativePtr);
      SetBuffer();
    }

    /// <summary>
    /// Gets the underlying native data input object as an IntPtr.
    /// </summary>
    public unsafe IntPtr NativeIntPtr
    {
      get
      {
        gemfire.DataInput* di = (gemfire.DataInput*)_NativePtr;
        return new IntPtr(di);
      }
    }

    /// <summary>
    /// Reads a .NET Generic IDictionary[TKey, TValue]
    /// <returns>IDictionary[TKey, TValue] read</returns>
    /// </summary>
    public IDictionary<object, object> ReadDictionary()
    {
      int len = ReadArrayLen();
      if (len == -1)
        return null;
      return new Dictionary<object, object>();
    }

    /// <summary>
    /// Reads the CLR (.NET) <see cref="DateTime"/> object.
    /// </summary>
    /// <returns>The <c>DateTime</c> object.</returns>
    public DateTime ReadDate()
    {
      long ticks = ReadInt64();
      if (ticks != -1L)
      {
        // push the cursor back by 8 bytes
        m_cursor -= 8;
        CacheableDate dt = new CacheableDate();
        dt = (CacheableDate)dt.FromData(this);
        return dt.Value;
      }
      else
      {
        return DateTime.MinValue;
      }
    }

    // Region: Internal functions

    /// <summary>
    /// read how many bytes have been read
    /// </summary>
    internal uint BytesReadInternally
    {
      get
      {
        return (uint)m_cursor;
      }
    }

    /// <summary>
    /// Reads a <c>System.Collections.Hashtable</c> object.
    /// </summary>
    /// <returns>The <c>System.Collections.Hashtable</c> object.</returns>
    internal System.Collections.Hashtable ReadHashtable()
    {
      int len = ReadArrayLen();
      if (len == -1)
        return null;
      return new System.Collections.Hashtable();
    }

    internal object ReadStringArray()
    {
      int len = ReadArrayLen();
      if (len == -1)
        return null;

      if (len > 0)
        CheckArrayLength(len, 2);
      string[] sa = new string[len];

      if (len > 0)
      {
        for (int i = 0; i < len; i++)
        {
          sa[i] = ReadUTF();
        }
      }

      return sa;
    }

    internal unsafe void AdvanceUMCursor()
    {
      //Advance native buffer pointer by how much cursor has advanced
      gemfire.DataInputHelper.advanceCursor(_NativePtr, m_cursor);
      m_cursor = 0;
      // Required reset after advancing native ptr because otherwise the
      // destructor of DataInput may try to advance it further when m_buffer != 0
      m_bufferLength = 0;
    }
    internal unsafe void SetBuffer()
    {
      m_buffer = gemfire.DataInputHelper.getCursor(_NativePtr);
      m_cursor = 0;
      m_bufferLength = (uint)gemfire.DataInputHelper.getRemainingBytes(_NativePtr);
    }
    internal void CheckBufferSize(int size)
    {
      if ((uint)(m_cursor + size) > m_bufferLength)
        throw new OutOfRangeException("DataInput: attempt to read beyond buffer");
    }

    internal IGFSerializable ReadInternalObject()
    {
      long typeId = (sbyte)ReadByte();
      if (typeId == NullObjTypeId)
        return null;
      // CLR arrays
      if (typeId == ClrArrayTypeId)
        return null;
      bool fixedId = false;
      switch (typeId) 
      {
        case UserDataTypeId:
        typeId = (sbyte)ReadByte();
        break;
        case UserData2TypeId:
        typeId = (short)ReadUInt16();
        break;
        case UserData4TypeId:
        typeId = (int)ReadUInt32();
        break;
        case FixedIdByteTypeId:
        typeId = (sbyte)ReadByte();
        fixedId = true;
        break;
        case FixedIdShortTypeId:
        typeId = (short)ReadUInt16();
        fixedId = true;
        break;
        case FixedIdIntTypeId:
        typeId = (int)ReadUInt32();
        fixedId = true;
        break;
      }
      TypeFactoryMethod create;
      if (fixedId)
      {
        typeId = DSFidStart + typeId;
        create = Serializable.GetManagedDelegate(typeId);
      }
      else
      {
        create = Serializable.GetManagedDelegate(typeId);
        if (create == null)
        {
          typeId = DSFidStart + typeId;
          create = Serializable.GetManagedDelegate(typeId);
        }
      }

      if (create == null)
      {
        throw new IllegalStateException("Unregistered typeId in deserialization, aborting.");
      }

      IGFSerializable newObj = create();
      newObj.FromData(this);
      return newObj;
    }

    internal bool IsManagedObject() {
      return m_isManagedObject;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        try
        {
          Cleanup();
        }
        finally
        {
          base.Dispose(true);
        }
      }
      else
      {
        try
        {
          Cleanup();
        }
        finally
        {
          base.Dispose(false);
        }
      }
    }
  }
}
