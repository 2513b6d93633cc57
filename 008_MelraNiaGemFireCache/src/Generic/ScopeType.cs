namespace MelraNia.GemFire.Cache.Generic
{
  /// <summary>
  /// The scope of a cached region determines its behaviour with respect to
  /// distribution and concurrency.
  /// </summary>
  public enum ScopeType
  {
    /// <summary>
    /// Scope is invalid.
    /// </summary>
    Invalid = 4,

    /// <summary>
    /// Global.
    /// </summary>
    Global = 3,

    /// <summary>
    /// Distributed, acknowledge received
    /// </summary>
    DistributedAck = 2,

    /// <summary>
    /// Distributed, no acknowledge necessary
    /// </summary>
    DistributedNoAck = 1,

    /// <summary>
    /// Non-distributed.
    /// </summary>
    Local = 0,
  }
}
