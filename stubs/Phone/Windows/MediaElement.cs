// Stand-in for Silverlight's MediaElement, a device: plain. Opening a source checks that it can be
// read (an http address is requested through the proxy setting, a stream is taken as it is), then
// MediaOpened is raised and, with AutoPlay or Play(), playback runs: Position advances with the
// clock over a fixed stand-in duration. A test may end the playback (MediaEnded).
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Media;

namespace System.Windows.Media
{
    public enum MediaElementState { Closed, Opening, Buffering, Playing, Paused, Stopped, Individualizing, AcquiringLicense }
}

namespace System.Windows.Controls
{
    public sealed class MediaElement : FrameworkElement
    {
        /// <summary>Every source plays for this long on the stand-in.</summary>
        internal static readonly TimeSpan StandInDuration = TimeSpan.FromMinutes(45);

        Uri source;
        TimeSpan position;
        readonly Stopwatch playing = new Stopwatch();
        bool opened;
        int generation;

        public bool AutoPlay { get; set; } = true;
        /// <summary>
        /// True for any source once it has opened; Silverlight reports whether the opened media
        /// itself allows seeking.
        /// </summary>
        public bool CanSeek { get { return opened; } }
        public Duration NaturalDuration { get { return new Duration(opened ? StandInDuration : TimeSpan.Zero); } }
        public MediaElementState CurrentState { get; private set; }

        public Uri Source
        {
            get { return source; }
            set
            {
                source = value;
                Open(value, null);
            }
        }

        public TimeSpan Position
        {
            get
            {
                var now = position + playing.Elapsed;
                return now > NaturalDuration.TimeSpan ? NaturalDuration.TimeSpan : now;
            }
            set
            {
                position = value;
                if (playing.IsRunning) playing.Restart();
            }
        }

        public event RoutedEventHandler MediaOpened;
        public event RoutedEventHandler MediaEnded;
        public event EventHandler<ExceptionRoutedEventArgs> MediaFailed;
        public event RoutedEventHandler CurrentStateChanged;

        public void SetSource(Stream stream)
        {
            source = null;
            Open(null, stream);
        }

        public void Play()
        {
            if (!opened)
            {
                return;
            }
            playing.Start();
            SetState(MediaElementState.Playing);
        }

        public void Pause()
        {
            Freeze();
            SetState(MediaElementState.Paused);
        }

        public void Stop()
        {
            Freeze();
            position = TimeSpan.Zero;
            SetState(MediaElementState.Stopped);
        }

        void Freeze()
        {
            position = Position;
            playing.Reset();
        }

        void SetState(MediaElementState state)
        {
            if (CurrentState == state)
            {
                return;
            }
            CurrentState = state;
            if (CurrentStateChanged != null)
            {
                CurrentStateChanged(this, new RoutedEventArgs { OriginalSource = this });
            }
        }

        /// <summary>Opens the source off the UI thread, then reports on it, as the phone's media stack does.</summary>
        void Open(Uri uri, Stream stream)
        {
            int mine = ++generation;
            opened = false;
            playing.Reset();
            position = TimeSpan.Zero;
            if (uri == null && stream == null)
            {
                SetState(MediaElementState.Closed);
                return;
            }
            SetState(MediaElementState.Opening);
            var dispatcher = Deployment.Current.Dispatcher;
            ThreadPool.QueueUserWorkItem(_ =>
            {
                Exception error = null;
                try
                {
                    if (uri != null)
                    {
                        var request = (HttpWebRequest)WebRequest.Create(uri);
                        using (var response = request.GetResponse())
                        using (var body = response.GetResponseStream())
                        {
                            body.ReadByte();
                        }
                    }
                    else if (!stream.CanRead)
                    {
                        throw new IOException("the stream cannot be read");
                    }
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                dispatcher.BeginInvoke(() =>
                {
                    if (mine != generation)
                    {
                        return;
                    }
                    if (error != null)
                    {
                        SetState(MediaElementState.Closed);
                        if (MediaFailed != null) MediaFailed(this, new ExceptionRoutedEventArgs(error));
                        return;
                    }
                    opened = true;
                    if (MediaOpened != null) MediaOpened(this, new RoutedEventArgs { OriginalSource = this });
                    if (AutoPlay) Play();
                    else SetState(MediaElementState.Paused);
                });
            });
        }

        /// <summary>The playback reaches its end.</summary>
        internal void End()
        {
            Freeze();
            position = NaturalDuration.TimeSpan;
            SetState(MediaElementState.Paused);
            if (MediaEnded != null) MediaEnded(this, new RoutedEventArgs { OriginalSource = this });
        }
    }
}

namespace System.Windows
{
    public class ExceptionRoutedEventArgs : RoutedEventArgs
    {
        internal ExceptionRoutedEventArgs(Exception error)
        {
            ErrorException = error;
        }

        public Exception ErrorException { get; private set; }
    }
}
