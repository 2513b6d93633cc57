using System;

namespace MelraNia.GemFire.Cache
{
  /// <summary>
  /// Factory to create strongly typed regions (<c>Region{TKey, TValue}</c>) in
  /// the cache.
  /// </summary>
  /// <remarks>
  /// The attributes have their own defaults, so it is not necessary to
  /// set all of its attributes before being used to construct a
  /// region.<p />
  /// 
  /// <c>RegionFactory</c> instances can be register in the
  /// <c>Cache</c> to obtain and use by name later.
  /// 
  /// The following example shows how to create a customized Region:
  /// <code>
  /// VAR cache = CacheFactory.Create();
  /// VAR regionFactory = cache.GetRegionFactory();
  /// VAR region = regionFactory.SetScope(ScopeType.Local)
  ///   .setCacheLoader(new TestCacheLoader())
  ///   .SetEntryTimeToLive(ExpirationAction.Destroy, 1000)
  ///   .Create&lt;Int32, String&gt;("MyLocalRegion");
  /// </code>
  /// </remarks>
  [Obsolete("Use classes and APIs from the MelraNia.GemFire.Cache.Generic namespace")]
  public sealed partial class RegionFactory
      : Internal.NativeRegionFactoryHandle
  {
    internal static unsafe RegionFactory Create(gemfire.RegionFactory* nativeptr)
    {
      return (nativeptr != null ? new RegionFactory(nativeptr) : null);
    }

    /// <summary>
    /// Sets the persistence manager for the <c>Region</c> and its attributes.
    /// </summary>
    /// <param name="libPath">Path of the library to use.</param>
    /// <param name="factoryFunctionName">
    /// The factory method name to create <c>PersistenceManager</c>.
    /// </param>
    /// <returns>
    /// A reference to this <c>RegionFactory</c> to enable invocations
    /// in the builder style. e.g. regionFactory.SetX().SetY().Create()
    /// </returns>
    public RegionFactory SetPersistenceManager(string libPath,
      string factoryFunctionName)
    {
      SetPersistenceManager(libPath, factoryFunctionName, (Properties)null);
      return this;
    }

    #region Private Constructor

    private unsafe RegionFactory(gemfire.RegionFactory* nativeptr)
      : base(nativeptr)
    {
    }

    #endregion
  }
}
