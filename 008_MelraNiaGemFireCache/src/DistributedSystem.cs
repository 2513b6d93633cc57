using System;
using System.Reflection;

namespace MelraNia.GemFire.Cache
{
  /// <summary>
  /// The DistributedSystem class represents MelraNia GemFire distributed system.<para>
  /// It manages the life cycle of every instance of
  /// <c>Cache</c></para>
  /// <para>
  /// Obtain a connection to the distributed system, with the specified set of connection properties configured.
  /// </para><para>
  /// If the system is already connected to the system, the properties are ignored, and the connection is returned.
  /// A new connection is created if the connection had been previously closed.
  /// </para>
  /// <para>
  /// See the GemFire Properties for detailed information on properties.
  /// 
  /// All GemFire Native Client distribution system connection properties are defined in gfcpp.properties file.<p/>
  /// 
  /// </para><para>
  /// Only one DistributedSystem connection is valid in a process at any given time.<p/>
  /// </para>
  /// <para>
  /// <code>
  /// VAR dsProps = new Properties()
  /// VAR dfPath = Directory.GetCurrentDirectory();
  /// dsProps.Insert("name", "LoadRunner1");
  /// dsProps.Insert("cache-xml-file", dfPath.Substring(0, dfPath.IndexOf("bin")) + "cpp/XMLs/client.xml");
  /// VAR ds = DistributedSystem.Connect("sys", dsProps);
  /// </code>
  /// </para>
  /// 
  /// </summary>
  /// <seealso cref="Cache"/>
  /// <seealso cref="Region{TKey, TValue}"/>
  /// <seealso cref="Region{TKey, TValue}.Get(object)"/>
  /// <seealso cref="Region{TKey, TValue}.Put(object, object)"/>
  [Obsolete("Use classes and APIs from the MelraNia.GemFire.Cache.Generic namespace")]
  public sealed partial class DistributedSystem
   : Internal.NativeDistributedSystemHandle
  {
    private System.Threading.Timer m_memoryPressureHandler;

    private static volatile DistributedSystem m_instance;

    private static object m_singletonSync = new object();

    #region Public methods

    ///<summary> Connects to the distributed system with the given name
    /// and no further connection properties.</summary>
    ///<returns> The distributed system connection </returns>
    public static DistributedSystem Connect(string name)
    {
      return Connect(name, (Properties)null);
    }

    ///<summary> 
    /// 
    /// Determines wether any connection to the caching distributed system exists in this VM.
    /// 
    /// Returns
    ///   True if the connection is open
    ///   False  if not.
    /// </summary>
    public static bool IsConnected
    {
      get
      {
        return NativeMethods.IsDistributedSystemConnected();
      }
    }

    #endregion

    #region Internal methods

    /// <summary>
    /// Static internal factory function.
    /// Creates the single managed instance using the unmanaged object,
    /// or returns the existing instance.
    /// </summary>
    /// <param name="nativeptr">
    /// The unmanaged object to use when creating the
    /// managed object.
    /// </param>
    /// <returns>
    /// The managed object or null if the unmanaged 
    /// object reference is null.
    /// </returns>
    internal static unsafe DistributedSystem Create(gemfire.DistributedSystem* nativeptr)
    {
      if (m_instance == null)
      {
        lock (m_singletonSync)
        {
          if (m_instance == null)
          {
            m_instance = (nativeptr != null ? new DistributedSystem(nativeptr) : null);
          }
        }
      }
      return m_instance;
    }

    internal static void acquireDisconnectLock()
    {
      NativeMethods.AcquireDisconnectLock();
    }

    internal static void disconnectInstance()
    {
      NativeMethods.DisconnectInstance();
    }

    internal static void releaseDisconnectLock()
    {
      NativeMethods.ReleaseDisconnectLock();
    }

    internal static void connectInstance()
    {
      NativeMethods.ConnectInstance();
    }

    internal static void ManagedPostConnect()
    {
      Serializable.RegisterType(61, new TypeFactoryMethod(CacheableDate.CreateDeserializable));
      Serializable.RegisterType(63, new TypeFactoryMethod(CacheableFileName.CreateDeserializable));
      Serializable.RegisterType(67, new TypeFactoryMethod(CacheableHashMap.CreateDeserializable));
      Serializable.RegisterType(70, new TypeFactoryMethod(CacheableHashTable.CreateDeserializable));
      Serializable.RegisterType(72, new TypeFactoryMethod(CacheableIdentityHashMap.CreateDeserializable));
      Serializable.RegisterType(31, new TypeFactoryMethod(CacheableUndefined.CreateDeserializable));
      Serializable.RegisterType(71, new TypeFactoryMethod(CacheableVector.CreateDeserializable));
      Serializable.RegisterType(52, new TypeFactoryMethod(CacheableObjectArray.CreateDeserializable));
      Serializable.RegisterType(65, new TypeFactoryMethod(CacheableArrayList.CreateDeserializable));
      Serializable.RegisterType(74, new TypeFactoryMethod(CacheableStack.CreateDeserializable));
      Serializable.RegisterType(7, new TypeFactoryMethod(CacheableObject.CreateDeserializable));
      Serializable.RegisterType(8, new TypeFactoryMethod(CacheableObjectXml.CreateDeserializable));

      Assembly assembly = Assembly.GetExecutingAssembly();
      Log.Config(".NET layer assembly version: {0}({1})",
        new object[] { assembly.GetName().Version.ToString(), assembly.ImageRuntimeVersion });
      Log.Config(".NET runtime version: {0} ", new object[] { Environment.Version });
      Log.Config(".NET layer source repository (revision): {0} ({1})",
        new object[] { "ThinClient821X_maint", "c4efe3d843d9c14f23800bcf739ac053cdfaa30c" });
    }

    #endregion

    ///<summary> Disposes the memory pressure timer </summary>
    private void DisposeMemoryPressureHandler()
    {
      m_memoryPressureHandler.Dispose();
    }

    /// <summary>
    /// Release unmanaged resources
    /// </summary>
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected sealed override void Dispose(bool disposing)
    {
      if (disposing)
      {
        try
        {
          DisposeMemoryPressureHandler();
        }
        finally
        {
          base.Dispose(true);
        }
      }
      else
      {
        base.Dispose(false);
      }
    }

    /// <summary>
    /// internal constructor
    /// Wraps the passed native instance
    /// </summary>
    private unsafe DistributedSystem(
      gemfire.DistributedSystem* nativeptr)
      : base(nativeptr)
    {
      bool bSuccess = false;
      try
      {
        System.Threading.TimerCallback tcb = new System.Threading.TimerCallback(
          HandleMemoryPressure);
        m_memoryPressureHandler = new System.Threading.Timer(
          tcb,
          "MemoryPressureHandler",
          3 * 60 * 1000, // due time in milliseconds
          3 * 60 * 1000); // period in milliseconds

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
  }
}
