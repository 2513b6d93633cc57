/*
 * Holds one char as a cache key. It arrives through the public constructor, or through the native
 * pointer's value(). ToData passes it by reference to WriteObject, and FromData reads an unsigned
 * 16-bit number into the same instance. Equality and hashing look only at the stored character.
 */
using System;
using System.Runtime.InteropServices;


namespace MelraNia.GemFire.Cache.Template
{
  public class CharCacheableKey : CacheableKey
  {
    #region Private members

    protected char m_value;

    #endregion

    #region Private methods

    // This is the constructor called by Create<T>().
    protected unsafe CharCacheableKey(gemfire.Serializable* nativeptr)
      : base(nativeptr)
    {
      // The flag turns true only after the body finishes, so Dispose(true) runs only when an
      // exception leaves the try.
      bool mustDelete = false;
      try
      {
        // This is guaranteed to be of the right type calling Create<T>().
        // So skip unboxing through type check.
        m_value = ((gemfire.NativeChar*)nativeptr)->value();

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
    public CharCacheableKey([MarshalAs(UnmanagedType.U2)] char value)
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
      get { return (uint)GemFireClassIds.CacheableCharacter; }
    }

    public override void ToData(DataOutput output)
    {
      output.WriteObject(ref m_value);
    }

    public override IGFSerializable FromData(DataInput input)
    {
      // The unsigned 16-bit value is cast straight to char, e.g. 65 becomes 'A'; the instance is
      // updated in place and returned.
      m_value = (char)input.ReadUInt16();
      return this; ;

    }

    public override uint ObjectSize
    {
      get
      {
        // Counts only the stored value; sizeof(char) is 2.
        uint objectSize = sizeof(char);
        return objectSize;
      }
    }

    public override string ToString()
    {
      char res = (char)m_value;
      return res.ToString();
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool Equals(Object obj)
    {
      // Matches any CharCacheableKey, subclasses included, by value alone; null or another type
      // gives false.
      CharCacheableKey p = obj as CharCacheableKey;
      if (p == null)
      {
        return false;
      }
      char v1 = m_value;
      char v2 = p.Value;
      return v1.Equals(v2);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool Equals(ICacheableKey other)
    {
      // The other key must also report the CacheableCharacter class id, which Equals(Object) does
      // not check.
      if (other == null || other.ClassId != (uint)GemFireClassIds.CacheableCharacter)
        return false;
      CharCacheableKey p = other as CharCacheableKey;
      if (p == null)
      {
        return false;
      }
      char v1 = m_value;
      char v2 = p.Value;
      return v1.Equals(v2);
    }

    public override int GetHashCode()
    {
      // No char overload exists, so the char converts to UInt16 and that overload returns the code
      // unit itself: 'A' hashes to 65.
      return BultinHashcodes.GetHash(m_value);
    }

    public char Value
    {
      [return: MarshalAs(UnmanagedType.U2)]
      get
      {
        return m_value;
      }
    }


    #endregion

  }
}
