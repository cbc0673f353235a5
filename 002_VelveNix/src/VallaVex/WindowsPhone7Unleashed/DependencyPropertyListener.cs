using System;
using System.Windows;
using System.Windows.Data;

namespace VallaVex.WindowsPhone7Unleashed
{
    /// <summary>
    /// Raises Changed whenever the value a binding reads changes. Silverlight has no change event
    /// for most dependency properties, so the binding is set on an attached property of its own.
    /// </summary>
    public class DependencyPropertyListener
    {
        static int index;
        readonly DependencyProperty property;
        FrameworkElement target;

        public event EventHandler<BindingChangedEventArgs> Changed;

        public DependencyPropertyListener()
        {
            property = DependencyProperty.RegisterAttached(
                "DependencyPropertyListener" + index++,
                typeof(object),
                typeof(DependencyPropertyListener),
                new PropertyMetadata(null, HandleValueChanged));
        }

        void HandleValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (Changed != null)
            {
                Changed(this, new BindingChangedEventArgs(e));
            }
        }

        public void Attach(FrameworkElement element, Binding binding)
        {
            if (target != null)
            {
                throw new Exception("Cannot attach an already attached listener");
            }
            target = element;
            target.SetBinding(property, binding);
        }
    }
}
