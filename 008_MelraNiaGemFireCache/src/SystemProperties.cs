using System;

namespace MelraNia.GemFire.Cache
{
  /// <summary>
  /// Management class for cache configuration
  /// </summary>
  /// <remarks>
  /// The SystemProperties class provides methods to retrieve
  /// the configuration properties from a gfcpp.properties file.
  /// </remarks>
  [Obsolete("Use classes and APIs from the MelraNia.GemFire.Cache.Generic namespace")]
  public sealed class SystemProperties
      : Internal.NativeSystemPropertiesHandle
  {
    private unsafe SystemProperties(gemfire.SystemProperties* nativeptr)
      : base(nativeptr, false)
    {
    }

    /// <summary>
    /// Method to log the system properties in a gfcpp.properties.
    /// </summary>
    public unsafe void LogSettings()
    {
      NativeMethods.LogSettings(NativePtr.op_MemberSelection());
    }

    #region Properties

    /// <summary>
    /// Property to return the statistic sampling interval.
    /// </summary>
    public unsafe int StatisticsSampleInterval
    {
      get
      {
        return (int)NativeMethods.GetStatisticsSampleInterval(NativePtr.op_MemberSelection());
      }
    }

    /// <summary>
    /// Property indicating whether statistic sampling is enabled.
    /// </summary>
    public unsafe bool StatisticsEnabled
    {
      get
      {
        return NativeMethods.GetStatisticsEnabled(NativePtr.op_MemberSelection());
      }
    }

    /// <summary>
    /// Property for the statistic archive file name.
    /// If it is empty, no archive file is being used.
    /// </summary>
    public unsafe string StatisticsArchiveFile
    {
      get
      {
        return ManagedString.Get(NativeMethods.GetStatisticsArchiveFile(NativePtr.op_MemberSelection()));
      }
    }

    /// <summary>
    /// Property for the log file name.
    /// If it is empty, logs are written to stdout.
    /// </summary>
    public unsafe string LogFileName
    {
      get
      {
        return ManagedString.Get(NativeMethods.GetLogFileName(NativePtr.op_MemberSelection()));
      }
    }

    /// <summary>
    /// Property to return the current log level.
    /// </summary>
    public unsafe LogLevel GFLogLevel
    {
      get
      {
        return (LogLevel)NativeMethods.GetLogLevel(NativePtr.op_MemberSelection());
      }
    }

    /// <summary>
    /// Property indicating whether the heap LRU limit is enabled.
    /// </summary>
    public unsafe bool HeapLRULimitEnabled
    {
      get
      {
        return NativeMethods.GetHeapLRULimitEnabled(NativePtr.op_MemberSelection());
      }
    }

    /// <summary>
    /// Property to return the heap LRU limit in megabytes.
    /// Once the application goes beyond this limit, it may start
    /// evicting data from the cache to recover memory.
    /// </summary>
    public unsafe ulong HeapLRULimit
    {
      get
      {
        return NativeMethods.GetHeapLRULimit(NativePtr.op_MemberSelection());
      }
    }

    /// <summary>
    /// Property to return the heap LRU delta in megabytes.
    /// The cache will try to evict enough data from server so that
    /// the heap usage is reduced by this amount.
    /// </summary>
    public unsafe int HeapLRUDelta
    {
      get
      {
        return NativeMethods.GetHeapLRUDelta(NativePtr.op_MemberSelection());
      }
    }

    /// <summary>
    /// Property to return the maximum allowed socket buffer size.
    /// </summary>
    public unsafe int MaxSocketBufferSize
    {
      get
      {
        return NativeMethods.GetMaxSocketBufferSize(NativePtr.op_MemberSelection());
      }
    }

    /// <summary>
    /// Property to return the ping interval in milliseconds (1/1000 sec)
    /// This is the interval for server pings in thin client gemfire
    /// </summary>
    public unsafe int PingInterval
    {
      get
      {
        return NativeMethods.GetPingInterval(NativePtr.op_MemberSelection());
      }
    }

    /// <summary>
    /// Property to return the redundancy monitor thread interval in milliseconds
    /// </summary>
    public unsafe int RedundancyMonitorInterval
    {
      get
      {
        return NativeMethods.GetRedundancyMonitorInterval(NativePtr.op_MemberSelection());
      }
    }

    /// <summary>
    /// Property to return the client to server notification ack interval.
    /// </summary>
    public unsafe int NotifyAckInterval
    {
      get
      {
        return NativeMethods.GetNotifyAckInterval(NativePtr.op_MemberSelection());
      }
    }

    /// <summary>
    /// Property to return the client to server notification
    /// duplicate check map cleanup interval.
    /// </summary>
    public unsafe int NotifyDupCheckLife
    {
      get
      {
        return NativeMethods.GetNotifyDupCheckLife(NativePtr.op_MemberSelection());
      }
    }

    /// <summary>
    /// Property indicating whether stack traces are enabled.
    /// </summary>
    public unsafe bool DebugStackTraceEnabled
    {
      get
      {
        return NativeMethods.GetDebugStackTraceEnabled(NativePtr.op_MemberSelection());
      }
    }

    /// <summary>
    /// Property indicating whether native dumps are enabled.
    /// </summary>
    public unsafe bool CrashDumpEnabled
    {
      get
      {
        return NativeMethods.GetCrashDumpEnabled(NativePtr.op_MemberSelection());
      }
    }

    /// <summary>
    /// Property indicating whether logs are segregated by AppDomain
    /// or not.
    /// </summary>
    public unsafe bool AppDomainEnabled
    {
      get
      {
        return NativeMethods.GetAppDomainEnabled(NativePtr.op_MemberSelection());
      }
    }

    /// <summary>
    /// Property for the name to use for this cache instance.
    /// </summary>
    public unsafe string Name
    {
      get
      {
        return ManagedString.Get(NativeMethods.GetName(NativePtr.op_MemberSelection()));
      }
    }

    /// <summary>
    /// Property for the name of the cache configuration XML file to use.
    /// </summary>
    public unsafe string CacheXmlFile
    {
      get
      {
        return ManagedString.Get(NativeMethods.GetCacheXmlFile(NativePtr.op_MemberSelection()));
      }
    }

    /// <summary>
    /// Property to return the maximum size of a log file before
    /// a new log file is created and the old one is closed.
    /// </summary>
    public unsafe int LogFileSizeLimit
    {
      get
      {
        return (int)NativeMethods.GetLogFileSizeLimit(NativePtr.op_MemberSelection());
      }
    }

    /// <summary>
    /// Property for the disk space limit of the log files.
    /// </summary>
    public unsafe int LogDiskSpaceLimit
    {
      get
      {
        return (int)NativeMethods.GetLogDiskSpaceLimit(NativePtr.op_MemberSelection());
      }
    }

    /// <summary>
    /// Property to return the statistics archive file rolling.
    /// Statistics archive will roll once the specified size is hit.
    /// </summary>
    public unsafe int StatsFileSizeLimit
    {
      get
      {
        return (int)NativeMethods.GetStatsFileSizeLimit(NativePtr.op_MemberSelection());
      }
    }

    /// <summary>
    /// Property for the statistic archive files disk space limit.
    /// </summary>
    public unsafe int StatsDiskSpaceLimit
    {
      get
      {
        return (int)NativeMethods.GetStatsDiskSpaceLimit(NativePtr.op_MemberSelection());
      }
    }

    /// <summary>
    /// Property to return the maximum message queue size.
    /// </summary>
    public unsafe uint MaxQueueSize
    {
      get
      {
        return NativeMethods.GetMaxQueueSize(NativePtr.op_MemberSelection());
      }
    }

    /// <summary>
    /// Property indicating whether the SSL is enabled
    /// </summary>
    public unsafe bool SSLEnabled
    {
      get
      {
        return NativeMethods.GetSSLEnabled(NativePtr.op_MemberSelection());
      }
    }

    /// <summary>
    /// Property to return the path to the Key store for the SSL certificate.
    /// </summary>
    public unsafe string SSLKeyStore
    {
      get
      {
        return ManagedString.Get(NativeMethods.GetSSLKeyStore(NativePtr.op_MemberSelection()));
      }
    }

    /// <summary>
    /// Property to return the path to the Trust store certificates.
    /// </summary>
    public unsafe string SSLTrustStore
    {
      get
      {
        return ManagedString.Get(NativeMethods.GetSSLTrustStore(NativePtr.op_MemberSelection()));
      }
    }

    /// <summary>
    /// Property to return the password to access Key store.
    /// </summary>
    public unsafe string SSLKeystorePassword
    {
      get
      {
        return ManagedString.Get(NativeMethods.GetSSLKeystorePassword(NativePtr.op_MemberSelection()));
      }
    }

    /// <summary>
    /// Property indicating whether the Security is enabled
    /// </summary>
    public unsafe bool IsSecurityOn
    {
      get
      {
        return NativeMethods.GetIsSecurityOn(NativePtr.op_MemberSelection());
      }
    }

    /// <summary>
    /// Property to return the durable client's id.
    /// </summary>
    public unsafe string DurableClientId
    {
      get
      {
        return ManagedString.Get(NativeMethods.GetDurableClientId(NativePtr.op_MemberSelection()));
      }
    }

    /// <summary>
    /// Property to return the durable client's timeout interval
    /// </summary>
    public unsafe uint DurableTimeout
    {
      get
      {
        return NativeMethods.GetDurableTimeout(NativePtr.op_MemberSelection());
      }
    }

    /// <summary>
    /// Property to return the connect-timeout value.
    /// </summary>
    public unsafe uint ConnectTimeout
    {
      get
      {
        return NativeMethods.GetConnectTimeout(NativePtr.op_MemberSelection());
      }
    }

    /// <summary>
    /// Property to return the conflate property.
    /// </summary>
    public unsafe string ConflateEvents
    {
      get
      {
        return ManagedString.Get(NativeMethods.GetConflateEvents(NativePtr.op_MemberSelection()));
      }
    }

    #endregion

    #region Internal factory functions for wrappers

    internal static unsafe SystemProperties Create(gemfire.SystemProperties* nativeptr)
    {
      return (nativeptr != null ? new SystemProperties(nativeptr) : null);
    }

    #endregion
  }
}
