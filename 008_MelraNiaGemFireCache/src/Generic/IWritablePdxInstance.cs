using System;

namespace MelraNia.GemFire.Cache.Generic
{
  /// <summary>
  /// WritablePdxInstance extends PdxInstance to support field modification.
  /// </summary>
  public interface IWritablePdxInstance
  {
    /// <summary>
    /// Updates the named field in the member of this instance.
    /// </summary>
    /// <param name="fieldName">The name of the field to modify.</param>
    /// <param name="value">
    /// The value to set the field to. The value must be of the same type as the exiting value,
    /// otherwise IllegalStateException is thrown.
    /// </param>
    /// <exception cref="IllegalStateException">
    /// Field being updated is not of the same type as the existing value
    /// </exception>
    /// <exception cref="IllegalStateException">
    /// Any Unsupported types, currently Object[] and Collections are not updatable
    /// </exception>
    void SetField(string fieldName, object value);
  }
}
