/*
 * Holds one short as a cache key. It arrives through the public constructor, or through the native
 * pointer's value(). ToData writes it through WriteInt16, and FromData reads it back into the same
 * instance. Equality and hashing look only at the stored number.
 */
using System;
using System.Runtime.InteropServices;


namespace MelraNia.GemFire.Cache.Template
{
  public class Int16CacheableKey : CacheableKey
  {
    #region Private members

    protected short m_value;

    #endregion

    #region Private methods

    // This is the constructor called by Create<T>().
    protected unsafe Int16CacheableKey(gemfire.Serializable* nativeptr)
      : base(nativeptr)
    {
      // The flag turns true only after the body finishes, so Dispose(true) runs only when an
      // exception leaves the try.
      bool mustDelete = false;
      try
      {
        // This is guaranteed to be of the right type calling Create<T>().
        // So skip unboxing through type check.
        m_value = ((gemfire.NativeInt16*)nativeptr)->value();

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
    public Int16CacheableKey(short value)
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
      get { return (uint)GemFireClassIds.CacheableInt16; }
    }

    public override void ToData(DataOutput output)
    {
      // WriteInt16 casts to UInt16 before writing, so -1 goes out as the bit pattern 0xFFFF.
      output.WriteInt16(m_value);
    }

    public override IGFSerializable FromData(DataInput input)
    {
      // Overwrites this instance's value and returns the same object.
      m_value = (short)input.ReadInt16();
      return this; ;

    }

    public override uint ObjectSize
    {
      get
      {
        // Counts only the stored value; sizeof(short) is 2.
        uint objectSize = sizeof(short);
        return objectSize;
      }
    }

    public override string ToString()
    {
      short res = (short)m_value;
      return res.ToString();
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool Equals(Object obj)
    {
      // Matches any Int16CacheableKey, subclasses included, by value alone; null or another type
      // gives false.
      Int16CacheableKey p = obj as Int16CacheableKey;
      if (p == null)
      {
        return false;
      }
      short v1 = m_value;
      short v2 = p.Value;
      return v1.Equals(v2);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool Equals(ICacheableKey other)
    {
      // The other key must also report the CacheableInt16 class id, which Equals(Object) does not
      // check.
      if (other == null || other.ClassId != (uint)GemFireClassIds.CacheableInt16)
        return false;
      Int16CacheableKey p = other as Int16CacheableKey;
      if (p == null)
      {
        return false;
      }
      short v1 = m_value;
      short v2 = p.Value;
      return v1.Equals(v2);
    }

    public override int GetHashCode()
    {
      // Binds to GetHash(Int16), which returns the value itself, so -5 hashes to -5.
      return BultinHashcodes.GetHash(m_value);
    }

    public short Value
    {
      get
      {
        return m_value;
      }
    }


    #endregion

  }
}
