// Stand-in for the phone's page navigation (System.Windows.Navigation and Microsoft.Phone.Controls'
// PhoneApplicationFrame and PhoneApplicationPage; the toolkit's TransitionFrame derives from the
// frame). "/View/X.xaml?a=b", "/Assembly;component/X.xaml" and "/../X.xaml" resolve to the page's
// XAML and its x:Class; navigation runs on the UI thread after the call returns, calls
// OnNavigatedFrom/OnNavigatedTo with NavigationMode New or Back, keeps the back stack and raises
// Loaded on the page shown. Pressing Back with nothing behind closes the app.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;
using PhoneStandIn;

namespace System.Windows.Navigation
{
    public enum NavigationMode { New = 0, Back = 1, Forward = 2, Refresh = 3, Reset = 4 }

    public class NavigationEventArgs : EventArgs
    {
        internal NavigationEventArgs(Uri uri, object content, NavigationMode mode)
        {
            Uri = uri;
            Content = content;
            NavigationMode = mode;
        }

        public Uri Uri { get; private set; }
        public object Content { get; private set; }
        public NavigationMode NavigationMode { get; private set; }
    }

    public class NavigatingCancelEventArgs : CancelEventArgs
    {
        internal NavigatingCancelEventArgs(Uri uri, NavigationMode mode)
        {
            Uri = uri;
            NavigationMode = mode;
        }

        public Uri Uri { get; private set; }
        public NavigationMode NavigationMode { get; private set; }
    }

    public class NavigationFailedEventArgs : EventArgs
    {
        internal NavigationFailedEventArgs(Uri uri, Exception exception)
        {
            Uri = uri;
            Exception = exception;
        }

        public Uri Uri { get; private set; }
        public Exception Exception { get; private set; }
        public bool Handled { get; set; }
    }

    public delegate void NavigatedEventHandler(object sender, NavigationEventArgs e);

    public delegate void NavigationFailedEventHandler(object sender, NavigationFailedEventArgs e);

    public sealed class NavigationContext
    {
        internal NavigationContext(IDictionary<string, string> queryString)
        {
            QueryString = queryString;
        }

        public IDictionary<string, string> QueryString { get; private set; }
    }

    public class JournalEntry
    {
        internal JournalEntry(Uri source, Page page)
        {
            Source = source;
            Page = page;
        }

        public Uri Source { get; private set; }

        internal Page Page { get; private set; }
    }

    public sealed class NavigationService
    {
        readonly Microsoft.Phone.Controls.PhoneApplicationFrame frame;

        internal NavigationService(Microsoft.Phone.Controls.PhoneApplicationFrame frame)
        {
            this.frame = frame;
        }

        public bool CanGoBack
        {
            get { return frame.CanGoBack; }
        }

        public IEnumerable<JournalEntry> BackStack
        {
            get { return frame.BackStack; }
        }

        public Uri CurrentSource
        {
            get { return frame.CurrentSource; }
        }

        public bool Navigate(Uri source)
        {
            return frame.Navigate(source);
        }

        public void GoBack()
        {
            frame.GoBack();
        }

        public JournalEntry RemoveBackEntry()
        {
            return frame.RemoveBackEntry();
        }
    }
}

namespace System.Windows.Controls
{
    public class Page : UserControl
    {
        public NavigationService NavigationService { get; internal set; }

        public NavigationContext NavigationContext { get; internal set; }

        protected virtual void OnNavigatedTo(NavigationEventArgs e) { }

        protected virtual void OnNavigatedFrom(NavigationEventArgs e) { }

        protected virtual void OnNavigatingFrom(NavigatingCancelEventArgs e) { }

        internal void NavigatedTo(NavigationEventArgs e) { OnNavigatedTo(e); }

        internal void NavigatedFrom(NavigationEventArgs e) { OnNavigatedFrom(e); }

        internal void NavigatingFrom(NavigatingCancelEventArgs e) { OnNavigatingFrom(e); }
    }

    /// <summary>
    /// This class is empty in this stub. The Silverlight Frame has Navigate, GoBack, CanGoBack,
    /// Source and the navigation events itself; here those members exist only on
    /// PhoneApplicationFrame.
    /// </summary>
    public class Frame : ContentControl
    {
    }
}

