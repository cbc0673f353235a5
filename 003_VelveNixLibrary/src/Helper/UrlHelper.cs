using System;

namespace VelveNix.Library.Helper
{
    /// <summary>
    /// Builds the content server's request URLs. Every URL starts with the server address, the
    /// interface name and the app key; a null did gives an empty did parameter.
    /// </summary>
    public static class UrlHelper
    {
        private const string ServerUrl = "http://iface.sylevo.com/api/";
        private const string ApiKey = "YOUR_API_KEY";

        /// <summary>
        /// The client version written into the play log and sent with the requests.
        /// </summary>
        public static string VersionInit = "2.1";

        /// <summary>
        /// Gives "…/api/{iface}?key=…&amp;did=…"; the caller appends its own parameters, version
        /// included.
        /// </summary>
        public static string MakeSimpleRequestUrl(string iface, string did)
        {
            return ServerUrl + iface + "?key=" + ApiKey + "&did=" + did;
        }

        /// <summary>
        /// param has no leading "&amp;", e.g. "category_id=1&amp;page_number=1".
        /// </summary>
        public static string MakeRequestUrl(string iface, string param, string did)
        {
            return MakeSimpleRequestUrl(iface, did) + "&" + param + "&version=" + VersionInit;
        }

        public static string MakeRankUrl(string iface, string param, string did, string netType)
        {
            return MakeRequestUrl(iface, param, did) + "&net_type=" + netType;
        }

        public static string MakeNextItemUrl(string param, string did, string netType)
        {
            return MakeRankUrl("next_item", param, did, netType);
        }

        public static string MakeRecommendUrl(string param, string did)
        {
            return MakeRequestUrl("recommend", param, did);
        }

        public static string MakeInitAppUrl(string netType)
        {
            return ServerUrl + "init?key=" + ApiKey + "&version=" + VersionInit + "&net_type=" + netType;
        }

        public static string MakeExitAppUrl()
        {
            return ServerUrl + "exit?key=" + ApiKey + "&version=" + VersionInit;
        }

        public static string MakeIface31Url()
        {
            return ServerUrl + "iface31?key=" + ApiKey + "&version=" + VersionInit;
        }

        /// <summary>
        /// Posted to with the body "device_token=…".
        /// </summary>
        public static string MakeCollectDeviceTokenUrl()
        {
            return ServerUrl + "device_token?key=" + ApiKey + "&version=" + VersionInit;
        }

        public static string MakeShareConfigUrl(string did)
        {
            return MakeSimpleRequestUrl("share_config", did) + "&version=" + VersionInit;
        }

        public static string MakeIface17Url(string did, string albumId, string netType)
        {
            return MakeSimpleRequestUrl("iface17", did) + "&album_id=" + albumId + "&version=" + VersionInit + "&net_type=" + netType;
        }
    }
}
