// Stand-in for Microsoft.Phone.Notification (the push service): plain; Open() gives the channel a
// URI and raises ChannelUriUpdated; no notification ever arrives.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;

namespace Microsoft.Phone.Notification
{
    public class NotificationChannelUriEventArgs : EventArgs
    {
        public Uri ChannelUri { get; internal set; }
    }

    public class NotificationChannelErrorEventArgs : EventArgs
    {
        public string Message { get; internal set; }
    }

    public class HttpNotificationEventArgs : EventArgs
    {
    }

    public class NotificationEventArgs : EventArgs
    {
        public IDictionary<string, string> Collection { get; internal set; }
    }

    public class HttpNotificationChannel : IDisposable
    {
        static readonly Dictionary<string, HttpNotificationChannel> open = new Dictionary<string, HttpNotificationChannel>();
        readonly string channelName;

        /// <summary>
        /// This stub ignores serviceName. On the phone it names the authenticated web service that
        /// the channel is tied to.
        /// </summary>
        public HttpNotificationChannel(string channelName, string serviceName)
        {
            this.channelName = channelName;
        }

        public Uri ChannelUri { get; private set; }
        public bool IsShellToastBound { get; private set; }
        public bool IsShellTileBound { get; private set; }

        public event EventHandler<NotificationChannelUriEventArgs> ChannelUriUpdated;
        public event EventHandler<HttpNotificationEventArgs> HttpNotificationReceived;
        public event EventHandler<NotificationChannelErrorEventArgs> ErrorOccurred;
        public event EventHandler<NotificationEventArgs> ShellToastNotificationReceived;

        public static HttpNotificationChannel Find(string channelName)
        {
            HttpNotificationChannel channel;
            lock (open) { return open.TryGetValue(channelName, out channel) ? channel : null; }
        }

        public void Open()
        {
            lock (open) { open[channelName] = this; }
            ChannelUri = new Uri("http://push.example/channel/" + Guid.NewGuid().ToString("N"));
            var uri = ChannelUri;
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                if (ChannelUriUpdated != null)
                {
                    ChannelUriUpdated(this, new NotificationChannelUriEventArgs { ChannelUri = uri });
                }
            });
        }

        public void BindToShellToast()
        {
            if (IsShellToastBound) throw new InvalidOperationException("already bound");
            IsShellToastBound = true;
        }

        /// <summary>
        /// This stub ignores baseUri. On the phone it lists the remote addresses from which tile
        /// images may be loaded.
        /// </summary>
        public void BindToShellTile(Collection<Uri> baseUri)
        {
            if (IsShellTileBound) throw new InvalidOperationException("already bound");
            IsShellTileBound = true;
        }

        public void Dispose()
        {
        }

        internal static void Reset()
        {
            lock (open) { open.Clear(); }
        }
    }
}
