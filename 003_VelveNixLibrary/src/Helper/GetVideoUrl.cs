using System;
using System.Net;
using System.Xml.Linq;

namespace VelveNix.Library.Helper
{
    /// <summary>
    /// Resolves an episode's address into the stream URL to play or download. The episode address
    /// answers with the server's XML envelope, the stream URL in result/url.
    /// </summary>
    public class GetVideoUrl
    {
        /// <summary>
        /// done receives the stream URL, or a null URL and the error. cdnInfo is always null and
        /// isOversea always false. The callback is passed along as the request's user state, so
        /// one instance can resolve several addresses at once.
        /// </summary>
        public void GetUrl(string episodeUrl, Action<string, string, bool, Exception> done)
        {
            WebClient wc = new WebClient();
            wc.OpenReadCompleted += new OpenReadCompletedEventHandler(client_OpenReadCompleted);
            wc.OpenReadAsync(new Uri(episodeUrl), done);
        }

        private void client_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            Action<string, string, bool, Exception> done = (Action<string, string, bool, Exception>)e.UserState;
            string url = null;
            Exception error = null;
            try
            {
                if (e.Error != null)
                {
                    error = e.Error;
                }
                else
                {
                    XDocument doc = XDocument.Load(e.Result);
                    string respcode = doc.Element("response").Element("header").Element("respcode").Value;
                    if (respcode == "0")
                    {
                        url = doc.Element("response").Element("result").Element("url").Value;
                    }
                    else
                    {
                        error = new Exception("respcode " + respcode);
                    }
                }
            }
            catch (Exception ex)
            {
                error = ex;
            }
            // Called outside the try, so an exception thrown by the callback is not reported to
            // it a second time.
            done(url, null, false, error);
        }
    }
}
