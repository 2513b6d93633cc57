/*
 * Holds one double as a cache key. It arrives through the public constructor, or through the
 * native pointer's value(). ToData writes it with WriteDouble, and FromData reads it back into the
 * same instance. Equality and hashing look only at the stored number.
 */
using System;
using System.Runtime.InteropServices;


namespace MelraNia.GemFire.Cache.Template
{
  public class DoubleCacheableKey : CacheableKey
  {
    #region Private members

    protected double m_value;

    #endregion

    #region Private methods

    // This is the constructor called by Create<T>().
    protected unsafe DoubleCacheableKey(gemfire.Serializable* nativeptr)
      : base(nativeptr)
    {
      // The flag turns true only after the body finishes, so Dispose(true) runs only when an
      // exception leaves the try.
      bool mustDelete = false;
      try
      {
        // This is guaranteed to be of the right type calling Create<T>().
        // So skip unboxing through type check.
        m_value = ((gemfire.NativeDouble*)nativeptr)->value();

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
    public DoubleCacheableKey(double value)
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
      get { return (uint)GemFireClassIds.CacheableDouble; }
    }

    public override void ToData(DataOutput output)
    {
      output.WriteDouble(m_value);
    }

    public override IGFSerializable FromData(DataInput input)
    {
      // Overwrites this instance's value and returns the same object.
      m_value = (double)input.ReadDouble();
      return this; ;

    }

    public override uint ObjectSize
    {
      get
      {
        // Counts only the stored value; sizeof(double) is 8.
        uint objectSize = sizeof(double);
        return objectSize;
      }
    }

    public override string ToString()
    {
      double res = (double)m_value;
      return res.ToString();
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool Equals(Object obj)
    {
      // Matches any DoubleCacheableKey by value; double.Equals treats NaN as equal to NaN, unlike
      // the == operator.
      DoubleCacheableKey p = obj as DoubleCacheableKey;
      if (p == null)
      {
        return false;
      }
      double v1 = m_value;
      double v2 = p.Value;
      return v1.Equals(v2);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool Equals(ICacheableKey other)
    {
      // The other key must also report the CacheableDouble class id, which Equals(Object) does not
      // check.
      if (other == null || other.ClassId != (uint)GemFireClassIds.CacheableDouble)
        return false;
      DoubleCacheableKey p = other as DoubleCacheableKey;
      if (p == null)
      {
        return false;
      }
      double v1 = m_value;
      double v2 = p.Value;
      return v1.Equals(v2);
    }

    public override int GetHashCode()
    {
      // Binds to GetHash(double), which returns double.GetHashCode of the value.
      return BultinHashcodes.GetHash(m_value);
    }

    public double Value
    {
      get
      {
        return m_value;
      }
    }


    #endregion

  }
}
