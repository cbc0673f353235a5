// Stand-in for Silverlight's property system (System.Windows): DependencyObject, DependencyProperty,
// PropertyMetadata. Values are kept per object; change callbacks run as on the phone.
using System;
using System.Collections.Generic;
using System.Windows.Threading;

namespace System.Windows
{
    public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);

    public class DependencyPropertyChangedEventArgs : EventArgs
    {
        internal DependencyPropertyChangedEventArgs(DependencyProperty property, object oldValue, object newValue)
        {
            Property = property;
            OldValue = oldValue;
            NewValue = newValue;
        }

        public DependencyProperty Property { get; private set; }
        public object OldValue { get; private set; }
        public object NewValue { get; private set; }
    }

    public class PropertyMetadata
    {
        public PropertyMetadata(object defaultValue) : this(defaultValue, null) { }

        public PropertyMetadata(PropertyChangedCallback propertyChangedCallback) : this(null, propertyChangedCallback) { }

        public PropertyMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback)
        {
            DefaultValue = defaultValue;
            PropertyChangedCallback = propertyChangedCallback;
        }

        public object DefaultValue { get; private set; }
        public PropertyChangedCallback PropertyChangedCallback { get; private set; }
    }

    public sealed class DependencyProperty
    {
        public static readonly object UnsetValue = new object();

        static readonly Dictionary<Type, Dictionary<string, DependencyProperty>> registry = new Dictionary<Type, Dictionary<string, DependencyProperty>>();

        DependencyProperty(string name, Type propertyType, Type ownerType, PropertyMetadata metadata)
        {
            Name = name;
            PropertyType = propertyType;
            OwnerType = ownerType;
            Metadata = metadata ?? new PropertyMetadata(null);
        }

        internal string Name { get; private set; }
        internal Type PropertyType { get; private set; }
        internal Type OwnerType { get; private set; }
        internal PropertyMetadata Metadata { get; private set; }

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            var dp = new DependencyProperty(name, propertyType, ownerType, typeMetadata);
            lock (registry)
            {
                Dictionary<string, DependencyProperty> byName;
                if (!registry.TryGetValue(ownerType, out byName))
                {
                    registry[ownerType] = byName = new Dictionary<string, DependencyProperty>();
                }
                byName[name] = dp;
            }
            return dp;
        }

        public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType, PropertyMetadata defaultMetadata)
        {
            return Register(name, propertyType, ownerType, defaultMetadata);
        }

        internal object DefaultValue
        {
            get
            {
                if (Metadata.DefaultValue == null && PropertyType.IsValueType)
                {
                    return Activator.CreateInstance(PropertyType);
                }
                return Metadata.DefaultValue;
            }
        }
    }

    public abstract class DependencyObject
    {
        readonly Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();

        public Dispatcher Dispatcher
        {
            get { return Deployment.Current.Dispatcher; }
        }

        public bool CheckAccess()
        {
            return Dispatcher.CheckAccess();
        }

        /// <summary>
        /// Neither GetValue nor SetValue checks the calling thread in this stub, unlike
        /// Silverlight, which throws UnauthorizedAccessException when a DependencyObject is touched
        /// off the UI thread.
        /// </summary>
        public object GetValue(DependencyProperty dp)
        {
            object value;
            if (values.TryGetValue(dp, out value))
            {
                return value;
            }
            return GetDefaultValue(dp);
        }

        internal virtual object GetDefaultValue(DependencyProperty dp)
        {
            return dp.DefaultValue;
        }

        public object ReadLocalValue(DependencyProperty dp)
        {
            object value;
            return values.TryGetValue(dp, out value) ? value : DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// SetValue stores any value without checking it against the property's registered type,
        /// unlike Silverlight, which throws ArgumentException for a value of the wrong type.
        /// </summary>
        public void SetValue(DependencyProperty dp, object value)
        {
            object old = GetValue(dp);
            values[dp] = value;
            Changed(dp, old, value);
        }

        public void ClearValue(DependencyProperty dp)
        {
            object old = GetValue(dp);
            values.Remove(dp);
            Changed(dp, old, GetValue(dp));
        }

        void Changed(DependencyProperty dp, object old, object value)
        {
            if (Equals(old, value))
            {
                return;
            }
            var args = new DependencyPropertyChangedEventArgs(dp, old, value);
            if (dp.Metadata.PropertyChangedCallback != null)
            {
                dp.Metadata.PropertyChangedCallback(this, args);
            }
            OnDependencyPropertyChanged(args);
            if (ValueChanged != null)
            {
                ValueChanged(dp);
            }
        }

        /// <summary>A property's value changed: what lets a binding follow a DependencyObject source.</summary>
        internal event Action<DependencyProperty> ValueChanged;

        internal virtual void OnDependencyPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
        }
    }
}
