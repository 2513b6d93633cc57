using System;

namespace MelraNia.GemFire.Cache
{
  /// <summary>
  /// <para>Provides query service to init, access cache and call for query execution.</para>
  /// </summary>
  /// <remarks>
  /// <para>QueryService, once initialized, can be used to access cache and do
  /// <c>Query</c> execution.
  /// 
  /// The following example shows how to get <c>QueryService</c> from
  /// <c>Cache</c>
  /// <code>
  /// VAR cacheFactory = MelraNia.GemFire.Cache.CacheFactory.CreateCacheFactory();
  /// VAR cache = cacheFactory.SetSubscriptionEnabled(true)
  ///   .SetPdxReadSerialized(false)
  ///   .AddLocator(CacheHelper.Locators).AddServer(CacheHelper.CacheServer1Endpoint)
  ///   .Create();
  /// 
  /// VAR qService = cache.GetQueryService();
  /// </code>
  /// </para>
  /// </remarks>
  [Obsolete("Use classes and APIs from the MelraNia.GemFire.Cache.Generic namespace")]
  public sealed class QueryService
      : Internal.NativeQueryServiceHandle
  {
    #region Internal constructor

    internal static unsafe QueryService Create(gemfire.QueryService* nativeptr)
    {
      return (nativeptr != null ? new QueryService(nativeptr) : null);
    }

    #endregion

    #region Private constructor

    private unsafe QueryService(gemfire.QueryService* nativeptr)
      : base(nativeptr)
    {
    }

    #endregion
  }
}
