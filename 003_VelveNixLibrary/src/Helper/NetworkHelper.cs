/*
 * Reports the phone's current network connection as one of the string constants below, and turns
 * those strings into integer codes. One overload of GetNetWorkType answers synchronously. The
 * other checks availability on the calling thread, looks up the interface type on a thread-pool
 * worker and hands the result to a callback. Both overloads write the shared static fields
 * networkIsAvailable and _currentNetworkType, and any exception while checking is reported as
 * NONET.
 */
using System;
using Microsoft.Phone.Net.NetworkInformation;
using System.Net.NetworkInformation;
using System.Windows;
using System.Threading;
using Microsoft.Phone.Controls;

namespace VelveNix.Library.Helper
{
    public static class NetworkHelper
    {
        /// <summary>
        /// Last availability result seen by either GetNetWorkType overload; it is overwritten on
        /// every call.
        /// </summary>
        private static Boolean networkIsAvailable;

        public static readonly string WiFi = "WiFi";
        public static readonly string GSM = "GSM";
        public static readonly string CDMA = "CDMA";
        public static readonly string CDMA2000 = "CDMA2000";
        public static readonly string WCDMA = "WCDMA";
        public static readonly string ETHERNET = "ETHERNET";
        public static readonly string NONET = "NONET";
        public static readonly string OTHER = "OTHER";
        public static readonly string Remind_EveryTime = "EveryTime";
        public static readonly string Remind_Never = "Never";
        public static readonly string Remind_Once = "Once";

        private static NetworkInterfaceType _currentNetworkType;


        /// <summary>
        /// Returns NONET when the network is unavailable, when the interface type is None or has no
        /// case here, or when the lookup throws. It never returns null or an empty string.
        /// </summary>
        public static string GetNetWorkType()
        {
            string nettype = string.Empty;

            try
            {
                networkIsAvailable = System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
                // The interface type is read even when no network is available, but it is only
                // mapped to a string when networkIsAvailable is true.
                _currentNetworkType = Microsoft.Phone.Net.NetworkInformation.NetworkInterface.NetworkInterfaceType;
                if (networkIsAvailable)
                {
                    switch (_currentNetworkType)
                    {
                        case NetworkInterfaceType.Ethernet: nettype = ETHERNET; break;
                        case NetworkInterfaceType.None: nettype = NONET; break;
                        case NetworkInterfaceType.Other: nettype = OTHER; break;
                        case NetworkInterfaceType.Wireless80211: nettype = WiFi; break;
                        case NetworkInterfaceType.MobileBroadbandGsm: nettype = GSM; break;
                        case NetworkInterfaceType.MobileBroadbandCdma: nettype = CDMA; break;
                        // Interface types with no case of their own, such as other mobile
                        // broadband kinds, fall back to NONET.
                        default: nettype = NONET; break;
                    }
                }
                else
                {
                    nettype = NONET;
                }
            }
            catch
            {
                nettype = NONET;
            }
            return nettype;
        }

        /// <summary>
        /// The result goes to networkChecked as the sender argument, a string, with
        /// EventArgs.Empty. When a network is available the callback runs on a thread-pool thread,
        /// so a handler that touches the UI has to marshal to the dispatcher. Otherwise it runs
        /// synchronously on the caller's thread before this method returns.
        /// </summary>
        public static void GetNetWorkType(this PhoneApplicationPage page, EventHandler networkChecked)
        {
            try
            {

                networkIsAvailable = System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
                string nettype = string.Empty;
                if (networkIsAvailable)
                {
                    // The interface type is looked up off the calling thread. nettype is captured
                    // by the lambda and set there before the callback is raised.
                    ThreadPool.QueueUserWorkItem(o =>
                    {
                        try
                        {
                            _currentNetworkType = Microsoft.Phone.Net.NetworkInformation.NetworkInterface.NetworkInterfaceType;
                            switch (_currentNetworkType)
                            {
                                case NetworkInterfaceType.Ethernet: nettype = ETHERNET; break;
                                case NetworkInterfaceType.Other: nettype = OTHER; break;
                                case NetworkInterfaceType.Wireless80211: nettype = WiFi; break;
                                case NetworkInterfaceType.MobileBroadbandGsm: nettype = GSM; break;
                                case NetworkInterfaceType.MobileBroadbandCdma: nettype = CDMA; break;
                                // NetworkInterfaceType.None has no case here and reaches this
                                // default, so it also yields NONET.
                                default: nettype = NONET; break;
                            }
                        }
                        catch
                        {
                            nettype = NONET;
                        }
                        networkChecked(nettype,EventArgs.Empty);
                    });
                }
                else
                {
                    // With no network, the callback fires at once and the thread pool is not used.
                    networkChecked(NONET,EventArgs.Empty);
                }
            }
            catch
            {
                networkChecked(NONET, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The comparison is an ordinal, case-sensitive string equality. For example, "WiFi" gives
        /// 1 and "ETHERNET" gives 8, while "GSM", "NONET", "CDMA", "wifi" or null all give 4.
        /// </summary>
        public static int GetNetWorkTypeNumber(string networkType)
        {
            int type = 4;//默认使用GSM
            if (networkType == GSM)
            {
                type = 4;
            }
            else if (networkType == WiFi)
            {
                type = 1;
            }
            else if (networkType == ETHERNET)
            {
                type = 8;
            }
            else
            {
                type = 4;
            }
            return type;
        }
    }
}
