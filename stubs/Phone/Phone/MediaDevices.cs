// Stand-in for the phone's media hub and sensors (Microsoft.Devices, Microsoft.Devices.Sensors)
// and the XNA bits they use (Microsoft.Xna.Framework): the hub writes its items to the emulator's
// output; the accelerometer is a device that reports only what the emulator shakes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using PhoneStandIn;

namespace Microsoft.Xna.Framework
{
    public struct Vector3
    {
        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public float X;
        public float Y;
        public float Z;
    }
}

namespace Microsoft.Xna.Framework.Media
{
    /// <summary>The XNA media player; the project imports the namespace and uses none of it.</summary>
    public static class MediaPlayer
    {
    }
}

namespace Microsoft.Devices
{
    public class MediaHistoryItem
    {
        readonly Dictionary<string, string> playerContext = new Dictionary<string, string>();

        public string Source { get; set; }
        public string Title { get; set; }
        public Stream ImageStream { get; set; }

        public IDictionary<string, string> PlayerContext
        {
            get { return playerContext; }
        }
    }

    public sealed class MediaHistory
    {
        static readonly MediaHistory instance = new MediaHistory();

        public static MediaHistory Instance
        {
            get { return instance; }
        }

        public void WriteRecentPlay(MediaHistoryItem item)
        {
            Emulator.Show("MediaHub", "recent play " + item.Title + " " + string.Join(",", item.PlayerContext));
        }

        public void WriteAcquiredItem(MediaHistoryItem item)
        {
            Emulator.Show("MediaHub", "new item " + item.Title + " " + string.Join(",", item.PlayerContext));
        }
    }
}

namespace Microsoft.Devices.Sensors
{
    public class SensorReadingEventArgs<T> : EventArgs
    {
        public T SensorReading { get; internal set; }
    }

    public struct AccelerometerReading
    {
        public Microsoft.Xna.Framework.Vector3 Acceleration { get; internal set; }
        public DateTimeOffset Timestamp { get; internal set; }
    }

    public sealed class Accelerometer : IDisposable
    {
        static readonly List<Accelerometer> started = new List<Accelerometer>();

        /// <summary>
        /// This is always true in this stub. On the phone it reports whether the device has an
        /// accelerometer.
        /// </summary>
        public static bool IsSupported
        {
            get { return true; }
        }

        /// <summary>
        /// The stub stores this value but never reads it, because readings arrive only when the
        /// emulator reports one. On the phone it sets how often the sensor raises
        /// CurrentValueChanged.
        /// </summary>
        public TimeSpan TimeBetweenUpdates { get; set; }

        public event EventHandler<SensorReadingEventArgs<AccelerometerReading>> CurrentValueChanged;

        public void Start()
        {
            lock (started) { if (!started.Contains(this)) started.Add(this); }
        }

        public void Stop()
        {
            lock (started) { started.Remove(this); }
        }

        public void Dispose()
        {
            Stop();
        }

        internal static void Reset()
        {
            lock (started) { started.Clear(); }
        }

        /// <summary>A reading reaches every started sensor on a sensor thread, as on the phone.</summary>
        internal static void Report(float x, float y, float z)
        {
            List<Accelerometer> now;
            lock (started) { now = new List<Accelerometer>(started); }
            var reading = new AccelerometerReading { Acceleration = new Microsoft.Xna.Framework.Vector3(x, y, z), Timestamp = DateTimeOffset.Now };
            foreach (var a in now)
            {
                var handler = a.CurrentValueChanged;
                if (handler != null)
                {
                    var sender = a;
                    ThreadPool.QueueUserWorkItem(_ => handler(sender, new SensorReadingEventArgs<AccelerometerReading> { SensorReading = reading }));
                }
            }
        }
    }
}
