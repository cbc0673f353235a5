/*
 * Lets a bound ICommand run when a scrolled list reaches its bottom. Setting the attached
 * AtEndCommand on an element hooks the element's Loaded event. Once it has loaded, the handler
 * searches the visual tree breadth-first for the first ScrollViewer. It then watches that viewer's
 * VerticalOffset through a DependencyPropertyListener and runs the current command with a null
 * parameter whenever the offset reaches ScrollableHeight.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace VallaVex.WindowsPhone7Unleashed
{
    /// <summary>
    /// Runs AtEndCommand when the user scrolls the element's ScrollViewer (a ListBox's) to its end,
    /// e.g. to load the next page of a list.
    /// </summary>
    public class ScrollViewerMonitor
    {
        public static readonly DependencyProperty AtEndCommandProperty
            = DependencyProperty.RegisterAttached(
                "AtEndCommand", typeof(ICommand),
                typeof(ScrollViewerMonitor),
                new PropertyMetadata(OnAtEndCommandChanged));

        public static ICommand GetAtEndCommand(DependencyObject obj)
        {
            return (ICommand)obj.GetValue(AtEndCommandProperty);
        }

        public static void SetAtEndCommand(DependencyObject obj, ICommand value)
        {
            obj.SetValue(AtEndCommandProperty, value);
        }

        static void OnAtEndCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement element = d as FrameworkElement;
            if (element != null)
            {
                // Removing the handler before adding it keeps one Loaded handler per element, even
                // when the command is set more than once before loading.
                element.Loaded -= element_Loaded;
                element.Loaded += element_Loaded;
            }
        }

        static void element_Loaded(object sender, RoutedEventArgs e)
        {
            FrameworkElement element = (FrameworkElement)sender;
            // The handler is unhooked on the first load, so a later reload does not attach a
            // second listener. The command is read afresh on each scroll, so a newer value is
            // still used.
            element.Loaded -= element_Loaded;
            ScrollViewer scrollViewer = FindChildOfType<ScrollViewer>(element);
            if (scrollViewer == null)
            {
                // An element with no ScrollViewer anywhere in its visual tree fails here, when it
                // loads.
                throw new InvalidOperationException("ScrollViewer not found.");
            }

            // Attached first, so the value the binding reads at once is not taken for a scroll.
            var listener = new DependencyPropertyListener();
            listener.Attach(scrollViewer, new Binding("VerticalOffset") { Source = scrollViewer });
            listener.Changed += delegate
            {
                // Example: with ScrollableHeight 800, an offset of 799 does nothing and 800 runs
                // the command; every later change that still ends at 800 or more runs it again.
                bool atBottom = scrollViewer.VerticalOffset >= scrollViewer.ScrollableHeight;
                if (atBottom)
                {
                    var atEnd = GetAtEndCommand(element);
                    if (atEnd != null)
                    {
                        atEnd.Execute(null);
                    }
                }
            };
        }

        static T FindChildOfType<T>(DependencyObject root) where T : class
        {
            var queue = new Queue<DependencyObject>();
            queue.Enqueue(root);
            while (queue.Count > 0)
            {
                DependencyObject current = queue.Dequeue();
                // Each node's children are checked before any grandchild, scanning from the last
                // child to the first, so the shallowest ScrollViewer wins.
                for (int i = VisualTreeHelper.GetChildrenCount(current) - 1; 0 <= i; i--)
                {
                    var child = VisualTreeHelper.GetChild(current, i);
                    var typedChild = child as T;
                    if (typedChild != null)
                    {
                        return typedChild;
                    }
                    queue.Enqueue(child);
                }
            }
            return null;
        }
    }
}
