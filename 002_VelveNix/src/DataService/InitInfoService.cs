using System;
using VelveNix.Helper;
using VelveNix.Model;

namespace VelveNix.DataService
{
    /// <summary>
    /// Sends what the user submits to the content server.
    /// </summary>
    public class InitInfoService
    {
        /// <summary>
        /// The feedback travels in the URL's query (iface16); the result is true when the server
        /// answers respcode "0".
        /// </summary>
        public static void SubmitFeedBackInfo(Uri uri, Action<bool, Exception> complete)
        {
            CommonDataService.GetXmlData(uri, (doc, exception) =>
            {
                bool result = false;
                if (exception == null)
                {
                    try
                    {
                        result = XmlDataPraser.GetHeaderNode(doc).Element("respcode").Value == ResponseCode.Success;
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                    }
                }
                complete(result, exception);
            });
        }
    }
}
