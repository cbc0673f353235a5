// Stand-in for Microsoft.Phone.Shell: the application service with its lifetime events and State,
// the application bar, the system tray, and the Start screen's tiles. ShellTile.ActiveTiles starts
// with the primary tile; Create, Update and Delete act on the list and write what the Start screen
// would show to the emulator's output; creating a tile leaves the app, as on the phone.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using PhoneStandIn;

namespace Microsoft.Phone.Shell
{
    public class LaunchingEventArgs : EventArgs { }

    public class ActivatedEventArgs : EventArgs
    {
        internal ActivatedEventArgs(bool preserved)
        {
            IsApplicationInstancePreserved = preserved;
        }

        public bool IsApplicationInstancePreserved { get; private set; }
    }

    public class DeactivatedEventArgs : EventArgs { }

    public class ClosingEventArgs : EventArgs { }

    public class PhoneApplicationService
    {
        static readonly Dictionary<string, object> state = new Dictionary<string, object>();

        public PhoneApplicationService()
        {
            Current = this;
        }

        public static PhoneApplicationService Current { get; internal set; }

        /// <summary>Kept while the app is deactivated or tombstoned, as on the phone.</summary>
        public IDictionary<string, object> State
        {
            get { return state; }
        }

        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
        public event EventHandler<ClosingEventArgs> Closing;

        internal void RaiseLaunching()
        {
            state.Clear();
            if (Launching != null) Launching(this, new LaunchingEventArgs());
        }

        internal void RaiseActivated(bool preserved)
        {
            if (Activated != null) Activated(this, new ActivatedEventArgs(preserved));
        }

        internal void RaiseDeactivated()
        {
            if (Deactivated != null) Deactivated(this, new DeactivatedEventArgs());
        }

        internal void RaiseClosing()
        {
            if (Closing != null) Closing(this, new ClosingEventArgs());
        }
    }

    public interface IApplicationBar
    {
        bool IsVisible { get; set; }
        bool IsMenuEnabled { get; set; }
        System.Collections.IList Buttons { get; }
        System.Collections.IList MenuItems { get; }
    }

    [ContentProperty("Buttons")]
    public class ApplicationBar : IApplicationBar
    {
        readonly List<object> buttons = new List<object>();
        readonly List<object> menuItems = new List<object>();

        public bool IsVisible { get; set; } = true;
        public bool IsMenuEnabled { get; set; } = true;

        /// <summary>
        /// This is a plain list, so it takes any number of buttons. On the phone the application
        /// bar holds at most four icon buttons.
        /// </summary>
        public System.Collections.IList Buttons
        {
            get { return buttons; }
        }

        public System.Collections.IList MenuItems
        {
            get { return menuItems; }
        }
    }

    public class ApplicationBarMenuItem
    {
        public ApplicationBarMenuItem() { }

        public ApplicationBarMenuItem(string text)
        {
            Text = text;
        }

        public string Text { get; set; }
        public bool IsEnabled { get; set; } = true;

        public event EventHandler Click;

        internal void RaiseClick()
        {
            if (IsEnabled && Click != null)
            {
                Click(this, EventArgs.Empty);
            }
        }
    }

    public class ApplicationBarIconButton : ApplicationBarMenuItem
    {
        public ApplicationBarIconButton() { }

        public ApplicationBarIconButton(Uri iconUri)
        {
            IconUri = iconUri;
        }

        public Uri IconUri { get; set; }
    }

    public static class SystemTray
    {
        /// <summary>
        /// The body is empty in this stub, so nothing is shown or hidden. On the phone this shows
        /// or hides the system tray for the page.
        /// </summary>
        public static void SetIsVisible(DependencyObject element, bool isVisible)
        {
        }
    }

    public abstract class ShellTileData
    {
        public string Title { get; set; }
    }

    public class StandardTileData : ShellTileData
    {
        public int? Count { get; set; }
        public Uri BackgroundImage { get; set; }
        public string BackTitle { get; set; }
        public string BackContent { get; set; }
        public Uri BackBackgroundImage { get; set; }
    }

    public sealed class ShellTile
    {
        static readonly List<ShellTile> tiles = new List<ShellTile>();

        ShellTile(Uri navigationUri)
        {
            NavigationUri = navigationUri;
            Data = new StandardTileData();
        }

        public Uri NavigationUri { get; private set; }

        /// <summary>What the tile shows now (no such member on a phone: the Start screen shows it).</summary>
        public StandardTileData Data { get; private set; }

        /// <summary>The primary tile first, then the pinned ones.</summary>
        public static IEnumerable<ShellTile> ActiveTiles
        {
            get
            {
                lock (tiles)
                {
                    if (tiles.Count == 0)
                    {
                        tiles.Add(new ShellTile(new Uri("/", UriKind.Relative)));
                    }
                    return tiles.ToList();
                }
            }
        }

        public static void Create(Uri navigationUri, ShellTileData initialData)
        {
            if (ActiveTiles.Any(t => t.NavigationUri.OriginalString == navigationUri.OriginalString))
            {
                throw new InvalidOperationException("Tiles can only be created when the application is in the foreground");
            }
            var tile = new ShellTile(navigationUri);
            tile.Apply(initialData);
            lock (tiles)
            {
                tiles.Add(tile);
            }
            Emulator.Show("Tile", "pinned " + navigationUri.OriginalString + tile.Describe());
            // Pinning takes the user to the Start screen, so the app is left.
            Deployment.Current.Dispatcher.BeginInvoke(() => Emulator.Deactivate());
        }

        /// <summary>A tile the user pinned in an earlier run (the Start screen keeps it).</summary>
        internal static void Pin(Uri navigationUri)
        {
            if (!ActiveTiles.Any(t => t.NavigationUri.OriginalString == navigationUri.OriginalString))
            {
                lock (tiles)
                {
                    tiles.Add(new ShellTile(navigationUri));
                }
            }
        }

        public void Update(ShellTileData data)
        {
            Apply(data);
            Emulator.Show("Tile", "updated " + NavigationUri.OriginalString + Describe());
        }

        /// <summary>
        /// This stub removes any tile, including the primary one, and ActiveTiles adds the primary
        /// tile back only once the list is empty. On the phone, deleting the primary tile throws
        /// InvalidOperationException.
        /// </summary>
        public void Delete()
        {
            lock (tiles)
            {
                tiles.Remove(this);
            }
            Emulator.Show("Tile", "unpinned " + NavigationUri.OriginalString);
        }

        /// <summary>Only what the data sets changes, as on the phone.</summary>
        void Apply(ShellTileData data)
        {
            if (data.Title != null) Data.Title = data.Title;
            var standard = data as StandardTileData;
            if (standard == null)
            {
                return;
            }
            if (standard.Count != null) Data.Count = standard.Count;
            if (standard.BackgroundImage != null) Data.BackgroundImage = standard.BackgroundImage;
            if (standard.BackTitle != null) Data.BackTitle = standard.BackTitle;
            if (standard.BackContent != null) Data.BackContent = standard.BackContent;
            if (standard.BackBackgroundImage != null) Data.BackBackgroundImage = standard.BackBackgroundImage;
        }

        string Describe()
        {
            return " (title " + Data.Title + ", count " + Data.Count + ", back title " + Data.BackTitle
                + ", back image " + Data.BackBackgroundImage + ")";
        }

        internal static void Reset()
        {
            lock (tiles)
            {
                tiles.Clear();
            }
        }
    }
}
