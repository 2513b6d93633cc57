using System;

namespace MelraNia.GemFire.Cache
{
  /// <summary> 
  /// <c>Cache</c> instrance is obtained from <c>CacheFactory</c> 
  /// to prepare and access local cache.
  /// </summary>
  /// <remarks>
  /// <para>
  /// Every instance of <c>Cache</c> obtained for same <c>DistributedSystem</c>.
  /// is same until close is called on the <c>Cache</c>.
  /// </para><para>
  /// After closing the Cache, 
  /// <c>Cache.IsClosed()</c> will return <c>true</c>. Invoking any method other
  /// than <c>IsClosed</c> on a closed <c>Cache</c> instance
  /// is undefined.
  /// </para>
  /// </remarks>
  [Obsolete("Use classes and APIs from the MelraNia.GemFire.Cache.Generic namespace")]
  public sealed partial class Cache
   : Internal.NativeCacheHandle,
     IGemFireCache
  {
    #region Methods

    /// <summary>
    /// Closes this cache.
    /// </summary>
    public void Close()
    {
      Close(false);
    }

    #endregion

    #region Internal methods

    internal static unsafe Cache Create(gemfire.Cache* nativeptr)
    {
      return (nativeptr != null ? new Cache(nativeptr) : null);
    }

    #endregion

    #region Private constructors

    private unsafe Cache(gemfire.Cache* nativeptr)
      : base(nativeptr)
    {
    }

    #endregion
  }

}
