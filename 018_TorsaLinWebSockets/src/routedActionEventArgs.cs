/*
 * Wraps one value of type T in EventArgs for event handlers to read.
 */
using System;

namespace TorsaLin.WebSockets
{
    public class RoutedActionEventArgs<T> : EventArgs
    {
        private T value;

        public RoutedActionEventArgs(T val)
        {
            this.Value = val;
        }

        public T Value
        {
            get => this.value;
            // Only this class and subclasses can replace the value after construction.
            protected set => this.value = value;
        }
    }
}