namespace Microsoft.Phone.Controls
{
    public enum PageOrientation { None = 0, Portrait = 1, Landscape = 2, PortraitUp = 5, PortraitDown = 9, LandscapeLeft = 18, LandscapeRight = 34 }

    public enum SupportedPageOrientation { Portrait = 1, Landscape = 2, PortraitOrLandscape = 3 }

    public class OrientationChangedEventArgs : EventArgs
    {
        public PageOrientation Orientation { get; internal set; }
    }

    public class PhoneApplicationPage : Page
    {
        readonly Dictionary<string, object> state = new Dictionary<string, object>();

        public IApplicationBar ApplicationBar { get; set; }

        /// <summary>
        /// Setting Orientation or SupportedOrientations does nothing in this stub, and nothing
        /// calls OnOrientationChanged. On the phone, SupportedOrientations decides which ways the
        /// page may turn, and the page is told each time the device turns it.
        /// </summary>
        public PageOrientation Orientation { get; set; }

        public SupportedPageOrientation SupportedOrientations { get; set; }

        public IDictionary<string, object> State
        {
            get { return state; }
        }

        protected virtual void OnBackKeyPress(CancelEventArgs e) { }

        protected virtual void OnOrientationChanged(OrientationChangedEventArgs e) { }

        internal void BackKeyPress(CancelEventArgs e) { OnBackKeyPress(e); }
    }

    public class PhoneApplicationFrame : Frame
    {
        readonly List<JournalEntry> backStack = new List<JournalEntry>();
        readonly NavigationService service;

        public PhoneApplicationFrame()
        {
            service = new NavigationService(this);
            if (Root == null)
            {
                Root = this;
            }
        }

        /// <summary>The application's frame: the first one it creates, as the phone takes it.</summary>
        internal static PhoneApplicationFrame Root { get; set; }

        public event NavigatedEventHandler Navigated;
        public event NavigationFailedEventHandler NavigationFailed;

        public bool CanGoBack
        {
            get { return backStack.Count > 0; }
        }

        /// <summary>Newest first, as on the phone.</summary>
        public IEnumerable<JournalEntry> BackStack
        {
            get { return backStack.AsEnumerable().Reverse().ToList(); }
        }

        public Uri CurrentSource { get; private set; }

        PhoneApplicationPage Current
        {
            get { return Content as PhoneApplicationPage; }
        }

        /// <summary>The navigation requested last; a new request stops one still pending, as on the phone.</summary>
        object pending;

