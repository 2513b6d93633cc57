/*
 * Wraps a bool as a cache key, built from a managed value or from a native serializable pointer.
 * Storage, serialization and equality come from BooleanCacheableKey.
 */
using System;
using System.Runtime.InteropServices;


namespace MelraNia.GemFire.Cache
{
  public class CacheableBoolean : Template.BooleanCacheableKey
  {
    #region Private methods

    private unsafe CacheableBoolean(gemfire.Serializable* nativeptr)
      : base(nativeptr) { }
    #endregion

    public CacheableBoolean([MarshalAs(UnmanagedType.U1)] bool value) : base(value) { }

    public CacheableBoolean() : base(false) { }
    #region Public methods

    /// <summary>
    /// A null native pointer gives null rather than a wrapper around nothing.
    /// </summary>
    internal static unsafe IGFSerializable Create(gemfire.Serializable* obj)
    {
      return (obj != null ? new CacheableBoolean(obj) : null);
    }

    public static CacheableBoolean Create([MarshalAs(UnmanagedType.U1)] bool value)
    {
      return new CacheableBoolean(value);
    }

    /// <summary>
    /// Reads m_value directly, so a null argument throws NullReferenceException.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public static explicit operator bool(CacheableBoolean value)
    {
      return value.m_value;
    }

    /// <summary>
    /// Starts at false; FromData then overwrites the value when an instance is read from a stream.
    /// </summary>
    public static IGFSerializable CreateDeserializable()
    {
      return new CacheableBoolean();
    }
    #endregion
  }
}
