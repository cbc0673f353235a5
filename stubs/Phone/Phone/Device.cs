// Stand-in for the phone's device and network information (Microsoft.Phone.Info,
// Microsoft.Phone.Net.NetworkInformation) and for IsolatedStorageSettings (System.IO.IsolatedStorage
// on the phone; .NET has the store but not the settings). The device reports fixed stand-in values;
// the network type is the emulator's (WiFi unless a test sets another); settings keep their values
// for the process.
using System;
using System.Collections.Generic;
using PhoneStandIn;

namespace Microsoft.Phone.Info
{
    public static class DeviceExtendedProperties
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>
        {
            { "DeviceUniqueId", new byte[] { 7, 42, 255, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17 } },
            { "DeviceManufacturer", "StandIn" },
            { "DeviceName", "Phone" },
            { "DeviceFirmwareVersion", "2175.2" },
            { "DeviceHardwareVersion", "1.0" },
            { "DeviceTotalMemory", 536870912L },
        };

        public static object GetValue(string propertyName)
        {
            if (propertyName == "DeviceUniqueId")
            {
                Emulator.Demand("ID_CAP_IDENTITY_DEVICE");
            }
            switch (propertyName)
            {
                case "ApplicationCurrentMemoryUsage":
                case "ApplicationPeakMemoryUsage":
                    return GC.GetTotalMemory(false);
            }
            object value;
            return values.TryGetValue(propertyName, out value) ? value : null;
        }

        public static bool TryGetValue(string propertyName, out object propertyValue)
        {
            propertyValue = GetValue(propertyName);
            return propertyValue != null;
        }
    }

    public static class UserExtendedProperties
    {
        public static bool TryGetValue(string propertyName, out object propertyValue)
        {
            Emulator.Demand("ID_CAP_IDENTITY_USER");
            propertyValue = propertyName == "ANID" ? "A=0123456789ABCDEF0123456789ABCDEF&E=000&W=1" : null;
            return propertyValue != null;
        }

        public static object GetValue(string propertyName)
        {
            object value;
            TryGetValue(propertyName, out value);
            return value;
        }
    }
}

namespace Microsoft.Phone.Net.NetworkInformation
{
    public enum NetworkInterfaceType
    {
        None = 0,
        Ethernet = 6,
        Wireless80211 = 71,
        MobileBroadbandGsm = 145,
        MobileBroadbandCdma = 146,
        Other = 1,
    }

    public class NetworkInterface
    {
        public static NetworkInterfaceType NetworkInterfaceType
        {
            get { return Emulator.NetworkType; }
        }
    }
}

namespace System.IO.IsolatedStorage
{
    public sealed class IsolatedStorageSettings
    {
        static readonly IsolatedStorageSettings applicationSettings = new IsolatedStorageSettings();
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static IsolatedStorageSettings ApplicationSettings
        {
            get { return applicationSettings; }
        }

        public object this[string key]
        {
            get { lock (values) { return values[key]; } }
            set { lock (values) { values[key] = value; } }
        }

        public bool Contains(string key)
        {
            lock (values) { return values.ContainsKey(key); }
        }

        public bool Remove(string key)
        {
            lock (values) { return values.Remove(key); }
        }

        public void Add(string key, object value)
        {
            lock (values) { values.Add(key, value); }
        }

        /// <summary>An absent key gives false and default(T); a value of another type throws.</summary>
        public bool TryGetValue<T>(string key, out T value)
        {
            lock (values)
            {
                object stored;
                if (values.TryGetValue(key, out stored))
                {
                    value = (T)stored;
                    return true;
                }
            }
            value = default(T);
            return false;
        }

        /// <summary>
        /// Save writes nothing in this stub, so the values last only as long as the process. On the
        /// phone, Save writes the settings to the app's isolated storage, so they are still there
        /// on the next run.
        /// </summary>
        public void Save()
        {
        }

        internal void Clear()
        {
            lock (values) { values.Clear(); }
        }
    }
}
