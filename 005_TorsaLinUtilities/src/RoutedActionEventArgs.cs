/*
 * The constructor stores the given value through the protected setter, and handlers read it
 * through Value's public getter.
 */
using System;

namespace TorsaLin.Utilities
{
  public class RoutedActionEventArgs<T> : EventArgs
  {
    private T val;
    public RoutedActionEventArgs(T val)
    {
      this.Value = val;
    }

    public T Value { get => val; protected set => val = value; }
  }
}
