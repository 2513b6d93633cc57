using System;

namespace MelraNia.GemFire.Cache
{
  [Obsolete("Use classes and APIs from the MelraNia.GemFire.Cache.Generic namespace")]
  public class CacheableString : CacheableKey
  {
    #region Private methods, members and constructors

    private const uint AsciiStringType = 0x80000057;
    private const uint AsciiStringHugeType = 0x80000058;
    private const uint StringHugeType = 0x80000059;
    private const uint WideStringType = 0x8000002A;

    private string m_value;
    private uint m_type;
    private int m_hashcode;

    private unsafe CacheableString(gemfire.Serializable* nativeptr)
      : base(nativeptr) { }

    #endregion

    #region Private constructors

    private CacheableString(char[] value, bool noParamCheck)
    {
      bool throwEx = false;
      try
      {
        m_value = new string(value);
        SetStringType();
        throwEx = true;
      }
      finally
      {
        if (!throwEx)
        {
          this.Dispose(true);
        }
      }
    }

    private CacheableString(string value, bool noParamCheck)
    {
      bool throwEx = false;
      try
      {
        m_value = value;
        SetStringType();
        throwEx = true;
      }
      finally
      {
        if (!throwEx)
        {
          this.Dispose(true);
        }
      }
    }

    private CacheableString(uint type)
    {
      bool throwEx = false;
      try
      {
        m_type = type;
        throwEx = true;
      }
      finally
      {
        if (!throwEx)
        {
          this.Dispose(true);
        }
      }
    }

    private CacheableString()
    {
      bool throwEx = false;
      try
      {
        m_type = AsciiStringType;
        throwEx = true;
      }
      finally
      {
        if (!throwEx)
        {
          this.Dispose(true);
        }
      }
    }

    #endregion

    #region Public factory methods

    /// <summary>
    /// Creates a new instance of the <see cref="CacheableString"/> class from
    /// the given <c>char</c> array.
    /// </summary>
    /// <remarks>
    /// A deep copy of the given <c>char</c> array is made.
    /// </remarks>
    public CacheableString(char[] value)
    {
      bool throwEx = false;
      try
      {
        if (value==null)
        {
          throw new IllegalArgumentException("CacheableString: null or " +
            "zero-length character array provided to the constructor.");
        }
        m_value = new string(value);
        SetStringType();
        throwEx = true;
      }
      finally
      {
        if (!throwEx)
        {
          this.Dispose(true);
        }
      }
    }

    /// <summary>
    /// Creates a new instance of the <see cref="CacheableString"/> class from
    /// the given <c>string</c>.
    /// </summary>
    public CacheableString(string value)
    {
      bool throwEx = false;
      try
      {
        if (value == null)
        {
          throw new IllegalArgumentException("CacheableString: null or " +
            "zero-length string provided to the constructor.");
        }
        m_value = value;
        SetStringType();
        throwEx = true;
      }
      finally
      {
        if (!throwEx)
        {
          this.Dispose(true);
        }
      }
    }

    #endregion

    #region Internal factory functions

    internal static unsafe new IGFSerializable Create(gemfire.Serializable* obj)
    {
      return (obj != null ? new CacheableString(obj) : null);
    }

    #endregion

    #region Public static factory methods

    /// <summary>
    /// Creates a new string cache-able object.
    /// </summary>
    public static CacheableString Create(char[] value)
    {
      if ((value != null) && (value.Length > 0))
      {
        return new CacheableString(value, true);
      }
      else
      {
        return null;
      }
    }

    /// <summary>
    /// Creates a new string cache-able object.
    /// </summary>
    public static CacheableString Create(string value)
    {
      if (value != null)
      {
        return new CacheableString(value, true);
      }
      else
      {
        return null;
      }
    }

    #endregion

    #region Public functions

    /// <summary>
    /// Serialize this object
    /// </summary>
    /// <param name="output">
    /// The <c>DataOutput</c> object to use for serializing the object.
    /// </param>
    public override void ToData(DataOutput output)
    {
      switch (m_type)
      {
        case AsciiStringType:
        case WideStringType:
          output.WriteUTF(m_value);
          break;
        case AsciiStringHugeType:
          output.WriteASCIIHuge(m_value);
          break;
        default:
          output.WriteUTFHuge(m_value);
          break;
      }
    }

    /// <summary>
    /// Deserialize this object
    /// </summary>
    /// <param name="input">
    /// The <c>DataInput</c> stream to use for reading the object data.
    /// </param>
    public override IGFSerializable FromData(DataInput input)
    {
      switch (m_type)
      {
        case AsciiStringType:
        case WideStringType:
          m_value = input.ReadUTF();
          break;
        case AsciiStringHugeType:
          m_value = input.ReadASCIIHuge();
          break;
        default:
          m_value = input.ReadUTFHuge();
          break;
      }
      return this;
    }

