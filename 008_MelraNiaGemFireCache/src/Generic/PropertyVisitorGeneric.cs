namespace MelraNia.GemFire.Cache.Generic
{
  #region PropertyVisitorGeneric

  /// <summary>
  /// Visitor interface for the properties.
  /// </summary>
  /// <param name="key">Key of the property.</param>
  /// <param name="value">Value of the property.</param>
  public delegate void PropertyVisitorGeneric<TPropKey, TPropValue>(TPropKey key, TPropValue value);

  #endregion
}
