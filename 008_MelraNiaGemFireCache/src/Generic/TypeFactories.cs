using System;
using MelraNia.GemFire.Cache.Generic;

namespace MelraNia.GemFire.Cache.Generic
{
  /// <summary>
  /// The type factory method of a <see cref="IGFSerializable" /> or
  /// a fixed size value when the requested type is known beforehand.
  /// This may be null if the returned type is a
  /// class implementing <see cref="IGFSerializable" /> with
  /// a default constructor, while some base classes like <see cref="IGFSerializable"/>
  /// or <see cref="IGFSerializable"/>[] may not have
  /// the default constructor.
  /// </summary>
  public delegate IGFSerializable TypeFactoryMethodGeneric();

  unsafe internal delegate gemfire.Serializable* TypeFactoryNativeMethodGeneric();

  /// <summary>
  /// Delegate that wraps a native
  /// <c>gemfire::CacheableKey::createDeserializable</c> function that creates
  /// a fresh object of the respective <c>CacheableKey</c> subclass.
  /// </summary>
  unsafe internal delegate IGFSerializable WrapperDelegateGeneric(gemfire.Serializable* obj);
}
