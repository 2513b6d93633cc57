/*
 * Holds one int as a cache key. It arrives through the public constructor, or through the native
 * pointer's value(). ToData writes it through WriteInt32, and FromData reads it back into the same
 * instance. Equality and hashing look only at the stored number.
 */
using System;
using System.Runtime.InteropServices;


namespace MelraNia.GemFire.Cache.Template
{
  public class Int32CacheableKey : CacheableKey
  {
    #region Private members

    protected int m_value;

    #endregion

    #region Private methods

    // This is the constructor called by Create<T>().
    protected unsafe Int32CacheableKey(gemfire.Serializable* nativeptr)
      : base(nativeptr)
    {
      // The flag turns true only after the body finishes, so Dispose(true) runs only when an
      // exception leaves the try.
      bool mustDelete = false;
      try
      {
        // This is guaranteed to be of the right type calling Create<T>().
        // So skip unboxing through type check.
        m_value = ((gemfire.NativeInt32*)nativeptr)->value();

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
    public Int32CacheableKey(int value)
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
      get { return (uint)GemFireClassIds.CacheableInt32; }
    }

    public override void ToData(DataOutput output)
    {
      // WriteInt32 casts to UInt32 before writing, so -1 goes out as the bit pattern 0xFFFFFFFF.
      output.WriteInt32(m_value);
    }

    public override IGFSerializable FromData(DataInput input)
    {
      // Overwrites this instance's value and returns the same object.
      m_value = (int)input.ReadInt32();
      return this; ;

    }

    public override uint ObjectSize
    {
      get
      {
        // Counts only the stored value; sizeof(int) is 4.
        uint objectSize = sizeof(int);
        return objectSize;
      }
    }

    public override string ToString()
    {
      int res = (int)m_value;
      return res.ToString();
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool Equals(Object obj)
    {
      // Matches any Int32CacheableKey, subclasses included, by value alone; null or another type
      // gives false.
      Int32CacheableKey p = obj as Int32CacheableKey;
      if (p == null)
      {
        return false;
      }
      int v1 = m_value;
      int v2 = p.Value;
      return v1.Equals(v2);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool Equals(ICacheableKey other)
    {
      // The other key must also report the CacheableInt32 class id, which Equals(Object) does not
      // check.
      if (other == null || other.ClassId != (uint)GemFireClassIds.CacheableInt32)
        return false;
      Int32CacheableKey p = other as Int32CacheableKey;
      if (p == null)
      {
        return false;
      }
      int v1 = m_value;
      int v2 = p.Value;
      return v1.Equals(v2);
    }

    public override int GetHashCode()
    {
      // Binds to GetHash(Int32), which returns int.GetHashCode, the value itself, so 42 hashes to
      // 42.
      return BultinHashcodes.GetHash(m_value);
    }

    public int Value
    {
      get
      {
        return m_value;
      }
    }


    #endregion

  }
}
