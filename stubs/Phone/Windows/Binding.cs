// Stand-in for Silverlight data binding (System.Windows.Data): a {Binding} reads its path from the
// DataContext (or Source), follows the changes of the properties it reads (INotifyPropertyChanged,
// or the dependency properties of a DependencyObject source), applies the converter and sets the
// target property, or the dependency property SetBinding names; TwoWay bindings write the user's
// change back.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Collections.Generic;

namespace System.Windows.Data
{
    public enum BindingMode { OneWay = 1, OneTime = 2, TwoWay = 3 }

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public class Binding
    {
        public Binding() { }

        public Binding(string path)
        {
            Path = new PropertyPath(path);
        }

        public PropertyPath Path { get; set; }
        public BindingMode Mode { get; set; } = BindingMode.OneWay;
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public object Source { get; set; }
        public string ElementName { get; set; }
    }

    public sealed class PropertyPath
    {
        public PropertyPath(string path)
        {
            Path = path ?? "";
        }

        public string Path { get; private set; }
    }

    public class BindingExpressionBase
    {
    }

    public class BindingExpression : BindingExpressionBase
    {
        readonly FrameworkElement target;
        readonly string property;
        readonly DependencyProperty targetDp;
        readonly Binding binding;
        readonly List<INotifyPropertyChanged> watched = new List<INotifyPropertyChanged>();
        readonly List<DependencyObject> watchedObjects = new List<DependencyObject>();
        object leafOwner;
        PropertyInfo leafProperty;
        bool updating;

        internal BindingExpression(FrameworkElement target, string property, Binding binding, DependencyProperty targetDp)
        {
            this.target = target;
            this.property = property;
            this.binding = binding;
            this.targetDp = targetDp;
        }

        object Source
        {
            get
            {
                if (binding.Source != null)
                {
                    return binding.Source;
                }
                if (binding.ElementName != null)
                {
                    return target.FindName(binding.ElementName);
                }
                // A binding of DataContext itself reads the parent's context.
                if (property == "DataContext")
                {
                    var parent = target.Parent as FrameworkElement;
                    return parent == null ? null : parent.DataContext;
                }
                return target.DataContext;
            }
        }

        internal void Refresh()
        {
            foreach (var n in watched)
            {
                n.PropertyChanged -= SourceChanged;
            }
            watched.Clear();
            foreach (var d in watchedObjects)
            {
                d.ValueChanged -= SourcePropertyChanged;
            }
            watchedObjects.Clear();
            leafOwner = null;
            leafProperty = null;

            object value = Source;
            string path = binding.Path == null ? "" : binding.Path.Path;
            if (path != "" && path != ".")
            {
                // The path is split at every dot and each part is looked up as a public property
                // by reflection, so an indexer step such as Items[0] or an attached property in
                // parentheses finds no property and yields null, whereas Silverlight's property
                // paths accept both.
                foreach (string part in path.Split('.'))
                {
                    if (value == null)
                    {
                        // The path cannot be followed yet: the target keeps its value.
                        return;
                    }
                    var notify = value as INotifyPropertyChanged;
                    if (notify != null && binding.Mode != BindingMode.OneTime)
                    {
                        notify.PropertyChanged += SourceChanged;
                        watched.Add(notify);
                    }
                    var source = value as DependencyObject;
                    if (source != null && binding.Mode != BindingMode.OneTime)
                    {
                        source.ValueChanged += SourcePropertyChanged;
                        watchedObjects.Add(source);
                    }
                    leafOwner = value;
                    leafProperty = value.GetType().GetProperty(part);
                    value = leafProperty == null ? null : leafProperty.GetValue(value, null);
                }
            }
            var targetProperty = targetDp == null ? target.GetType().GetProperty(property) : null;
            if (targetProperty == null && targetDp == null)
            {
                return;
            }
            Type targetType = targetDp == null ? targetProperty.PropertyType : targetDp.PropertyType;
            if (binding.Converter != null)
            {
                value = binding.Converter.Convert(value, targetType, binding.ConverterParameter, CultureInfo.CurrentCulture);
            }
            updating = true;
            try
            {
                if (targetDp != null)
                {
                    target.SetValue(targetDp, Markup.XamlValues.Coerce(value, targetType));
                }
                else
                {
                    targetProperty.SetValue(target, Markup.XamlValues.Coerce(value, targetType), null);
                }
            }
            finally
            {
                updating = false;
            }
        }

        void SourceChanged(object sender, PropertyChangedEventArgs e)
        {
            SourceChanged(e.PropertyName);
        }

        void SourcePropertyChanged(DependencyProperty dp)
        {
            SourceChanged(dp.Name);
        }

        /// <summary>Only a change of a property the path reads (an empty name: of every one) is read again.</summary>
        void SourceChanged(string name)
        {
            if (string.IsNullOrEmpty(name) || Array.IndexOf(binding.Path.Path.Split('.'), name) >= 0)
            {
                Refresh();
            }
        }

        internal void UpdateSource()
        {
            if (updating || binding.Mode != BindingMode.TwoWay || leafProperty == null || !leafProperty.CanWrite)
            {
                return;
            }
            object value = target.GetType().GetProperty(property).GetValue(target, null);
            if (binding.Converter != null)
            {
                value = binding.Converter.ConvertBack(value, leafProperty.PropertyType, binding.ConverterParameter, CultureInfo.CurrentCulture);
            }
            leafProperty.SetValue(leafOwner, Markup.XamlValues.Coerce(value, leafProperty.PropertyType), null);
        }
    }
}
