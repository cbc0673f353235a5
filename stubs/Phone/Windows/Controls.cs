// Stand-in for Silverlight's controls (System.Windows.Controls and .Primitives): panels, text,
// buttons, images and the items controls, keeping the element tree, the properties the project
// reads and the events it handles. Items controls make one container per item and fill it from the
// item template, as the phone does; nothing is measured or drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
        /// <summary>The state VisualStateManager last took the control to (the template is not drawn).</summary>
        internal string VisualState { get; set; }

        protected object DefaultStyleKey { get; set; }

        public bool IsEnabled { get; set; } = true;
        public Brush Background { get; set; }
        public Brush Foreground { get; set; }

        /// <summary>
        /// This stub always raises GotFocus and returns true, even when IsEnabled is false. In
        /// Silverlight, Focus returns false and moves no focus when the control cannot take it, for
        /// example when it is disabled.
        /// </summary>
        public bool Focus()
        {
            RaiseGotFocus();
            return true;
        }

        protected virtual void OnGotFocus(RoutedEventArgs e) { }

        protected virtual void OnKeyDown(System.Windows.Input.KeyEventArgs e) { }

        /// <summary>The class handlers, which run before the instance handlers of the same element.</summary>
        internal override void OnRouted(RoutedEventArgs e)
        {
            if (e is System.Windows.Input.KeyEventArgs) OnKeyDown((System.Windows.Input.KeyEventArgs)e);
            else if (e.GetType() == typeof(RoutedEventArgs)) OnGotFocus(e);
        }
    }

    [ContentProperty("Content")]
    public class ContentControl : Control
    {
        object content;
        DataTemplate contentTemplate;
        UIElement shown;

        public object Content
        {
            get { return content; }
            set
            {
                content = value;
                Present();
            }
        }

        public DataTemplate ContentTemplate
        {
            get { return contentTemplate; }
            set
            {
                contentTemplate = value;
                Present();
            }
        }

        /// <summary>Shows the content itself, or the template loaded for it.</summary>
        void Present()
        {
            Orphan(shown);
            shown = content as UIElement;
            // Content that is neither an element nor given a template leaves nothing shown here.
            // Silverlight instead presents such content as a TextBlock holding its ToString text.
            if (shown == null && contentTemplate != null)
            {
                shown = contentTemplate.LoadContent() as UIElement;
            }
            Adopt(shown);
        }

        internal override IEnumerable<UIElement> VisualChildren
        {
            get { return shown == null ? Enumerable.Empty<UIElement>() : new[] { shown }; }
        }
    }

    [ContentProperty("Content")]
    public class UserControl : Control
    {
        UIElement content;

        public UIElement Content
        {
            get { return content; }
            set
            {
                Orphan(content);
                content = value;
                Adopt(content);
            }
        }

        internal override IEnumerable<UIElement> VisualChildren
        {
            get { return content == null ? Enumerable.Empty<UIElement>() : new[] { content }; }
        }
    }

    /// <summary>The children of a panel; adding one makes the panel its parent.</summary>
    public sealed class UIElementCollection : Collection<UIElement>
    {
        readonly FrameworkElement owner;

        internal UIElementCollection(FrameworkElement owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, UIElement item)
        {
            base.InsertItem(index, item);
            owner.Adopt(item);
        }

        protected override void RemoveItem(int index)
        {
            var item = this[index];
            base.RemoveItem(index);
            owner.Orphan(item);
        }

        protected override void ClearItems()
        {
            var items = this.ToList();
            base.ClearItems();
            foreach (var item in items)
            {
                owner.Orphan(item);
            }
        }
    }

    [ContentProperty("Children")]
    public abstract class Panel : FrameworkElement
    {
        readonly UIElementCollection children;

        protected Panel()
        {
            children = new UIElementCollection(this);
        }

        public UIElementCollection Children
        {
            get { return children; }
        }

        public Brush Background { get; set; }

        internal override IEnumerable<UIElement> VisualChildren
        {
            get { return children; }
        }
    }

    public class Grid : Panel
    {
    }

    public class StackPanel : Panel
    {
    }

    public class Canvas : Panel
    {
        /// <summary>
        /// This body is empty, so the value is neither stored nor readable back. In Silverlight,
        /// SetZIndex sets the attached Canvas.ZIndex property, which orders overlapping children.
        /// </summary>
        public static void SetZIndex(UIElement element, int value)
        {
        }
    }

    [ContentProperty("Child")]
    public class Border : FrameworkElement
    {
        UIElement child;

        public UIElement Child
        {
            get { return child; }
            set
            {
                Orphan(child);
                child = value;
                Adopt(child);
            }
        }

        internal override IEnumerable<UIElement> VisualChildren
        {
            get { return child == null ? Enumerable.Empty<UIElement>() : new[] { child }; }
        }
    }

    [ContentProperty("Text")]
    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; } = "";
    }

    public class TextChangedEventArgs : RoutedEventArgs
    {
    }

    public delegate void TextChangedEventHandler(object sender, TextChangedEventArgs e);

    public class TextBox : Control
    {
        string text = "";

        public string Text
        {
            get { return text; }
            set
            {
                if (text == (value ?? ""))
                {
                    return;
                }
                text = value ?? "";
                if (TextChanged != null)
                {
                    TextChanged(this, new TextChangedEventArgs { OriginalSource = this });
                }
                TargetChanged("Text");
            }
        }

        public int SelectionStart { get; set; }

        /// <summary>
        /// Only the start is kept and the length is ignored, so no selected span exists.
        /// Silverlight sets both SelectionStart and SelectionLength.
        /// </summary>
        public void Select(int start, int length)
        {
            SelectionStart = start;
        }

        public event TextChangedEventHandler TextChanged;

        /// <summary>The user types into the box.</summary>
        internal void UserType(string value)
        {
            RaiseGotFocus();
            Text = value;
        }
    }

    public class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
    }

    public class Button : ButtonBase
    {
    }

    public class HyperlinkButton : ButtonBase
    {
        /// <summary>
        /// Clicking raises only Click here, with no navigation. In Silverlight a HyperlinkButton
        /// also navigates to NavigateUri when clicked.
        /// </summary>
        public Uri NavigateUri { get; set; }
    }

    public class CheckBox : ToggleButton
    {
    }

    public class ScrollViewer : ContentControl
    {
        public static readonly DependencyProperty VerticalOffsetProperty =
            DependencyProperty.Register("VerticalOffset", typeof(double), typeof(ScrollViewer), new PropertyMetadata(0.0));

        public double VerticalOffset
        {
            get { return (double)GetValue(VerticalOffsetProperty); }
            private set { SetValue(VerticalOffsetProperty, value); }
        }

        public double ScrollableHeight
        {
            get { return Scrollable; }
        }

        /// <summary>Nothing is measured: a plain scroll viewer's content is taken to fit, so it does not scroll.</summary>
        internal virtual double Scrollable
        {
            get { return 0; }
        }

        public void ScrollToVerticalOffset(double offset)
        {
            VerticalOffset = Math.Max(0, Math.Min(offset, ScrollableHeight));
        }
    }

    /// <summary>
    /// The scroll viewer of a ListBox's template. Its VirtualizingStackPanel scrolls by items, so the
    /// extent and the offset count items; the screen is taken to show four items at a time.
    /// </summary>
    internal sealed class ItemsScrollViewer : ScrollViewer
    {
        internal const int VisibleItems = 4;

        readonly ItemsControl owner;

        internal ItemsScrollViewer(ItemsControl owner)
        {
            this.owner = owner;
        }

        internal override double Scrollable
        {
            get { return Math.Max(0, owner.Containers.Count - VisibleItems); }
        }

        /// <summary>The items are the owner's: their parent stays the ListBox.</summary>
        internal override IEnumerable<UIElement> VisualChildren
        {
            get { return owner.Containers; }
        }
    }

    public class ProgressBar : RangeBase
    {
        public bool IsIndeterminate { get; set; }
    }

    public class Slider : RangeBase
    {
    }

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
        public SelectionChangedEventArgs(IList removedItems, IList addedItems)
        {
            RemovedItems = removedItems;
            AddedItems = addedItems;
        }

        public IList AddedItems { get; private set; }
        public IList RemovedItems { get; private set; }
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    /// <summary>The items of an items control: its own list, or a view of ItemsSource.</summary>
    public sealed class ItemCollection : ObservableCollection<object>
    {
        internal bool FromSource;

        internal void Reload(IEnumerable source)
        {
            FromSource = false;
            Clear();
            if (source != null)
            {
                foreach (var item in source)
                {
                    Add(item);
                }
            }
            FromSource = source != null;
        }

        /// <summary>
        /// While the items come from ItemsSource, only inserting is refused. Removing or replacing
        /// an item still changes this list here, whereas Silverlight refuses every change to Items
        /// while ItemsSource is in use.
        /// </summary>
        protected override void InsertItem(int index, object item)
        {
            if (FromSource)
            {
                throw new InvalidOperationException("Operation not supported on read-only collection.");
            }
            base.InsertItem(index, item);
        }
    }

    public class ItemContainerGenerator
    {
        readonly ItemsControl owner;

        internal ItemContainerGenerator(ItemsControl owner)
        {
            this.owner = owner;
        }

        public DependencyObject ContainerFromItem(object item)
        {
            int index = owner.Items.IndexOf(item);
            return ContainerFromIndex(index);
        }

        public DependencyObject ContainerFromIndex(int index)
        {
            return index < 0 || index >= owner.Containers.Count ? null : owner.Containers[index];
        }
    }

    [ContentProperty("Items")]
    public class ItemsControl : Control
    {
        readonly ItemCollection items = new ItemCollection();
        readonly ItemContainerGenerator generator;
        internal readonly List<UIElement> Containers = new List<UIElement>();
        IEnumerable itemsSource;
        DataTemplate itemTemplate;

        public ItemsControl()
        {
            generator = new ItemContainerGenerator(this);
            items.CollectionChanged += (s, e) => Generate();
        }

        public ItemCollection Items
        {
            get { return items; }
        }

        public ItemContainerGenerator ItemContainerGenerator
        {
            get { return generator; }
        }

        public IEnumerable ItemsSource
        {
            get { return itemsSource; }
            set
            {
                var old = itemsSource as INotifyCollectionChanged;
                if (old != null)
                {
                    old.CollectionChanged -= SourceChanged;
                }
                itemsSource = value;
                var now = itemsSource as INotifyCollectionChanged;
                if (now != null)
                {
                    now.CollectionChanged += SourceChanged;
                }
                items.Reload(itemsSource);
            }
        }

        public DataTemplate ItemTemplate
        {
            get { return itemTemplate; }
            set
            {
                itemTemplate = value;
                Generate();
            }
        }

        void SourceChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            items.Reload(itemsSource);
        }

        internal virtual UIElement MakeContainer(object item)
        {
            return new ContentPresenterItem();
        }

        /// <summary>Makes a container for each item; an element item is its own container.</summary>
        void Generate()
        {
            foreach (var c in Containers)
            {
                Orphan(c);
            }
            Containers.Clear();
            foreach (var item in items.ToList())
            {
                var container = item as UIElement;
                if (container == null)
                {
                    var cc = (ContentControl)MakeContainer(item);
                    cc.DataContext = item;
                    cc.ContentTemplate = itemTemplate;
                    cc.Content = item;
                    container = cc;
                }
                Containers.Add(container);
                Adopt(container);
            }
            OnItemsChanged();
        }

        internal virtual void OnItemsChanged()
        {
        }

        internal override IEnumerable<UIElement> VisualChildren
        {
            get { return Containers; }
        }
    }

    /// <summary>The container an ItemsControl gives each item.</summary>
    internal sealed class ContentPresenterItem : ContentControl
    {
    }

    public class ListBox : Selector
    {
        readonly ItemsScrollViewer scrollViewer;

        public ListBox()
        {
            scrollViewer = new ItemsScrollViewer(this);
            Adopt(scrollViewer);
        }

        internal override UIElement MakeContainer(object item)
        {
            return new ListBoxItem();
        }

        /// <summary>Scrolls the least that brings the item on screen.</summary>
        public void ScrollIntoView(object item)
        {
            int index = Items.IndexOf(item);
            if (index < 0)
            {
                return;
            }
            if (index < scrollViewer.VerticalOffset)
            {
                scrollViewer.ScrollToVerticalOffset(index);
            }
            else if (index >= scrollViewer.VerticalOffset + ItemsScrollViewer.VisibleItems)
            {
                scrollViewer.ScrollToVerticalOffset(index - ItemsScrollViewer.VisibleItems + 1);
            }
        }

        /// <summary>The template's scroll viewer holds the items.</summary>
        internal override IEnumerable<UIElement> VisualChildren
        {
            get { return new UIElement[] { scrollViewer }; }
        }
    }

    public class ListBoxItem : ContentControl
    {
    }
}

