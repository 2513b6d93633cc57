/*
 * Wraps an int as a cache key, built from a managed value or from a native serializable pointer,
 * with storage, serialization and equality coming from Int32CacheableKey.
 */
using System;


namespace MelraNia.GemFire.Cache
{
  public class CacheableInt32 : Template.Int32CacheableKey
  {
    #region Private methods

    private unsafe CacheableInt32(gemfire.Serializable* nativeptr)
      : base(nativeptr) { }
    #endregion

    public CacheableInt32(int value) : base(value) { }

    public CacheableInt32() : base(0) { }
    #region Public methods

    /// <summary>
    /// A null native pointer gives null rather than a wrapper.
    /// </summary>
    internal static unsafe IGFSerializable Create(gemfire.Serializable* obj)
    {
      return (obj != null ? new CacheableInt32(obj) : null);
    }

    public static CacheableInt32 Create(int value)
    {
      return new CacheableInt32(value);
    }

    /// <summary>
    /// A null argument throws NullReferenceException because m_value is read directly.
    /// </summary>
    public static explicit operator int(CacheableInt32 value)
    {
      return value.m_value;
    }

    public static IGFSerializable CreateDeserializable()
    {
      return new CacheableInt32();
    }
    #endregion
  }
}
