/*
 * Refreshes the app's pinned secondary tiles from a background periodic task. Each run scans the
 * active tiles and sorts those whose navigation URI contains "FromDetail" or "FromChannel" into
 * two lists, each entry keyed by an id parsed from the URI. It then starts one asynchronous HTTP
 * GET per entry against two XML endpoints. Each response callback parses the XML, copies the new
 * episode count, or image and title, onto matching entries and rewrites the tiles whose URI
 * matches. The shared pending counter starts at one and is raised before each request, so
 * whichever of the callbacks or the scan finishes last calls NotifyComplete.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Windows;
using Microsoft.Phone.Scheduler;
using Microsoft.Phone.Shell;

namespace LiveTilesTaskAgent
{
    /// <summary>
    /// Background agent that the phone scheduler creates and invokes; its two lists and the counter
    /// are instance state shared between OnInvoke's thread and the web response callbacks.
    /// </summary>
    public class ScheduledAgent : ScheduledTaskAgent
    {
        /// <summary>
        /// Static so the handler subscription in the constructor happens once per process, however
        /// many agent instances are built; volatile so every thread reads the current value.
        /// </summary>
        private static volatile bool _classInitialized;

        //详情页动态磁贴地址集合
        private List<DetailUrlList> detailUrlList;
        //首页针对轮子磁贴地址集合
        private List<ChannelUrlList> channelUrlList;
        //尚未返回的请求数（另加一个，直到请求都已发出）
        private int pending;

        /// <remarks>
        /// ScheduledAgent constructor, initializes the UnhandledException handler
        /// </remarks>
        public ScheduledAgent()
        {
            detailUrlList = new List<DetailUrlList>();
            channelUrlList = new List<ChannelUrlList>();

            if (!_classInitialized)
            {
                _classInitialized = true;
                // Subscribe to the managed exception handler
                Deployment.Current.Dispatcher.BeginInvoke(delegate
                {
                    // The subscription is posted to the dispatcher rather than made inline, so it
                    // runs later on the dispatcher's thread.
                    Application.Current.UnhandledException += ScheduledAgent_UnhandledException;
                });
            }
        }

        /// Code to execute on Unhandled Exceptions
        private void ScheduledAgent_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // Only breaks into an attached debugger; e.Handled is left untouched.
            if (Debugger.IsAttached)
            {
                // An unhandled exception has occurred; break into the debugger
                Debugger.Break();
            }
        }

        /// <summary>
        /// Agent that runs a scheduled task
        /// </summary>
        /// <param name="task">
        /// The invoked task
        /// </param>
        /// <remarks>
        /// This method is called when a periodic or resource intensive task is invoked
        /// </remarks>
        protected override void OnInvoke(ScheduledTask task)
        {
            // Only periodic tasks refresh tiles; any other task kind returns without doing work.
            if (task is PeriodicTask)
            {
                GetSecTiles();
            }
        }

        /// <summary>
        /// 获取所有详情页面的磁贴将参数装换为DetailUrlList
        /// </summary>
        private void GetSecTiles()
        {
            // Clearing stops entries left from an earlier invocation on the same instance from
            // producing duplicate requests.
            if (detailUrlList != null) { detailUrlList.Clear(); }
            if (channelUrlList != null) { channelUrlList.Clear(); }

            foreach (ShellTile activeTile in ShellTile.ActiveTiles)
            {
                // The two marker tests are independent, so a tile whose URI contains both markers
                // lands in both lists.
                if (activeTile.NavigationUri.ToString().Contains("FromDetail"))
                {
                    // The id is the text after a fixed 43-character prefix, up to the first
                    // underscore: a remainder "123_x" gives "123". With no underscore the whole
                    // remainder is the id, and a URI shorter than 43 characters makes Substring
                    // throw out of OnInvoke.
                    string underlineStr = activeTile.NavigationUri.ToString().Substring(43);
                    string id = underlineStr.Split('_').First();
                    DetailUrlList list = new DetailUrlList();

                    list.albumid = id;
                    list.count = 0;
                    list.navigationuri = activeTile.NavigationUri;
                    detailUrlList.Add(list);
                }

                if (activeTile.NavigationUri.ToString().Contains("FromChannel"))
                {
                    // Same parsing as the detail case but with a 39-character prefix; title and
                    // image stay empty until a response fills them.
                    string underlineStr = activeTile.NavigationUri.ToString().Substring(39);
                    string id = underlineStr.Split('_').First();
                    ChannelUrlList list = new ChannelUrlList();

                    list.categoryid = id;
                    list.imgurl = "";
                    list.title = "";
                    list.navigationuri = activeTile.NavigationUri;
                    channelUrlList.Add(list);
                }
            }

            // Both calls only start requests and return at once. Tiles are updated later, on the
            // response callbacks, and the last request to end (or this method, when none was made)
            // signals completion.
            pending = 1;
            // Worked count: two detail tiles and one channel tile raise pending from 1 to 4, and
            // the three callbacks plus the RequestEnded call below bring it to 0 in whatever order
            // they run.
            SetIface3Url();
            SetIface10Url();
            RequestEnded();
        }

        /// <summary>
        /// 请求结束，全部结束后通知完成
        /// </summary>
        private void RequestEnded()
        {
            // Interlocked keeps the decrement atomic, because callbacks may run on other threads
            // at the same time as each other and as GetSecTiles.
            if (System.Threading.Interlocked.Decrement(ref pending) == 0)
            {
                NotifyComplete();
            }
        }

        /// <summary>
        /// 获取专辑最新更新
        /// </summary>
        private void UpdateAlbumTiles(Uri navigationuri, int count)
        {
            //跟新磁贴
            foreach (ShellTile activeTile in ShellTile.ActiveTiles)
            {
                // Uri equality decides the match, so every active tile whose URI equals the stored
                // one is updated, not just the first.
                if (activeTile.NavigationUri == navigationuri)
                {
                    // Only Count is set, so the tile's other properties keep their current values.
                    StandardTileData newTile = new StandardTileData
                    {
                        Count = count
                    };
                    activeTile.Update(newTile);
                }
            }
        }

        /// <summary>
        /// 获取推荐小图标更新
        /// </summary>
        private void UpdateListTiles(Uri navigationuri, string imgurl, string title)
        {
            //跟新磁贴
            foreach (ShellTile activeTile in ShellTile.ActiveTiles)
            {
                if (activeTile.NavigationUri == navigationuri)
                {
                    // new Uri(imgurl) throws for text that is not an absolute URI. The exception
                    // reaches the calling callback's catch, so this tile is left unchanged.
                    StandardTileData newTile = new StandardTileData
                    {
                        BackTitle = title,
                        BackBackgroundImage = new Uri(imgurl)
                    };
                    activeTile.Update(newTile);
                }
            }
        }

        /// <summary>
        /// 设置url
        /// </summary>
        private void SetIface3Url()
        {
            // With no network no requests are made.
            bool IsNetworkAvailable = NetworkInterface.GetIsNetworkAvailable();

            if (IsNetworkAvailable)
            {
                // ToList iterates a copy of the list, but each item still refers to the shared
                // entry objects.
                detailUrlList.ToList().ForEach(item =>
                    {
                        string url = "http://iface.sylevo.com/api/iface3?key=YOUR_API_KEY&album_id=" + item.albumid + "&version=2.1&all_episode=-1";

                        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                        RequestState state = new RequestState();
                        state.AsyncRequest = request;
                        // The counter is raised before BeginGetResponse so that a callback
                        // finishing at once cannot drive it to zero before this request is
                        // counted.
                        System.Threading.Interlocked.Increment(ref pending);
                        request.BeginGetResponse(new AsyncCallback(GetIface3Data), state);
                    });
            }
        }

        private void SetIface10Url()
        {
            bool IsNetworkAvailable = NetworkInterface.GetIsNetworkAvailable();

            if (IsNetworkAvailable)
            {
                channelUrlList.ToList().ForEach(item =>
                    {
                        // The query asks for a single result on the first page, so the response is
                        // read as carrying one album element.
                        string url = "http://iface.sylevo.com/api/iface10?key=YOUR_API_KEY&category_id=" + item.categoryid + "&page_number=1&page_size=1&sort=5&all_episode=-1";

                        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                        RequestState state = new RequestState();
                        state.AsyncRequest = request;
                        System.Threading.Interlocked.Increment(ref pending);
                        request.BeginGetResponse(new AsyncCallback(GetIface10Data), state);
                    });
            }
        }

        //获取专辑
        private void GetIface3Data(IAsyncResult asyncResult)
        {
            try
            {
                RequestState state = (RequestState)asyncResult.AsyncState;
                HttpWebRequest request = state.AsyncRequest;
                // EndGetResponse throws on network failures and HTTP error statuses. The empty
                // catch absorbs that, and finally still counts the request as ended.
                state.AsyncResponse = (HttpWebResponse)request.EndGetResponse(asyncResult);

                using (Stream stream = state.AsyncResponse.GetResponseStream())
                {
                    XmlReader reader = XmlReader.Create(stream);
                    XDocument xml = XDocument.Load(reader);

                    // A missing element anywhere in this path makes Element return null and the
                    // chained call throw, which the catch absorbs. A respcode other than "0"
                    // leaves the tiles untouched.
                    if (xml.Element("response").Element("header").Element("respcode").Value == "0")
                    {
                        string albumid = xml.Element("response").Element("result").Element("album").Element("album_id").Value;
                        string count = xml.Element("response").Element("result").Element("album").Element("episode_count").Value;

                        // Matching uses the album id echoed in the response, not the request that
                        // produced it, so every entry with that id is updated.
                        detailUrlList.ToList().ForEach(item =>
                            {
                                if (item.albumid == albumid)
                                {
                                    // Convert.ToInt32 throws on non-numeric text, which ends the
                                    // ForEach and skips this and any later matches.
                                    item.count = Convert.ToInt32(count);
                                    UpdateAlbumTiles(item.navigationuri, item.count);
                                }
                            });                       
                    }                    
                }
            }
            catch
            {
            }
            finally
            {
                // Runs on success, failure or bad XML alike, so each increment made before
                // BeginGetResponse is matched by exactly one decrement.
                RequestEnded();
            }
        }

        //获取最新推荐小图标
        private void GetIface10Data(IAsyncResult asyncResult)
        {
            try
            {
                RequestState state = (RequestState)asyncResult.AsyncState;
                HttpWebRequest request = state.AsyncRequest;
                state.AsyncResponse = (HttpWebResponse)request.EndGetResponse(asyncResult);

                using (Stream stream = state.AsyncResponse.GetResponseStream())
                {
                    XmlReader reader = XmlReader.Create(stream);
                    XDocument xml = XDocument.Load(reader);

                    if (xml.Element("response").Element("header").Element("respcode").Value == "0")
                    {
                        string categoryid = xml.Element("response").Element("result").Element("album").Element("category_id").Value;
                        string imgurl = xml.Element("response").Element("result").Element("album").Element("img").Value;
                        string title = xml.Element("response").Element("result").Element("album").Element("title").Value;

                        // Titles longer than seven characters are cut to their first seven plus
                        // "...", so a ten-character title still ends up ten characters long;
                        // titles of seven or fewer stay as they are.
                        if (title.Length >7)
                            title = title.Substring(0,7)+"...";

                        channelUrlList.ToList().ForEach(item =>
                            {
                                if (item.categoryid == categoryid)
                                {
                                    item.title = title;
                                    item.imgurl = imgurl;
                                    UpdateListTiles(item.navigationuri, item.imgurl, item.title);
                                }
                            });

                        
                    }
                }
            }
            catch
            {
            }
            finally
            {
                RequestEnded();
            }
        }
        
        //用来保存每个线程的状态
        public class RequestState
        {
            /// <summary>
            /// Carries the request into the callback through AsyncState so EndGetResponse can be
            /// called on it; the response is stored back here before its stream is read.
            /// </summary>
            public HttpWebRequest AsyncRequest { get; set; }
            public HttpWebResponse AsyncResponse { get; set; }
        }

        //详情页动态磁贴的接口参数
        public class DetailUrlList
        {
            /// <summary>
            /// Filled from the response's episode_count and pushed to the matching tile's Count.
            /// </summary>
            public string albumid { get; set; }
            public int count { get; set; }
            public Uri navigationuri { get; set; }
        }

        //轮子动态磁贴的接口参数
        public class ChannelUrlList
        {
            /// <summary>
            /// Compared with the category_id of the returned album to find which tiles to update.
            /// </summary>
            public string categoryid { get; set; }
            public string title { get; set; }
            public string imgurl { get; set; }
            public Uri navigationuri { get; set; }
        }
    }
}