        public bool Navigate(Uri source)
        {
            var request = pending = new object();
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                if (request == pending)
                {
                    NavigateNow(source);
                }
            });
            return true;
        }

        public void GoBack()
        {
            if (!CanGoBack)
            {
                throw new InvalidOperationException("Cannot go back when CanGoBack is false.");
            }
            var request = pending = new object();
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                if (!CanGoBack || request != pending)
                {
                    return;
                }
                var entry = backStack[backStack.Count - 1];
                if (!Leaving(entry.Source, NavigationMode.Back))
                {
                    return;
                }
                backStack.RemoveAt(backStack.Count - 1);
                // A page dropped with a tombstoned process is created again from its address.
                Show(entry.Source, (PhoneApplicationPage)entry.Page ?? CreatePage(entry.Source), NavigationMode.Back);
            });
        }

        /// <summary>As on the phone, an empty back stack throws.</summary>
        public JournalEntry RemoveBackEntry()
        {
            if (backStack.Count == 0)
            {
                throw new InvalidOperationException("There are no entries to remove from the back stack.");
            }
            var entry = backStack[backStack.Count - 1];
            backStack.RemoveAt(backStack.Count - 1);
            return entry;
        }

        void NavigateNow(Uri source)
        {
            PhoneApplicationPage page;
            try
            {
                page = CreatePage(source);
            }
            catch (Exception ex)
            {
                var failed = new NavigationFailedEventArgs(source, ex);
                if (NavigationFailed != null)
                {
                    NavigationFailed(this, failed);
                }
                if (!failed.Handled)
                {
                    throw;
                }
                return;
            }
            if (!Leaving(source, NavigationMode.New))
            {
                return;
            }
            if (Current != null)
            {
                backStack.Add(new JournalEntry(CurrentSource, Current));
            }
            Show(source, page, NavigationMode.New);
        }

        /// <summary>Asks the page shown whether it may be left, then tells it that it was.</summary>
        bool Leaving(Uri target, NavigationMode mode)
        {
            var current = Current;
            if (current == null)
            {
                return true;
            }
            var navigating = new NavigatingCancelEventArgs(target, mode);
            current.NavigatingFrom(navigating);
            if (navigating.Cancel)
            {
                return false;
            }
            // This stub passes null as Content. On the phone, the arguments given to
            // OnNavigatedFrom carry the page being navigated to as Content.
            current.NavigatedFrom(new NavigationEventArgs(target, null, mode));
            current.RaiseUnloaded();
            return true;
        }

        void Show(Uri source, PhoneApplicationPage page, NavigationMode mode)
        {
            CurrentSource = source;
            page.NavigationService = service;
            if (mode == NavigationMode.New || page.NavigationContext == null)
            {
                page.NavigationContext = new NavigationContext(Query(source));
            }
            Content = page;
            var args = new NavigationEventArgs(source, page, mode);
            if (Navigated != null)
            {
                Navigated(this, args);
            }
            page.NavigatedTo(args);
            page.RaiseLoaded();
        }

        /// <summary>The user leaves the app: the page is told it was left for the outside.</summary>
        internal void Leave()
        {
            if (Current != null)
            {
                Current.NavigatedFrom(new NavigationEventArgs(new Uri("app://external/"), null, NavigationMode.New));
            }
        }

        /// <summary>The user comes back: the page is navigated to again (Back).</summary>
        internal void Return()
        {
            if (Current != null)
            {
                Current.NavigatedTo(new NavigationEventArgs(CurrentSource, Current, NavigationMode.Back));
            }
        }

        /// <summary>The addresses of the pages behind and of the page shown, oldest first.</summary>
        internal List<Uri> Journal()
        {
            var uris = backStack.Select(entry => entry.Source).ToList();
            uris.Add(CurrentSource);
            return uris;
        }

        /// <summary>A tombstoned app comes back: the page it showed is created again (Back) and the
        /// pages behind are created when the user goes back to them.</summary>
        internal void Restore(List<Uri> journal)
        {
            foreach (var uri in journal.Take(journal.Count - 1))
            {
                backStack.Add(new JournalEntry(uri, null));
            }
            var last = journal[journal.Count - 1];
            Show(last, CreatePage(last), NavigationMode.Back);
        }

        /// <summary>The hardware Back key: the page may cancel; with nothing behind, the app closes.</summary>
        internal void PressBack()
        {
            var current = Current;
            if (current != null)
            {
                var e = new CancelEventArgs();
                current.BackKeyPress(e);
                if (e.Cancel)
                {
                    return;
                }
            }
            if (CanGoBack)
            {
                GoBack();
                return;
            }
            Leave();
            PhoneApplicationService.Current.RaiseClosing();
            Emulator.Show("Closed", "the app was closed");
        }

        static PhoneApplicationPage CreatePage(Uri source)
        {
            string text = source.OriginalString;
            int query = text.IndexOf('?');
            string path = query < 0 ? text : text.Substring(0, query);
            while (path.StartsWith("/..") || path.StartsWith("/./"))
            {
                path = path.Substring(3);
            }
            if (!path.Contains(";component/"))
            {
                path = "/" + Application.Current.GetType().Assembly.GetName().Name + ";component/" + path.TrimStart('/');
            }
            var xaml = XamlLoader.Read(new Uri(path, UriKind.Relative));
            string className = (string)xaml.Attribute(System.Xml.Linq.XName.Get("Class", "http://schemas.microsoft.com/winfx/2006/xaml"));
            var type = XamlLoader.ResolveClass(className);
            if (type == null)
            {
                throw new XamlParseException("no class " + className + " for " + source);
            }
            return (PhoneApplicationPage)Activator.CreateInstance(type);
        }

        static IDictionary<string, string> Query(Uri source)
        {
            var result = new Dictionary<string, string>();
            string text = source.OriginalString;
            int query = text.IndexOf('?');
            if (query < 0)
            {
                return result;
            }
            foreach (string pair in text.Substring(query + 1).Split('&'))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0)
                {
                    result[Uri.UnescapeDataString(pair.Substring(0, eq))] = Uri.UnescapeDataString(pair.Substring(eq + 1));
                }
            }
            return result;
        }
    }
}
