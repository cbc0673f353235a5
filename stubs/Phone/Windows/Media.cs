// Stand-in for Silverlight's media types (System.Windows.Media, .Imaging, .Animation): colours and
// brushes as plain values, images that only remember their source, storyboards that complete
// after their duration on the UI thread, and VisualTreeHelper over the stand-in's element tree.
// Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Markup;
using System.Windows.Threading;

namespace System.Windows
{
    public struct Duration
    {
        public Duration(TimeSpan timeSpan) : this()
        {
            TimeSpan = timeSpan;
        }

        public TimeSpan TimeSpan { get; private set; }
    }
}

namespace System.Windows.Media
{
    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return new Color { A = a, R = r, G = g, B = b };
        }

        internal static Color Parse(string text)
        {
            if (text.StartsWith("#"))
            {
                uint v = uint.Parse(text.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                if (text.Length <= 7)
                {
                    v |= 0xFF000000;
                }
                return FromArgb((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
            }
            // Only these five colour names are known and any other name throws; Silverlight's XAML
            // accepts the full list of named colours.
            switch (text.ToLowerInvariant())
            {
                case "transparent": return FromArgb(0, 255, 255, 255);
                case "white": return FromArgb(255, 255, 255, 255);
                case "black": return FromArgb(255, 0, 0, 0);
                case "red": return FromArgb(255, 255, 0, 0);
                case "gray": return FromArgb(255, 128, 128, 128);
                default: throw new XamlParseException("unknown colour " + text);
            }
        }
    }

    public abstract class Brush : DependencyObject
    {
    }

    [ContentProperty("Color")]
    public class SolidColorBrush : Brush
    {
        public SolidColorBrush() { }

        public SolidColorBrush(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }
    }

    public abstract class ImageSource : DependencyObject
    {
    }

    /// <summary>Raises Rendering on the UI thread about thirty times a second while anyone listens.</summary>
    public static class CompositionTarget
    {
        static EventHandler rendering;
        static DispatcherTimer frames;

        public static event EventHandler Rendering
        {
            add
            {
                rendering += value;
                if (frames == null)
                {
                    // Ticks every 33 ms on a DispatcherTimer rather than once per drawn frame, and
                    // the timer is not stopped when the last handler is removed; Silverlight
                    // raises Rendering once for each frame it renders.
                    frames = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(33) };
                    frames.Tick += (s, e) =>
                    {
                        if (rendering != null) rendering(null, EventArgs.Empty);
                    };
                    frames.Start();
                }
            }
            remove
            {
                rendering -= value;
            }
        }

        internal static void Reset()
        {
            rendering = null;
            frames = null;
        }
    }

    public static class VisualTreeHelper
    {
        public static int GetChildrenCount(DependencyObject reference)
        {
            var e = reference as UIElement;
            return e == null ? 0 : e.VisualChildren.Count();
        }

        public static DependencyObject GetChild(DependencyObject reference, int childIndex)
        {
            return ((UIElement)reference).VisualChildren.ElementAt(childIndex);
        }
    }
}

namespace System.Windows.Media.Imaging
{
    public abstract class BitmapSource : ImageSource
    {
        public int PixelWidth { get; protected set; }
        public int PixelHeight { get; protected set; }

        /// <summary>
        /// Reads nothing and leaves PixelWidth and PixelHeight unchanged; Silverlight decodes the
        /// stream into the bitmap and takes its size from the picture.
        /// </summary>
        public void SetSource(Stream streamSource)
        {
        }
    }

    public sealed class BitmapImage : BitmapSource
    {
        public BitmapImage() { }

        public BitmapImage(Uri uriSource)
        {
            UriSource = uriSource;
        }

        public Uri UriSource { get; set; }
    }

    /// <summary>Holds a blank picture of the given size; rendering an element into it draws nothing.</summary>
    public sealed class WriteableBitmap : BitmapSource
    {
        public WriteableBitmap(int pixelWidth, int pixelHeight)
        {
            PixelWidth = pixelWidth;
            PixelHeight = pixelHeight;
        }

        /// <summary>
        /// Gives a blank 1x1 picture whatever the element; Silverlight sizes the bitmap to the
        /// element and draws the element into it.
        /// </summary>
        public WriteableBitmap(UIElement element, Transform transform) : this(1, 1)
        {
        }

        public void Render(UIElement element, Transform transform)
        {
        }

        public void Invalidate()
        {
        }
    }

    public static class Extensions
    {
        /// <summary>Writes the (blank) picture as a JPEG stream holding no image data.</summary>
        public static void SaveJpeg(this WriteableBitmap bitmap, Stream targetStream, int targetWidth, int targetHeight, int orientation, int quality)
        {
            // The target size and quality are ignored; the real extension encodes the bitmap's
            // pixels scaled to the target size.
            targetStream.Write(new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 }, 0, 4);
        }
    }
}

namespace System.Windows.Media
{
    public abstract class Transform : DependencyObject
    {
    }
}

namespace System.Windows.Media.Animation
{
    public abstract class Timeline : DependencyObject
    {
        public Duration Duration { get; set; }

        public event EventHandler Completed;

        internal void RaiseCompleted()
        {
            if (Completed != null)
            {
                Completed(this, EventArgs.Empty);
            }
        }
    }

    [ContentProperty("Children")]
    public sealed class Storyboard : Timeline
    {
        readonly List<Timeline> children = new List<Timeline>();
        DispatcherTimer timer;

        public List<Timeline> Children
        {
            get { return children; }
        }

        /// <summary>Completes on the UI thread once its duration (or its longest child's) has passed.</summary>
        public void Begin()
        {
            Stop();
            TimeSpan length = new[] { Duration.TimeSpan }.Concat(children.Select(c => c.Duration.TimeSpan)).Max();
            timer = new DispatcherTimer { Interval = length };
            timer.Tick += (s, e) =>
            {
                Stop();
                RaiseCompleted();
            };
            timer.Start();
        }

        public void Stop()
        {
            if (timer != null)
            {
                timer.Stop();
                timer = null;
            }
        }
    }

    public class DoubleAnimation : Timeline
    {
    }
}

namespace System.Windows.Ink
{
    /// <summary>Ink strokes; the project imports the namespace and uses none of it.</summary>
    public sealed class StrokeCollection
    {
    }
}
