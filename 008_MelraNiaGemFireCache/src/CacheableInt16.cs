/*
 * Wraps a short as a cache key, built from a managed value or from a native serializable pointer,
 * with storage, serialization and equality coming from Int16CacheableKey.
 */
using System;


namespace MelraNia.GemFire.Cache
{
  public class CacheableInt16 : Template.Int16CacheableKey
  {
    #region Private methods

    private unsafe CacheableInt16(gemfire.Serializable* nativeptr)
      : base(nativeptr) { }
    #endregion

    public CacheableInt16(short value) : base(value) { }

    public CacheableInt16() : base(0) { }
    #region Public methods

    /// <summary>
    /// A null native pointer gives null rather than a wrapper.
    /// </summary>
    internal static unsafe IGFSerializable Create(gemfire.Serializable* obj)
    {
      return (obj != null ? new CacheableInt16(obj) : null);
    }

    public static CacheableInt16 Create(short value)
    {
      return new CacheableInt16(value);
    }

    /// <summary>
    /// A null argument throws NullReferenceException because m_value is read directly.
    /// </summary>
    public static explicit operator short(CacheableInt16 value)
    {
      return value.m_value;
    }

    public static IGFSerializable CreateDeserializable()
    {
      return new CacheableInt16();
    }
    #endregion
  }
}
