/*
 * Holds one byte as a cache key. It arrives through the public constructor, or through the native
 * pointer's value(). ToData writes it with WriteByte, and FromData reads it back into the same
 * instance. Equality and hashing look only at the stored byte.
 */
using System;
using System.Runtime.InteropServices;


namespace MelraNia.GemFire.Cache.Template
{
  public class ByteCacheableKey : CacheableKey
  {
    #region Private members

    protected byte m_value;

    #endregion

    #region Private methods

    // This is the constructor called by Create<T>().
    protected unsafe ByteCacheableKey(gemfire.Serializable* nativeptr)
      : base(nativeptr)
    {
      // The flag turns true only after the body finishes, so Dispose(true) runs only when an
      // exception leaves the try.
      bool mustDelete = false;
      try
      {
        // This is guaranteed to be of the right type calling Create<T>().
        // So skip unboxing through type check.
        m_value = ((gemfire.NativeByte*)nativeptr)->value();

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
    #endregion
    public ByteCacheableKey(byte value)
    {
      bool mustDelete = false;
      try
      {
        m_value = value;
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

    #region MelraNia.GemFire.Cache.ICacheableKey Members

    /// <summary>
    /// return the class id of this object
    /// </summary>
    public override uint ClassId
    {
      get { return (uint)GemFireClassIds.CacheableByte; }
    }

    public override void ToData(DataOutput output)
    {
      output.WriteByte(m_value);
    }

    public override IGFSerializable FromData(DataInput input)
    {
      // Overwrites this instance's value and returns the same object.
      m_value = (byte)input.ReadByte();
      return this; ;

    }

    public override uint ObjectSize
    {
      get
      {
        // Counts only the stored value; sizeof(byte) is 1.
        uint objectSize = sizeof(byte);
        return objectSize;
      }
    }

    public override string ToString()
    {
      byte res = (byte)m_value;
      return res.ToString();
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool Equals(Object obj)
    {
      // Matches any ByteCacheableKey, subclasses included, by value alone; null or another type
      // gives false.
      ByteCacheableKey p = obj as ByteCacheableKey;
      if (p == null)
      {
        return false;
      }
      byte v1 = m_value;
      byte v2 = p.Value;
      return v1.Equals(v2);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool Equals(ICacheableKey other)
    {
      // The other key must also report the CacheableByte class id, which Equals(Object) does not
      // check.
      if (other == null || other.ClassId != (uint)GemFireClassIds.CacheableByte)
        return false;
      ByteCacheableKey p = other as ByteCacheableKey;
      if (p == null)
      {
        return false;
      }
      byte v1 = m_value;
      byte v2 = p.Value;
      return v1.Equals(v2);
    }

    public override int GetHashCode()
    {
      // Binds to GetHash(byte), which returns the byte itself, so 200 hashes to 200.
      return BultinHashcodes.GetHash(m_value);
    }

    public byte Value
    {
      get
      {
        return m_value;
      }
    }


    #endregion

  }
}
