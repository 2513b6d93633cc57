/*
 * Holds one float as a cache key. It arrives through the public constructor, or through the native
 * pointer's value(). ToData writes it with WriteFloat, and FromData reads it back into the same
 * instance. Equality and hashing look only at the stored number.
 */
using System;
using System.Runtime.InteropServices;


namespace MelraNia.GemFire.Cache.Template
{
  public class FloatCacheableKey : CacheableKey
  {
    #region Private members

    protected float m_value;

    #endregion

    #region Private methods

    // This is the constructor called by Create<T>().
    protected unsafe FloatCacheableKey(gemfire.Serializable* nativeptr)
      : base(nativeptr)
    {
      // The flag turns true only after the body finishes, so Dispose(true) runs only when an
      // exception leaves the try.
      bool mustDelete = false;
      try
      {
        // This is guaranteed to be of the right type calling Create<T>().
        // So skip unboxing through type check.
        m_value = ((gemfire.NativeFloat*)nativeptr)->value();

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
    public FloatCacheableKey(float value)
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
      get { return (uint)GemFireClassIds.CacheableFloat; }
    }

    public override void ToData(DataOutput output)
    {
      output.WriteFloat(m_value);
    }

    public override IGFSerializable FromData(DataInput input)
    {
      // Overwrites this instance's value and returns the same object.
      m_value = (float)input.ReadFloat();
      return this; ;

    }

    public override uint ObjectSize
    {
      get
      {
        // Counts only the stored value; sizeof(float) is 4.
        uint objectSize = sizeof(float);
        return objectSize;
      }
    }

    public override string ToString()
    {
      float res = (float)m_value;
      return res.ToString();
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool Equals(Object obj)
    {
      // Matches any FloatCacheableKey by value; float.Equals treats NaN as equal to NaN, unlike
      // the == operator.
      FloatCacheableKey p = obj as FloatCacheableKey;
      if (p == null)
      {
        return false;
      }
      float v1 = m_value;
      float v2 = p.Value;
      return v1.Equals(v2);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool Equals(ICacheableKey other)
    {
      // The other key must also report the CacheableFloat class id, which Equals(Object) does not
      // check.
      if (other == null || other.ClassId != (uint)GemFireClassIds.CacheableFloat)
        return false;
      FloatCacheableKey p = other as FloatCacheableKey;
      if (p == null)
      {
        return false;
      }
      float v1 = m_value;
      float v2 = p.Value;
      return v1.Equals(v2);
    }

    public override int GetHashCode()
    {
      // Binds to GetHash(float), which returns float.GetHashCode of the value.
      return BultinHashcodes.GetHash(m_value);
    }

    public float Value
    {
      get
      {
        return m_value;
      }
    }


    #endregion

  }
}
