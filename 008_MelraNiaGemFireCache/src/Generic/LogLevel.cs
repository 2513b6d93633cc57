namespace MelraNia.GemFire.Cache.Generic
{
  /// <summary>
  /// Defines the possible non-zero log levels (in ascending order) for
  /// controlling the GemFire logging.
  /// </summary>
  public enum LogLevel
  {
    /// <summary>
    /// Enable all levels of logging.
    /// </summary>
    All = 10,
    /// <summary>
    /// Enable configuration level logging.
    /// </summary>
    Config = 5,
    /// <summary>
    /// Disable all logging.
    /// </summary>
    Null = 0,
    /// <summary>
    /// The default log level used in GemFire.
    /// </summary>
    Default = 4,
    /// <summary>
    /// Finest level of GemFire logs for detailed troubleshooting.
    /// </summary>
    Finest = 8,
    /// <summary>
    /// Finer level of GemFire logs for detailed troubleshooting.
    /// </summary>
    Finer = 7,
    /// <summary>
    /// Fine level of GemFire logs for detailed troubleshooting.
    /// </summary>
    Fine = 6,
    /// <summary>
    /// Informational log messages regarding the running of the system.
    /// </summary>
    Info = 3,
    /// <summary>
    /// A warning is issued to indicate a potential problem with the
    /// running of the GemFire system.
    /// </summary>
    Warning = 2,
    /// <summary>
    /// This log level indicates a fatal exception or other error.
    /// </summary>
    Error = 1,
    Debug = 9,
  }
}