    /// <summary>
    /// Return the classId of the instance being serialized.
    /// This is used by deserialization to determine what instance
    /// type to create and deserialize into.
    /// </summary>
    public override uint ClassId
    {
      get
      {
        return m_type;
      }
    }

    /// <summary>
    /// return the size of this object in bytes
    /// </summary>
    public override uint ObjectSize
    {
      get
      {
        return (uint)m_value.Length;
      }
    }

    /// <summary>
    /// Provides a human readable display string for this region.
    /// </summary>
    public override string ToString()
    {
      return m_value;
    }

    /// <summary>
    /// return true if this key matches other.
    /// </summary>
    public override bool Equals(Object obj)
    {
      CacheableString cs = obj as CacheableString;
      if (cs != null)
      {
        string val = cs.m_value;
        return m_value.Equals(val);
      }
      return false;
    }

    /// <summary>
    /// return true if this key matches other.
    /// </summary>
    public override bool Equals(ICacheableKey other)
    {
      if ((other != null) && (other.ClassId == this.ClassId))
      {
        CacheableString cs = other as CacheableString;
        if (cs == null)
          return false;
        string val = cs.m_value;
        return m_value.Equals(val);
      }
      return false;
    }

    /// <summary>
    /// return the hashcode for this key.
    /// </summary>
    public override int GetHashCode()
    {
      if (string.IsNullOrEmpty(m_value))
        return 0;

      if (m_hashcode == 0)
      {
        int prime = 31;
        int localHash = 0;
        for (int i = 0; i < m_value.Length; i++)
        {
          localHash = m_value[i] + (prime * localHash);
        }
        m_hashcode = localHash;
      }
      return m_hashcode;
    }

    #endregion

    /// <summary>
    /// Gets the string object of this <c>CacheableString</c>.
    /// </summary>
    public string Value
    {
      get
      {
        return m_value;
      }
    }

    /// <summary>
    /// static function which returns true if the specified
    /// CacheableString object is null or has a zero length string.
    /// </summary>
    /// <param name="value">
    /// </param>
    /// <returns>
    /// true if the string is null or zero length, else false
    /// </returns>
    public static bool IsNullOrEmpty(CacheableString value)
    {
      return (value == null || value.m_value.Length == 0);
    }

    /// <summary>
    /// operator for used for implicit casts from/to .NET strings
    /// to <c>CacheableString</c> objects. Simply returns the underlying
    /// object reference held by <see cref="CacheableString"/>.
    /// </summary>
    /// <param name="str">
    /// <see cref="CacheableString"/> object whose <see cref="string"/>
    /// value is required.
    /// </param>
    public static implicit operator string(CacheableString str)
    {
      return (str != null ? str.m_value : null);
    }

    /// <summary>
    /// Return the length of the string
    /// </summary>
    public uint Length
    {
      get
      {
        return (uint)m_value.Length;
      }
    }

    /// <summary>
    /// Indicates if this is a wide string (i.e. has non-ASCII chars)
    /// </summary>
    public bool IsWideString
    {
      get
      {
        return true;
      }
    }

    internal static IGFSerializable CreateDeserializable()
    {
      return new CacheableString(AsciiStringType);
    }

    internal static IGFSerializable createDeserializableHuge()
    {
      return new CacheableString(AsciiStringHugeType);
    }

    internal static IGFSerializable createUTFDeserializable()
    {
      return new CacheableString(WideStringType);
    }

    internal static IGFSerializable createUTFDeserializableHuge()
    {
      return new CacheableString(StringHugeType);
    }

    internal static string GetString(CacheableString cStr)
    {
      return cStr.m_value;
    }

    internal static unsafe string GetString(gemfire.CacheableString* cStr)
    {
      if (cStr != null)
      {
        if (cStr->isWideString())
          return ManagedString.Get(cStr->asWChar());
        else
          return ManagedString.Get(cStr->asChar());
      }
      return null;
    }

    private void SetStringType()
    {
      int utfLen = DataOutput.getEncodedLength(m_value);
      int strLen = m_value.Length;
      if (utfLen == strLen)
      {
        if ((uint)utfLen > 0xffff)
          m_type = AsciiStringHugeType;
        else
          m_type = AsciiStringType;
      }
      else
      {
        if ((uint)utfLen > 0xffff)
          m_type = StringHugeType;
        else
          m_type = WideStringType;
      }
    }
  }
}
