// Stand-in for Silverlight's application model (System.Windows): Application with its resources,
// lifetime objects and unhandled-exception event, Deployment, ResourceDictionary, DataTemplate and
// MessageBox. MessageBox writes what it shows to the emulator's output and answers OK unless a test
// has set the next answer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Markup;
using System.Windows.Threading;
using System.Xml.Linq;
using PhoneStandIn;

namespace System.Windows
{
    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex, bool handled)
        {
            ExceptionObject = ex;
            Handled = handled;
        }

        public Exception ExceptionObject { get; set; }
        public bool Handled { get; set; }
    }

    public class Application
    {
        ResourceDictionary resources = new ResourceDictionary();
        readonly List<object> lifetimeObjects = new List<object>();

        public Application()
        {
            Current = this;
        }

        public static Application Current { get; internal set; }

        public ResourceDictionary Resources
        {
            get { return resources; }
            set { resources = value; }
        }

        public IList ApplicationLifetimeObjects
        {
            get { return lifetimeObjects; }
        }

        public UIElement RootVisual { get; set; }

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        /// <summary>Raises UnhandledException; returns whether a handler marked it handled.</summary>
        internal bool RaiseUnhandledException(Exception ex)
        {
            var args = new ApplicationUnhandledExceptionEventArgs(ex, false);
            if (UnhandledException != null)
            {
                UnhandledException(this, args);
            }
            return args.Handled;
        }

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XamlLoader.LoadComponent(component, resourceLocator);
        }

        internal static object FindApplicationResource(string key)
        {
            if (Current != null && Current.resources.Contains(key))
            {
                return Current.resources[key];
            }
            return ThemeResources.Find(key);
        }
    }

    public class Deployment
    {
        static readonly Deployment current = new Deployment();
        readonly Dispatcher dispatcher = new Dispatcher();

        public static Deployment Current
        {
            get { return current; }
        }

        public Dispatcher Dispatcher
        {
            get { return dispatcher; }
        }
    }

    public class ResourceDictionary : IEnumerable
    {
        readonly Dictionary<object, object> items = new Dictionary<object, object>();

        public object this[object key]
        {
            get
            {
                object value;
                return items.TryGetValue(key, out value) ? value : null;
            }
            set { items[key] = value; }
        }

        public void Add(object key, object value)
        {
            items.Add(key, value);
        }

        public bool Contains(object key)
        {
            return items.ContainsKey(key);
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public class DataTemplate
    {
        internal XamlLoader.Template Source { get; set; }

        public DependencyObject LoadContent()
        {
            return Source == null ? null : Source.Load();
        }
    }

    public enum MessageBoxButton { OK = 0, OKCancel = 1 }

    public enum MessageBoxResult { None = 0, OK = 1, Cancel = 2, Yes = 6, No = 7 }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            return Show(messageBoxText, "", MessageBoxButton.OK);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            Emulator.Show("MessageBox", caption + (string.IsNullOrEmpty(caption) ? "" : ": ") + messageBoxText);
            return Emulator.AnswerMessageBox(button);
        }
    }
}
