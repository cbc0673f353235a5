/*
 * Wraps a DependencyPropertyChangedEventArgs so that a binding change can travel through an
 * ordinary EventArgs-based event.
 */
using System;
using System.Windows;

namespace VallaVex.WindowsPhone7Unleashed
{
    public class BindingChangedEventArgs : EventArgs
    {
        public BindingChangedEventArgs(DependencyPropertyChangedEventArgs e)
        {
            EventArgs = e;           
        }

        public DependencyPropertyChangedEventArgs EventArgs { get; private set; }
    }
}
