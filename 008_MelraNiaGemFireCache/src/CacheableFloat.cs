/*
 * Wraps a float as a cache key, built from a managed value or from a native serializable pointer,
 * with storage, serialization and equality coming from FloatCacheableKey.
 */
using System;


namespace MelraNia.GemFire.Cache
{
  public class CacheableFloat : Template.FloatCacheableKey
  {
    #region Private methods

    private unsafe CacheableFloat(gemfire.Serializable* nativeptr)
      : base(nativeptr) { }
    #endregion

    public CacheableFloat(float value) : base(value) { }

    public CacheableFloat() : base(0.0f) { }
    #region Public methods

    /// <summary>
    /// A null native pointer gives null rather than a wrapper.
    /// </summary>
    internal static unsafe IGFSerializable Create(gemfire.Serializable* obj)
    {
      return (obj != null ? new CacheableFloat(obj) : null);
    }

    public static CacheableFloat Create(float value)
    {
      return new CacheableFloat(value);
    }

    /// <summary>
    /// A null argument throws NullReferenceException because m_value is read directly.
    /// </summary>
    public static explicit operator float(CacheableFloat value)
    {
      float res = value.m_value;
      return res;
    }

    public static IGFSerializable CreateDeserializable()
    {
      return new CacheableFloat();
    }
    #endregion
  }
}
