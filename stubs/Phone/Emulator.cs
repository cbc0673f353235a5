// The phone stand-in's own controls (no such type on a phone): what the host and the tests use to
// play the OS and the user. It starts an application as the phone does, runs the UI thread, writes
// what the phone would show (message boxes, toasts, launchers) to standard output, answers message
// boxes, sets the reported network type, and raises the user's taps, clicks, keys, swipes and
// scrolls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Net.NetworkInformation;

namespace PhoneStandIn
{
    public static class Emulator
    {
        static readonly object gate = new object();
        static readonly List<string> shown = new List<string>();
        static readonly Queue<MessageBoxResult> answers = new Queue<MessageBoxResult>();

        /// <summary>Where what the phone shows is written; standard output unless changed.</summary>
        public static TextWriter Output { get; set; } = Console.Out;

        /// <summary>The network type the phone reports (WiFi unless a test sets another).</summary>
        public static NetworkInterfaceType NetworkType
        {
            get { return networkType; }
            set
            {
                networkType = value;
                Microsoft.Phone.BackgroundTransfer.BackgroundTransferService.NetworkChanged();
            }
        }

        static NetworkInterfaceType networkType = NetworkInterfaceType.Wireless80211;

        /// <summary>The capabilities the app's manifest declares; null lets everything through.</summary>
        public static ICollection<string> Capabilities { get; set; }

        /// <summary>As the phone does, refuses what the manifest did not ask for.</summary>
        internal static void Demand(string capability)
        {
            if (Capabilities != null && !Capabilities.Contains(capability))
            {
                throw new UnauthorizedAccessException("Access to " + capability + " is denied");
            }
        }

        /// <summary>The exception that ended the application, once one has.</summary>
        public static Exception Terminated { get; private set; }

        /// <summary>Everything shown so far, each as "Kind: text".</summary>
        public static IList<string> Shown
        {
            get { lock (gate) { return shown.ToList(); } }
        }

        public static PhoneApplicationFrame Frame
        {
            get { return PhoneApplicationFrame.Root; }
        }

        /// <summary>Writes what the phone shows the user to the output, as "Kind: text".</summary>
        public static void Show(string kind, string text)
        {
            string line = kind + ": " + text;
            lock (gate)
            {
                shown.Add(line);
            }
            Output.WriteLine(line);
        }

        /// <summary>The next message box is answered with this instead of OK.</summary>
        public static void AnswerNextMessageBox(MessageBoxResult result)
        {
            lock (gate)
            {
                answers.Enqueue(result);
            }
        }

        internal static MessageBoxResult AnswerMessageBox(MessageBoxButton button)
        {
            lock (gate)
            {
                return answers.Count > 0 ? answers.Dequeue() : MessageBoxResult.OK;
            }
        }

        /// <summary>An exception no code caught: the application may handle it, else it ends.</summary>
        internal static void Unhandled(Exception ex)
        {
            var app = Application.Current;
            if (app != null && Terminated == null && app.RaiseUnhandledException(ex))
            {
                return;
            }
            if (Terminated == null)
            {
                Terminated = ex;
                Show("Ended", ex.GetType().Name + (string.IsNullOrEmpty(ex.Message) ? "" : " " + ex.Message));
            }
        }

        /// <summary>Forgets the last application: tiles, scheduled tasks, settings, state and answers.</summary>
        public static void Reset()
        {
            RunUntilIdle(TimeSpan.FromSeconds(5));
            Ui(() =>
            {
                Deployment.Current.Dispatcher.Clear();
                CompositionTarget.Reset();
                Microsoft.Devices.Sensors.Accelerometer.Reset();
                Microsoft.Phone.Notification.HttpNotificationChannel.Reset();
                Application.Current = null;
                PhoneApplicationFrame.Root = null;
                PhoneApplicationService.Current = null;
                System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings.Clear();
                ShellTile.Reset();
                Microsoft.Phone.Scheduler.ScheduledActionService.Reset();
                Microsoft.Phone.BackgroundTransfer.BackgroundTransferService.Reset();
            });
            lock (gate)
            {
                shown.Clear();
                answers.Clear();
            }
            Terminated = null;
            Capabilities = null;
            NetworkType = NetworkInterfaceType.Wireless80211;
        }