namespace System.Windows.Controls.Primitives
{
    public abstract class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;

        internal virtual void RaiseClick()
        {
            if (Click != null)
            {
                Click(this, new RoutedEventArgs { OriginalSource = this });
            }
        }
    }

    public class ToggleButton : ButtonBase
    {
        bool? isChecked = false;

        public bool? IsChecked
        {
            get { return isChecked; }
            set
            {
                if (isChecked == value)
                {
                    return;
                }
                isChecked = value;
                TargetChanged("IsChecked");
                // A null value raises no event here. Silverlight raises ToggleButton's
                // Indeterminate event in that case, and this stub does not declare that event.
                var handler = value == true ? Checked : value == false ? Unchecked : null;
                if (handler != null)
                {
                    handler(this, new RoutedEventArgs { OriginalSource = this });
                }
            }
        }

        public event RoutedEventHandler Checked;
        public event RoutedEventHandler Unchecked;

        internal void UserSetChecked(bool value)
        {
            IsChecked = value;
            RaiseClick();
        }
    }

    public abstract class RangeBase : Control
    {
        double value;

        public double Minimum { get; set; }
        public double Maximum { get; set; } = 1;

        public double Value
        {
            get { return value; }
            // The value is stored as given, even outside Minimum and Maximum. Silverlight's
            // RangeBase coerces Value into the range from Minimum to Maximum.
            set
            {
                double old = this.value;
                if (old == value)
                {
                    return;
                }
                this.value = value;
                if (ValueChanged != null)
                {
                    ValueChanged(this, new RoutedPropertyChangedEventArgs<double>(old, value) { OriginalSource = this });
                }
            }
        }

        public event RoutedPropertyChangedEventHandler<double> ValueChanged;
    }

    public abstract class Selector : ItemsControl
    {
        int selectedIndex = -1;

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set { Select(value); }
        }

        public object SelectedItem
        {
            get { return selectedIndex >= 0 && selectedIndex < Items.Count ? Items[selectedIndex] : null; }
            set { Select(Items.IndexOf(value)); }
        }

        public event SelectionChangedEventHandler SelectionChanged;

        void Select(int index)
        {
            if (index == selectedIndex)
            {
                return;
            }
            var removed = SelectedItem == null ? new object[0] : new[] { SelectedItem };
            selectedIndex = index;
            TargetChanged("SelectedIndex");
            TargetChanged("SelectedItem");
            var added = SelectedItem == null ? new object[0] : new[] { SelectedItem };
            if (SelectionChanged != null)
            {
                SelectionChanged(this, new SelectionChangedEventArgs(removed, added) { OriginalSource = this });
            }
        }

        internal override void OnItemsChanged()
        {
            if (selectedIndex >= Items.Count)
            {
                selectedIndex = -1;
            }
        }
    }
}

namespace System.Windows
{
    /// <summary>Records the state a control is taken to; there is no template to animate.</summary>
    public static class VisualStateManager
    {
        /// <summary>
        /// Any state name is recorded and true is always returned. Silverlight returns false when
        /// the control's template defines no state of that name.
        /// </summary>
        public static bool GoToState(System.Windows.Controls.Control control, string stateName, bool useTransitions)
        {
            control.VisualState = stateName;
            return true;
        }
    }
}
