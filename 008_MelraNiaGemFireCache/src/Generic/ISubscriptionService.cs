/*
 * Declares how a client registers and drops interest in individual keys, in all keys, or in key
 * patterns given as regex strings, and how it reads back what is registered. Overloads grow by
 * trailing flags, and the shorter forms leave those flags to the implementation. Each bool carries
 * MarshalAs U1, so it crosses into unmanaged code as a single byte.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using MelraNia.GemFire.Cache.Generic;

#pragma warning disable 618

namespace MelraNia.GemFire.Cache.Generic
{
  /// <summary>
  /// Provides operations for registering interest in entries and regular
  /// expressions on the client.
  /// </summary>
  /// <remarks>
  /// This interface differs from native client as MelraNia.GemFire.Cache.Generic.IRegionService
  /// serves as the common factory for getting caches for cache instances
  /// or client proxies to regions on the servers.
  /// </remarks>
  public interface ISubscriptionService<TKey>
  {
    #region Register, Unregister InterestList functions

    void RegisterKeys(ICollection<TKey> keys);

    void RegisterKeys(ICollection<TKey> keys,
      [MarshalAs(UnmanagedType.U1)] bool isDurable,
      [MarshalAs(UnmanagedType.U1)] bool getInitialValues);

    void RegisterKeys(ICollection<TKey> keys,
      [MarshalAs(UnmanagedType.U1)] bool isDurable,
      [MarshalAs(UnmanagedType.U1)] bool getInitialValues,
      [MarshalAs(UnmanagedType.U1)] bool receiveValues);

    void UnregisterKeys(ICollection<TKey> keys);

    void RegisterAllKeys();

    void RegisterAllKeys([MarshalAs(UnmanagedType.U1)] bool isDurable);

    /// <summary>
    /// Unlike RegisterKeys, this overload takes a resultKeys collection instead of a key list,
    /// placed between the isDurable and getInitialValues flags.
    /// </summary>
    void RegisterAllKeys([MarshalAs(UnmanagedType.U1)] bool isDurable,
      ICollection<TKey> resultKeys, [MarshalAs(UnmanagedType.U1)] bool getInitialValues);

    void RegisterAllKeys([MarshalAs(UnmanagedType.U1)] bool isDurable,
      ICollection<TKey> resultKeys, [MarshalAs(UnmanagedType.U1)] bool getInitialValues,
      [MarshalAs(UnmanagedType.U1)] bool receiveValues);

    /// <summary>
    /// Key interest comes back typed by TKey, while regex interest comes back as pattern strings,
    /// so the two lists are read through separate methods.
    /// </summary>
    ICollection<TKey> GetInterestList();

    ICollection<string> GetInterestListRegex();

    void UnregisterAllKeys();

    #endregion

    #region Register, Unregister Regex functions

    void RegisterRegex(string regex);

    void RegisterRegex(string regex, [MarshalAs(UnmanagedType.U1)] bool isDurable);

    /// <summary>
    /// The regex overloads follow the RegisterAllKeys parameter order, with the pattern string
    /// added first.
    /// </summary>
    void RegisterRegex(string regex, [MarshalAs(UnmanagedType.U1)] bool isDurable, ICollection<TKey> resultKeys);

    void RegisterRegex(string regex, [MarshalAs(UnmanagedType.U1)] bool isDurable,
      ICollection<TKey> resultKeys, [MarshalAs(UnmanagedType.U1)] bool getInitialValues);
    void RegisterRegex(string regex, [MarshalAs(UnmanagedType.U1)] bool isDurable,
      ICollection<TKey> resultKeys, [MarshalAs(UnmanagedType.U1)] bool getInitialValues, [MarshalAs(UnmanagedType.U1)] bool receiveValues);
    void UnregisterRegex(string regex);

    #endregion
  }
}