        /// <summary>Creates the application as the phone does and raises Launching (or Activated).</summary>
        public static Application StartApplication(Type applicationType)
        {
            return Ui(() =>
            {
                var app = (Application)Activator.CreateInstance(applicationType);
                AsUser(() => PhoneApplicationService.Current.RaiseLaunching());
                return app;
            });
        }

        /// <summary>Runs a scheduled agent as the OS does: creates it and invokes it with the task.</summary>
        public static Microsoft.Phone.Scheduler.ScheduledTaskAgent InvokeAgent(Type agentType, Microsoft.Phone.Scheduler.ScheduledTask task)
        {
            return Ui(() =>
            {
                var agent = (Microsoft.Phone.Scheduler.ScheduledTaskAgent)Activator.CreateInstance(agentType);
                Emulator.Show("Agent", "invoked for " + task.Name);
                agent.Invoke(task);
                return agent;
            });
        }

        /// <summary>What the page shown holds, a line per visible text, list and image.</summary>
        public static IList<string> Screen()
        {
            return Ui(() =>
            {
                var lines = new List<string>();
                if (Frame != null && Frame.Content is UIElement)
                {
                    Describe((UIElement)Frame.Content, "", lines);
                }
                return lines;
            });
        }

        static void Describe(UIElement element, string indent, List<string> lines)
        {
            if (element.Visibility != Visibility.Visible)
            {
                return;
            }
            var text = element as TextBlock;
            var box = element as TextBox;
            var list = element as ItemsControl;
            if (text != null && !string.IsNullOrEmpty(text.Text)) lines.Add(indent + text.Text);
            else if (box != null) lines.Add(indent + "[" + box.Text + "]");
            else if (list is ListBox) lines.Add(indent + "(" + ((FrameworkElement)list).Name + ": " + list.Items.Count + " items)");
            foreach (var child in element.VisualChildren)
            {
                Describe(child, indent + "  ", lines);
            }
        }

        /// <summary>The user leaves the app (Start button): the page is left, then Deactivated.</summary>
        public static void Deactivate()
        {
            AsUser(() =>
            {
                Frame.Leave();
                PhoneApplicationService.Current.RaiseDeactivated();
            });
        }

        /// <summary>The user returns: Activated, then the page is navigated to again (Back).</summary>
        public static void Activate(bool instancePreserved)
        {
            AsUser(() =>
            {
                PhoneApplicationService.Current.RaiseActivated(instancePreserved);
                Frame.Return();
            });
        }

        static List<Uri> tombstonedJournal;

        /// <summary>
        /// The OS ends the deactivated app's process: the app, its frame and pages are dropped;
        /// PhoneApplicationService.State, settings, isolated storage and the frame's journal stay.
        /// </summary>
        public static void Tombstone()
        {
            Ui(() =>
            {
                tombstonedJournal = Frame.Journal();
                Deployment.Current.Dispatcher.Clear();
                Application.Current = null;
                PhoneApplicationFrame.Root = null;
                PhoneApplicationService.Current = null;
            });
        }

        /// <summary>
        /// The user returns to a tombstoned app: a new application is created, Activated is raised
        /// (instance not preserved) and the page it showed is created again.
        /// </summary>
        public static Application Reactivate(Type applicationType)
        {
            return Ui(() =>
            {
                var app = (Application)Activator.CreateInstance(applicationType);
                AsUser(() =>
                {
                    PhoneApplicationService.Current.RaiseActivated(false);
                    Frame.Restore(tombstonedJournal);
                });
                return app;
            });
        }

        /// <summary>The app is closed (back out of the first page): Closing is raised.</summary>
        public static void Close()
        {
            AsUser(() => PhoneApplicationService.Current.RaiseClosing());
        }

        public static void Ui(Action action)
        {
            Deployment.Current.Dispatcher.Invoke<object>(() => { action(); return null; });
        }

        public static T Ui<T>(Func<T> f)
        {
            return Deployment.Current.Dispatcher.Invoke(f);
        }

