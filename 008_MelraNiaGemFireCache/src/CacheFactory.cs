using System;

namespace MelraNia.GemFire.Cache
{
  /// <summary>
  /// The <c>CacheFactory</c> will define a default {@link Pool} using the information
  /// given it by <c>defineDefaultPool</c> (which can only be called once per factory).
  /// If <c>defineDefaultPool</c> is not called, then once <c>create</c> is
  /// called a pool will be defined based on the <see cref="Region.Create(string)"/>
  /// information (the <c>Region</c> <c>setPoolName</c> method
  /// must be called to a connection pool name of the default pool as described in {@link Pool#DEFAULT_POOL_NAME}).
  /// If the factory creates a pool then the pool will be configured using the values obtained
  /// from the factory method and its properties. When a pool is created it will open 
  /// sockets based on its configuration and calls to its query methods.  If the sockets
  /// are unable to connect then the create cache call will fail with an exception.
  /// </summary>
  /// <remarks>
  /// <para>
  /// A <c>CacheFactory</c> instance may be obtained from 
  /// <see cref="CacheFactory.CreateCacheFactory" />
  /// .
  /// </para>
  /// <para>The following example shows how to create a CacheFactory and then create a cache
  /// with a pool using its default values</para>
  /// <c> CacheFactory cf = CacheFactory.CreateCacheFactory();</c><br/>
  /// <c> Cache c = cf.Create();</c><br/>
  /// </remarks>
  [Obsolete("Use classes and APIs from the MelraNia.GemFire.Cache.Generic namespace")]
  public partial class CacheFactory
      : Internal.NativeCacheFactoryHandle
  {
    private Properties m_dsProps;

    /// <summary>
    /// <para>creates an instance of CacheFactory with empty properties</para>
    /// </summary>
    public static CacheFactory CreateCacheFactory()
    {
      return CreateCacheFactory(new Properties());
    }

    /// <summary>
    /// Returns the version of the cache implementation.
    /// The format of the string returned is <c><i>Major</i>.<i>Minor</i></c>
    /// </summary>
    /// <returns>The version of the cache.</returns>
    public static unsafe string Version
    {
      get
      {
        return ManagedString.Get(NativeMethods.GetVersion());
      }
    }

    /// <summary>
    /// Returns the product description string including product name and version.
    /// </summary>
    /// <returns>Product description.</returns>
    public static unsafe string ProductDescription
    {
      get
      {
        return ManagedString.Get(NativeMethods.GetProductDescription());
      }
    }

    #region Private Constructor

    private unsafe CacheFactory(gemfire.CacheFactory* nativeptr, Properties dsProps)
      : base(nativeptr)
    {
      bool bSuccess = false;
      try
      {
        m_dsProps = dsProps;
        bSuccess = true;
      }
      finally
      {
        if (!bSuccess)
        {
          // Dispose the base class so that the native reference is
          // released again.
          base.Dispose(true);
        }
      }
    }

    #endregion

    private static object m_singletonSync = new object();

    internal static bool m_connected = false;
  }

}
