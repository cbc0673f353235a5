// Stand-in for the phone's controls assembly (Microsoft.Phone.Controls: Pivot, WebBrowser) and the
// Silverlight for Windows Phone Toolkit (TransitionFrame, PerformanceProgressBar, ContextMenu,
// MenuItem, GestureService, TiltEffect): the members the project calls, no rendering. The
// WebBrowser has no script engine, so it runs no page script.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

namespace Microsoft.Phone.Controls
{
    public class TransitionFrame : PhoneApplicationFrame
    {
    }

    public class PerformanceProgressBar : Control
    {
        public bool IsIndeterminate { get; set; }
    }

    /// <summary>Selects its first item when it is first shown, raising SelectionChanged, as on the phone.</summary>
    public class Pivot : Selector
    {
        public object Title { get; set; }

        public Pivot()
        {
            Loaded += (s, e) =>
            {
                if (SelectedIndex < 0 && Items.Count > 0)
                {
                    SelectedIndex = 0;
                }
            };
        }
    }

    public class PivotItem : ContentControl
    {
        public object Header { get; set; }
    }

    public class NotifyEventArgs : EventArgs
    {
        public string Value { get; internal set; }
    }

    public class WebBrowser : Control
    {
        public bool IsScriptEnabled { get; set; }

        public event EventHandler<NotifyEventArgs> ScriptNotify;

        public void NavigateToString(string html)
        {
        }
    }

    [ContentProperty("Items")]
    public class ContextMenu : ItemsControl
    {
    }

    public class MenuItem : ButtonBase
    {
        public object Header { get; set; }

        internal override void RaiseClick()
        {
            base.RaiseClick();
        }
    }

    public static class ContextMenuService
    {
        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<DependencyObject, ContextMenu> menus =
            new System.Runtime.CompilerServices.ConditionalWeakTable<DependencyObject, ContextMenu>();

        /// <summary>The menu belongs to the element: it sees the element's DataContext.</summary>
        public static void SetContextMenu(DependencyObject element, ContextMenu value)
        {
            value.VisualParent = (UIElement)element;
            menus.AddOrUpdate(element, value);
        }

        public static ContextMenu GetContextMenu(DependencyObject element)
        {
            ContextMenu menu;
            return menus.TryGetValue(element, out menu) ? menu : null;
        }
    }

    public class GestureEventArgs : EventArgs
    {
        public bool Handled { get; set; }
    }

    public class GestureListener
    {
        public event EventHandler<GestureEventArgs> Tap;

        internal void RaiseTap(object element)
        {
            if (Tap != null)
            {
                Tap(element, new GestureEventArgs());
            }
        }
    }

    /// <summary>The listener attached to an element hears the taps on it.</summary>
    public static class GestureService
    {
        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<DependencyObject, GestureListener> listeners =
            new System.Runtime.CompilerServices.ConditionalWeakTable<DependencyObject, GestureListener>();

        public static void SetGestureListener(DependencyObject obj, GestureListener value)
        {
            listeners.AddOrUpdate(obj, value);
        }

        internal static void RaiseTap(UIElement element)
        {
            GestureListener listener;
            if (listeners.TryGetValue(element, out listener))
            {
                listener.RaiseTap(element);
            }
        }
    }

    public static class TiltEffect
    {
        static readonly List<Type> tiltableItems = new List<Type>();

        public static IList<Type> TiltableItems
        {
            get { return tiltableItems; }
        }
    }
}
