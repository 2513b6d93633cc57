/*
 * Holds one bool as a cache key. It arrives through the public constructor, or through the native
 * pointer's value(). ToData writes it with WriteBoolean, and FromData reads it back into the same
 * instance. Equality and hashing look only at the stored bool.
 */
using System;
using System.Runtime.InteropServices;


namespace MelraNia.GemFire.Cache.Template
{
  public class BooleanCacheableKey : CacheableKey
  {
    #region Private members

    protected bool m_value;

    #endregion

    #region Private methods

    // This is the constructor called by Create<T>().
    protected unsafe BooleanCacheableKey(gemfire.Serializable* nativeptr)
      : base(nativeptr)
    {
      // The flag turns true only after the body finishes, so Dispose(true) runs only when an
      // exception leaves the try.
      bool mustDelete = false;
      try
      {
        // This is guaranteed to be of the right type calling Create<T>().
        // So skip unboxing through type check.
        m_value = ((gemfire.NativeBoolean*)nativeptr)->value();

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
    public BooleanCacheableKey([MarshalAs(UnmanagedType.U1)] bool value)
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
      get { return (uint)GemFireClassIds.CacheableBoolean; }
    }

    public override void ToData(DataOutput output)
    {
      output.WriteBoolean(m_value);
    }

    public override IGFSerializable FromData(DataInput input)
    {
      // Overwrites this instance's value and returns the same object instead of a new one.
      m_value = (bool)input.ReadBoolean();
      return this; ;

    }

    public override uint ObjectSize
    {
      get
      {
        // Counts only the stored value; sizeof(bool) is 1.
        uint objectSize = sizeof(bool);
        return objectSize;
      }
    }

    public override string ToString()
    {
      bool res = (bool)m_value;
      return res.ToString();
    }

    /// <summary>
    /// Matches any BooleanCacheableKey, subclasses included, by value alone; null or another type
    /// gives false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool Equals(Object obj)
    {
      BooleanCacheableKey p = obj as BooleanCacheableKey;
      if (p == null)
      {
        return false;
      }
      bool v1 = m_value;
      bool v2 = p.Value;
      return v1.Equals(v2);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool Equals(ICacheableKey other)
    {
      // Unlike Equals(Object), the other key must also report the CacheableBoolean class id before
      // the values are compared.
      if (other == null || other.ClassId != (uint)GemFireClassIds.CacheableBoolean)
        return false;
      BooleanCacheableKey p = other as BooleanCacheableKey;
      if (p == null)
      {
        return false;
      }
      bool v1 = m_value;
      bool v2 = p.Value;
      return v1.Equals(v2);
    }

    public override int GetHashCode()
    {
      // Binds to GetHash(bool), which returns 1231 for true and 1237 for false.
      return BultinHashcodes.GetHash(m_value);
    }

    public bool Value
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        return m_value;
      }
    }


    #endregion

  }
}
