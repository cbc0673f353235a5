// Stand-in for Silverlight's element base classes (System.Windows.UIElement, FrameworkElement):
// the element tree, inherited DataContext, bindings, names, resources and the input events the
// project handles. Nothing is measured or drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;

namespace System.Windows
{
    public enum Visibility { Visible, Collapsed }

    public struct Thickness
    {
        public Thickness(double uniformLength) : this(uniformLength, uniformLength, uniformLength, uniformLength) { }

        public Thickness(double left, double top, double right, double bottom) : this()
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
    }

    public struct Point
    {
        public Point(double x, double y) : this()
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }
        public double Y { get; set; }
    }

    public class RoutedEventArgs : EventArgs
    {
        public object OriginalSource { get; internal set; }
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedPropertyChangedEventArgs<T> : RoutedEventArgs
    {
        public RoutedPropertyChangedEventArgs(T oldValue, T newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public T OldValue { get; private set; }
        public T NewValue { get; private set; }
    }

    public delegate void RoutedPropertyChangedEventHandler<T>(object sender, RoutedPropertyChangedEventArgs<T> e);

    public abstract class UIElement : DependencyObject
    {
        public static readonly DependencyProperty VisibilityProperty =
            DependencyProperty.Register("Visibility", typeof(Visibility), typeof(UIElement), new PropertyMetadata(Visibility.Visible));

        public Visibility Visibility
        {
            get { return (Visibility)GetValue(VisibilityProperty); }
            set { SetValue(VisibilityProperty, value); }
        }

        /// <summary>
        /// IsHitTestVisible and Opacity are plain properties here, with no effect, whereas in
        /// Silverlight they are dependency properties that can take bindings and styles.
        /// </summary>
        public bool IsHitTestVisible { get; set; } = true;
        public double Opacity { get; set; } = 1.0;

        public event EventHandler<GestureEventArgs> Tap;
        public event EventHandler<GestureEventArgs> Hold;
        public event EventHandler<ManipulationStartedEventArgs> ManipulationStarted;
        public event EventHandler<ManipulationDeltaEventArgs> ManipulationDelta;
        public event EventHandler<ManipulationCompletedEventArgs> ManipulationCompleted;
        public event MouseButtonEventHandler MouseLeftButtonDown;
        public event MouseEventHandler MouseEnter;
        public event MouseEventHandler MouseLeave;
        public event KeyEventHandler KeyDown;
        public event KeyEventHandler KeyUp;
        public event RoutedEventHandler GotFocus;
        public event RoutedEventHandler LostFocus;

        /// <summary>
        /// InvalidateMeasure has an empty body in this stub, since nothing is measured, whereas
        /// Silverlight marks the element for a new layout pass.
        /// </summary>
        public void InvalidateMeasure()
        {
        }

        /// <summary>The parent in the element tree (null at the root).</summary>
        internal UIElement VisualParent { get; set; }

        /// <summary>The children in the element tree, for VisualTreeHelper and the tree walks.</summary>
        internal virtual IEnumerable<UIElement> VisualChildren
        {
            get { return Enumerable.Empty<UIElement>(); }
        }

        internal IEnumerable<UIElement> SelfAndDescendants()
        {
            yield return this;
            foreach (var child in VisualChildren.ToList())
            {
                foreach (var inner in child.SelfAndDescendants())
                {
                    yield return inner;
                }
            }
        }

        /// <summary>Raises a routed input event on this element and then on each parent until handled.</summary>
        internal void RaiseRouted<T>(Func<UIElement, Delegate> handlers, T args) where T : RoutedEventArgs
        {
            args.OriginalSource = this;
            for (UIElement e = this; e != null; e = e.VisualParent)
            {
                if (classHandled)
                {
                    e.OnRouted(args);
                }
                var d = handlers(e);
                if (d != null)
                {
                    d.DynamicInvoke(e, args);
                }
                var handled = args as IHandled;
                if (handled != null && handled.Handled)
                {
                    return;
                }
            }
        }

        /// <summary>Set while raising a key or focus event, whose class handlers (OnKeyDown, OnGotFocus) run.</summary>
        [ThreadStatic]
        static bool classHandled;

        internal virtual void OnRouted(RoutedEventArgs e)
        {
        }

        void RaiseWithClassHandlers<T>(Func<UIElement, Delegate> handlers, T args) where T : RoutedEventArgs
        {
            classHandled = true;
            try { RaiseRouted(handlers, args); }
            finally { classHandled = false; }
        }

        internal void RaiseTap(Point position) { RaiseRouted(e => e.Tap, new GestureEventArgs { Position = position }); }
        internal void RaiseMouseLeftButtonDown() { RaiseRouted(e => e.MouseLeftButtonDown, new MouseButtonEventArgs()); }
        internal void RaiseMouseEnter() { if (MouseEnter != null) MouseEnter(this, new MouseEventArgs { OriginalSource = this }); }
        internal void RaiseMouseLeave() { if (MouseLeave != null) MouseLeave(this, new MouseEventArgs { OriginalSource = this }); }
        internal void RaiseKeyDown(Key key) { RaiseWithClassHandlers(e => e.KeyDown, new KeyEventArgs(key)); }
        internal void RaiseKeyUp(Key key) { RaiseRouted(e => e.KeyUp, new KeyEventArgs(key)); }
        internal void RaiseGotFocus() { RaiseWithClassHandlers(e => e.GotFocus, new RoutedEventArgs()); }

        internal void RaiseManipulation(double velocityX)
        {
            RaiseRouted(e => e.ManipulationStarted, new ManipulationStartedEventArgs());
            RaiseRouted(e => e.ManipulationDelta, new ManipulationDeltaEventArgs());
            RaiseRouted(e => e.ManipulationCompleted, new ManipulationCompletedEventArgs(velocityX));
        }
    }

    /// <summary>Event arguments that can stop a routed event.</summary>
    internal interface IHandled
    {
        bool Handled { get; }
    }

    public class FrameworkElement : UIElement
    {
        public static readonly DependencyProperty DataContextProperty =
            DependencyProperty.Register("DataContext", typeof(object), typeof(FrameworkElement), new PropertyMetadata(null));

        readonly Dictionary<string, BindingExpression> bindings = new Dictionary<string, BindingExpression>();
        ResourceDictionary resources;
        bool loaded;

        /// <summary>
        /// Name, Tag and Margin are plain properties here, unlike Silverlight, where they are
        /// dependency properties that can be bound or set through SetValue.
        /// </summary>
        public string Name { get; set; }
        public object Tag { get; set; }
        public Thickness Margin { get; set; }

        public DependencyObject Parent
        {
            // Parent gives the element's tree parent, the only parent this stub keeps, whereas
            // Silverlight's Parent is the logical parent, which can differ from the visual one,
            // for example null for the root of a control template.
            get { return VisualParent; }
        }

        /// <summary>
        /// The inherited value is found only through this getter, so GetValue(DataContextProperty)
        /// on an element with no local DataContext gives null here, unlike Silverlight, where
        /// GetValue also returns the inherited DataContext.
        /// </summary>
        public object DataContext
        {
            get
            {
                object local = ReadLocalValue(DataContextProperty);
                if (local != DependencyProperty.UnsetValue)
                {
                    return local;
                }
                var parent = VisualParent as FrameworkElement;
                return parent == null ? null : parent.DataContext;
            }
            set { SetValue(DataContextProperty, value); }
        }

        public ResourceDictionary Resources
        {
            get { return resources ?? (resources = new ResourceDictionary()); }
            set { resources = value; }
        }

        public event RoutedEventHandler Loaded;
        public event RoutedEventHandler Unloaded;

        /// <summary>Names registered by the XAML this element was loaded from.</summary>
        internal Dictionary<string, object> NameScope { get; set; }

        public object FindName(string name)
        {
            for (UIElement e = this; e != null; e = e.VisualParent)
            {
                var fe = e as FrameworkElement;
                object found;
                if (fe != null && fe.NameScope != null && fe.NameScope.TryGetValue(name, out found))
                {
                    return found;
                }
            }
            return null;
        }

        public BindingExpressionBase SetBinding(DependencyProperty dp, Binding binding)
        {
            return Bind(dp.Name, binding, dp);
        }

        internal BindingExpression Bind(string property, Binding binding, DependencyProperty dp = null)
        {
            var expression = new BindingExpression(this, property, binding, dp);
            bindings[property] = expression;
            expression.Refresh();
            return expression;
        }

        /// <summary>A control tells its two-way bindings that the user changed a bound property.</summary>
        internal void TargetChanged(string property)
        {
            BindingExpression expression;
            if (bindings.TryGetValue(property, out expression))
            {
                expression.UpdateSource();
            }
        }

        internal override void OnDependencyPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnDependencyPropertyChanged(e);
            if (e.Property == DataContextProperty)
            {
                InheritedContextChanged();
            }
        }

        /// <summary>Re-reads every binding below this element whose DataContext may have changed.</summary>
        internal void InheritedContextChanged()
        {
            foreach (var b in bindings.Values.ToList())
            {
                b.Refresh();
            }
            foreach (var child in VisualChildren.OfType<FrameworkElement>())
            {
                if (child.ReadLocalValue(DataContextProperty) == DependencyProperty.UnsetValue
                    || child.bindings.ContainsKey("DataContext"))
                {
                    child.InheritedContextChanged();
                }
            }
        }

        /// <summary>Sets the tree parent of a child and lets its bindings see the inherited DataContext.</summary>
        internal void Adopt(UIElement child)
        {
            if (child == null)
            {
                return;
            }
            child.VisualParent = this;
            var fe = child as FrameworkElement;
            if (fe != null)
            {
                fe.InheritedContextChanged();
                if (loaded)
                {
                    fe.RaiseLoaded();
                }
            }
        }

        internal void Orphan(UIElement child)
        {
            if (child != null && child.VisualParent == this)
            {
                child.VisualParent = null;
                var fe = child as FrameworkElement;
                if (fe != null)
                {
                    fe.RaiseUnloaded();
                }
            }
        }

        /// <summary>Raised when the element enters the shown tree (a page is navigated to).</summary>
        internal void RaiseLoaded()
        {
            loaded = true;
            foreach (var child in VisualChildren.OfType<FrameworkElement>().ToList())
            {
                child.RaiseLoaded();
            }
            if (Loaded != null)
            {
                Loaded(this, new RoutedEventArgs { OriginalSource = this });
            }
        }

        internal void RaiseUnloaded()
        {
            if (!loaded)
            {
                return;
            }
            loaded = false;
            foreach (var child in VisualChildren.OfType<FrameworkElement>().ToList())
            {
                child.RaiseUnloaded();
            }
            if (Unloaded != null)
            {
                Unloaded(this, new RoutedEventArgs { OriginalSource = this });
            }
        }

        /// <summary>Looks a resource up in this element's resources, then its parents', then the application's.</summary>
        internal object FindResource(string key)
        {
            for (UIElement e = this; e != null; e = e.VisualParent)
            {
                var fe = e as FrameworkElement;
                if (fe != null && fe.resources != null && fe.resources.Contains(key))
                {
                    return fe.resources[key];
                }
            }
            return Application.FindApplicationResource(key);
        }
    }
}
