namespace MelraNia.GemFire.Cache.Generic
{
  /// <summary>
  /// enum for pre-defined region attributes
  /// </summary>
  /// <remarks>
  /// The following shortcuts for Client settings are available,
  /// but are likely to go away:
  /// <list type="bullet">
  ///  <item>
  ///   <description>
  ///    PROXY are regions without local storage. They have neither entries
  ///    nor memory-linked entries. To populate a Client PROXY region,
  ///    use the 'Region.[Local]Create' or 'Region.Put' methods to create new entries or
  ///    keys plus values (respectively) in the region and its server-side
  ///    counterpart. For this type of region, each region operation (Get,
  ///    Put, Create, Build) is sent to the server(s), which then pass the
  ///    operation and its result or exception back to the client where
  ///    appropriate. (Note that Create and Put, if successful on the server,
  ///    will bring the new or changed values back to the client region.
  ///    Gets will always retrieve a value from the server and put it into
  ///    the client cache, whether the value is modified in the server or not).
  ///   </description>
  ///  </item>
  ///  <item>
  ///   <description>
  ///    CACHING_PROXY create a client region that has local storage
  ///    and fetches a server version of the region upon creation on the client.
  ///    When you create new entries with methods Region.[Local]Create and
  ///    Region.Put, or update an existing entry with method Region.Put, the
  ///    method call will update the server version. Region.Get methods will
  ///    also return a result from the server in cases where the given key
  ///    is new or has been invalidated or destroyed in the client cache.
  ///    For CACHING_PROXY, the default setting is no data eviction of any kind.
  ///   </description>
  ///  </item>
  ///  <item>
  ///   <description>
  ///    CACHING_PROXY_ENTRY_LRU acts exactly like a CACHING_PROXY,
  ///    but with changed default settings. By default it uses eviction
  ///    (memory-LRU), as follows: when the memory consumed by the local
  ///    region's keys and values reaches the limit that can be accommodated
  ///    by the VM's current heap size, then the least recently used values
  ///    in the local cache are overflowed to disk until it falls under the
  ///    maximum limit.
  ///   </description>
  ///  </item>
  ///  <item>
  ///   <description>
  ///    LOCAL is pure client side region. When an operation like Create,
  ///    Put or Get is done on it, it will not propagate to the server.
  ///    Mirroring is not possible with this type of region. The keys and values are
  ///    only stored locally.
  ///   </description>
  ///  </item>
  ///  <item>
  ///   <description>
  ///    LOCAL_ENTRY_LRU also acts same as LOCAL but with memory-LRU eviction.
  ///   </description>
  ///  </item>
  /// </list>
  /// </remarks>
  public enum RegionShortcut
  {
    /// <summary>
    /// A LOCAL region stores its keys and values only on the client
    /// and does not propagate operations to a server.
    /// </summary>
    LOCAL = 3,

    LOCAL_ENTRY_LRU = 4,
    /// <summary>
    /// The client region has local storage and fetches a server version
    /// of the region upon creation on the client.
    /// </summary>
    CACHING_PROXY_ENTRY_LRU = 2,

    /// <summary>
    /// The client region has local storage and fetches a server version
    /// of the region upon creation on the client.
    /// </summary>
    CACHING_PROXY = 1,

    /// <summary>
    /// A PROXY region has no local state and forwards all operations
    /// to a server.
    /// </summary>
    PROXY = 0
  }
}
