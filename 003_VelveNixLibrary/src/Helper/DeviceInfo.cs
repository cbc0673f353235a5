/*
 * Reads device and app details from the phone's extended-property stores and the runtime OS
 * version, each returned as a string by a static method, alongside a settable static user-agent
 * string. The Get methods share no state, need no call order and query the platform on every call
 * instead of caching.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Info;

namespace VelveNix.Library.Helper
{
    public class DeviceInfo
    {
        /// <summary>
        /// Holds whatever was last assigned to UserAgent; nothing in this class sets it, so it
        /// stays null until a caller does.
        /// </summary>
        private static string _UserAgent;
        public static string UserAgent 
        {
            get
            {
                return _UserAgent;  
            }
            set
            {
                _UserAgent = value;
            }
        }

        //获取设备用户ID
        public static string GetUserID()
        {
            object userID;
            string temp = "";
            // When the ANID entry is missing, temp is still "", so the caller gets an empty string
            // in that case as well as for a null value.
            if (UserExtendedProperties.TryGetValue("ANID", out userID))
            {
                if (null == userID)
                {
                    return string.Empty;
                }
                temp = userID as string;
                // Keeps 32 characters starting at index 2, so the stored text must be at least 34
                // characters long or Substring throws ArgumentOutOfRangeException.
                temp = temp.Substring(2, 32);
            }
            return temp;
        }

        //返回设备平台标示
        public static string GetPlatform()
        {
            // Yields the name of the PlatformID enum member, not its number.
            return Environment.OSVersion.Platform.ToString();
        }

        //返回设备OS版本
        public static string GetOSVersion()
        {
            // Version.ToString prints only the defined components, separated by dots.
            return Environment.OSVersion.Version.ToString();
        }

        //返回设备唯一標識
        public static string GetDeviceUniqueId()
        {
            byte[] DeviceUniqueIdBytes = DeviceExtendedProperties.GetValue("DeviceUniqueId") as byte[];
            string temp = "";
            string DeviceUniqueId = "";

            // Each byte becomes its decimal text left-padded with zeros to three digits, so the
            // result has three characters per byte: bytes 7, 42 and 255 give "007042255".
            foreach (byte deBytes in DeviceUniqueIdBytes)
            {
                temp = deBytes.ToString();

                if (1 == temp.Length)
                {
                    temp = "00" + temp;
                }
                else if (2 == temp.Length)
                {
                    temp = "0" + temp;
                }

                DeviceUniqueId += temp;
            }

            return DeviceUniqueId;
        }

        //返回设备制造商
        public static string GetDeviceManufacturer()
        {
            // This and the following getters each read one named extended property and convert it
            // with ToString, so numeric values such as memory counts reach the caller as text.
            return DeviceExtendedProperties.GetValue("DeviceManufacturer").ToString();
        }

        //返回当前APP应用程序内存使用情况
        public static string GetApplicationCurrentMemoryUsage()
        {
            return DeviceExtendedProperties.GetValue("ApplicationCurrentMemoryUsage").ToString();
        }

        //返回设备名称
        public static string GetDeviceName()
        {
            return DeviceExtendedProperties.GetValue("DeviceName").ToString();
        }

        //返回设备Firmware版本
        public static string GetDeviceFirmwareVersion()
        {
            return DeviceExtendedProperties.GetValue("DeviceFirmwareVersion").ToString();
        }

        //返回设备硬件版本
        public static string GetDeviceHardwareVersion()
        {
            return DeviceExtendedProperties.GetValue("DeviceHardwareVersion").ToString();
        }

        //返回设备总内存
        public static string GetDeviceTotalMemory()
        {
            return DeviceExtendedProperties.GetValue("DeviceTotalMemory").ToString();
        }

        //返回当前APP应用程序内存使用峰值
        public static string GetApplicationPeakMemoryUsage()
        {
            return DeviceExtendedProperties.GetValue("ApplicationPeakMemoryUsage").ToString();
        }

    }
}
