/*
 * Wraps a char as a cache key, built from a managed value or from a native serializable pointer.
 * Storage, serialization and equality come from CharCacheableKey, and the MarshalAs attributes
 * pass the char as an unsigned two-byte value.
 */
using System;
using System.Runtime.InteropServices;


namespace MelraNia.GemFire.Cache
{
  public class CacheableCharacter : Template.CharCacheableKey
  {
    #region Private methods

    private unsafe CacheableCharacter(gemfire.Serializable* nativeptr)
      : base(nativeptr) { }
    #endregion

    public CacheableCharacter([MarshalAs(UnmanagedType.U2)] char value)
      : base(value) { }

    /// <summary>
    /// new char() is '\0', the placeholder value until FromData replaces it.
    /// </summary>
    public CacheableCharacter() : base(new char()) { }
    #region Public methods

    /// <summary>
    /// A null native pointer gives null rather than a wrapper.
    /// </summary>
    internal static unsafe IGFSerializable Create(gemfire.Serializable* obj)
    {
      return (obj != null ? new CacheableCharacter(obj) : null);
    }

    public static CacheableCharacter Create([MarshalAs(UnmanagedType.U2)] char value)
    {
      return new CacheableCharacter(value);
    }

    /// <summary>
    /// A null argument throws NullReferenceException because m_value is read directly.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U2)]
    public static explicit operator char(CacheableCharacter value)
    {
      return value.m_value;
    }

    public static IGFSerializable CreateDeserializable()
    {
      return new CacheableCharacter();
    }
    #endregion
  }
}
