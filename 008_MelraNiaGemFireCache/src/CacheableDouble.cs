/*
 * Wraps a double as a cache key, built from a managed value or from a native serializable pointer,
 * with storage, serialization and equality coming from DoubleCacheableKey.
 */
using System;


namespace MelraNia.GemFire.Cache
{
  public class CacheableDouble : Template.DoubleCacheableKey
  {
    #region Private methods

    private unsafe CacheableDouble(gemfire.Serializable* nativeptr)
      : base(nativeptr) { }
    #endregion

    public CacheableDouble(double value) : base(value) { }

    public CacheableDouble() : base(0.0) { }
    #region Public methods

    /// <summary>
    /// A null native pointer gives null rather than a wrapper.
    /// </summary>
    internal static unsafe IGFSerializable Create(gemfire.Serializable* obj)
    {
      return (obj != null ? new CacheableDouble(obj) : null);
    }

    public static CacheableDouble Create(double value)
    {
      return new CacheableDouble(value);
    }

    /// <summary>
    /// A null argument throws NullReferenceException because m_value is read directly.
    /// </summary>
    public static explicit operator double(CacheableDouble value)
    {
      return value.m_value;
    }

    public static IGFSerializable CreateDeserializable()
    {
      return new CacheableDouble();
    }
    #endregion
  }
}