        /// <summary>Runs code on the UI thread as an input event runs: what escapes is unhandled.</summary>
        static void AsUser(Action action)
        {
            Ui(() =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    Unhandled(ex);
                }
            });
        }

        /// <summary>Lets the UI thread run until nothing is queued or loading, or the time is up.</summary>
        public static bool RunUntilIdle(TimeSpan timeout)
        {
            var dispatcher = Deployment.Current.Dispatcher;
            DateTime end = DateTime.UtcNow + timeout;
            int quiet = 0;
            while (DateTime.UtcNow < end)
            {
                quiet = dispatcher.IsIdle ? quiet + 1 : 0;
                if (quiet >= 5)
                {
                    return true;
                }
                Thread.Sleep(20);
            }
            return false;
        }

        /// <summary>Lets the UI thread run until the condition (read on it) holds, or the time is up.</summary>
        public static bool WaitFor(Func<bool> condition, TimeSpan timeout)
        {
            DateTime end = DateTime.UtcNow + timeout;
            while (DateTime.UtcNow < end)
            {
                if (Ui(condition))
                {
                    return true;
                }
                Thread.Sleep(20);
            }
            return Ui(condition);
        }

        public static void Tap(UIElement element)
        {
            Tap(element, new Point());
        }

        /// <summary>A tap at a point relative to the element.</summary>
        public static void Tap(UIElement element, Point position)
        {
            AsUser(() =>
            {
                for (UIElement e = element; e != null; e = e.VisualParent)
                {
                    var list = e.VisualParent as ListBox;
                    if (e is ListBoxItem && list != null)
                    {
                        list.SelectedIndex = list.Containers.IndexOf(e);
                        break;
                    }
                }
                element.RaiseTap(position);
                GestureService.RaiseTap(element);
            });
        }

        /// <summary>The visual state a control was last taken to.</summary>
        public static string StateOf(Control control)
        {
            return Ui(() => control.VisualState);
        }

        /// <summary>The playback of the media element reaches its end.</summary>
        public static void EndMedia(MediaElement media)
        {
            AsUser(() => media.End());
        }

        /// <summary>The user shakes the phone: the accelerometer reports this reading.</summary>
        public static void Shake(float x, float y, float z)
        {
            Microsoft.Devices.Sensors.Accelerometer.Report(x, y, z);
        }

        public static void MouseDown(UIElement element)
        {
            AsUser(() => element.RaiseMouseLeftButtonDown());
        }

        /// <summary>A swipe across the element; a negative velocity is a swipe to the left.</summary>
        public static void Swipe(UIElement element, double velocityX)
        {
            AsUser(() => element.RaiseManipulation(velocityX));
        }

        public static void Click(ButtonBase button)
        {
            AsUser(() => button.RaiseClick());
        }

        public static void Click(ApplicationBarIconButton button)
        {
            AsUser(() => button.RaiseClick());
        }

        public static void Click(ApplicationBarMenuItem item)
        {
            AsUser(() => item.RaiseClick());
        }

        public static void Click(MenuItem item)
        {
            AsUser(() => item.RaiseClick());
        }

        public static void SetChecked(ToggleButton box, bool isChecked)
        {
            AsUser(() => box.UserSetChecked(isChecked));
        }

        public static void Type(TextBox box, string text)
        {
            AsUser(() => box.UserType(text));
        }

        public static void Key(UIElement element, Key key)
        {
            AsUser(() =>
            {
                element.RaiseKeyDown(key);
                element.RaiseKeyUp(key);
            });
        }

        public static void Select(Selector selector, int index)
        {
            AsUser(() => selector.SelectedIndex = index);
        }

        /// <summary>The user flicks the list (the scroll viewer at or below the element) to its end.</summary>
        public static void ScrollToEnd(UIElement element)
        {
            var viewer = Ui(() => element.SelfAndDescendants().OfType<ScrollViewer>().First());
            AsUser(() => viewer.ScrollToVerticalOffset(viewer.ScrollableHeight));
        }

        /// <summary>The hardware Back key.</summary>
        public static void Back()
        {
            AsUser(() => Frame.PressBack());
        }

        /// <summary>A tile with this address is on the Start screen, pinned in an earlier run.</summary>
        public static void PinTile(string uri)
        {
            ShellTile.Pin(new Uri(uri, UriKind.Relative));
        }

        /// <summary>Navigates the frame as a tile, a hub item or the OS does.</summary>
        public static void Navigate(string uri)
        {
            AsUser(() => Frame.Navigate(new Uri(uri, UriKind.Relative)));
        }

        /// <summary>The first element of type T named name below (or at) root, templates included.</summary>
        public static T Find<T>(UIElement root, Func<T, bool> match) where T : UIElement
        {
            return Ui(() => root.SelfAndDescendants().OfType<T>().FirstOrDefault(match));
        }
    }
}
