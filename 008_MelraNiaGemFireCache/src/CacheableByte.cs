/*
 * Wraps a byte as a cache key, built from a managed value or from a native serializable pointer,
 * with storage, serialization and equality coming from ByteCacheableKey.
 */
using System;


namespace MelraNia.GemFire.Cache
{
  public class CacheableByte : Template.ByteCacheableKey
  {
    #region Private methods

    private unsafe CacheableByte(gemfire.Serializable* nativeptr)
      : base(nativeptr) { }
    #endregion

    public CacheableByte(byte value) : base(value) { }

    public CacheableByte() : base(0) { }
    #region Public methods

    /// <summary>
    /// A null native pointer gives null rather than a wrapper.
    /// </summary>
    internal static unsafe IGFSerializable Create(gemfire.Serializable* obj)
    {
      return (obj != null ? new CacheableByte(obj) : null);
    }

    public static CacheableByte Create(byte value)
    {
      return new CacheableByte(value);
    }

    /// <summary>
    /// A null argument throws NullReferenceException because m_value is read directly.
    /// </summary>
    public static explicit operator byte(CacheableByte value)
    {
      return value.m_value;
    }

    public static IGFSerializable CreateDeserializable()
    {
      return new CacheableByte();
    }
    #endregion
  }
}
