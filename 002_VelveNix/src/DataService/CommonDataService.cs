using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Net;
using System.Xml.Linq;
using VelveNix.Helper;
using VelveNix.Library.Helper;
using VelveNix.Model;

namespace VelveNix.DataService
{
    /// <summary>
    /// Loads the content server's XML and turns it into the app's models. Every answer is
    /// response(header(respcode), result); respcode "0" is success. An album element is
    /// album(album_id, category_id, title, img, focus_img, focus_title, desc, year, tags, director,
    /// main_actors, score, duration, create_time, tv_sets, episode_count, column_name, download,
    /// episodes/episode(tv_id, tv_name, order, url, start_time, end_time, tv_file_len, tv_duration,
    /// res_type)). The loaders use WebClient, so started on the UI thread they call back there.
    /// Every full album parsed from a page also goes into App.AppAlbums, where the detail page and
    /// the player look albums up by Id.
    /// </summary>
    public class CommonDataService
    {
        /// <summary>
        /// The document as it came, or the transport or XML error.
        /// </summary>
        public static void GetXmlData(Uri uri, Action<XDocument, Exception> complete)
        {
            WebClient client = new WebClient();
            client.OpenReadCompleted += new OpenReadCompletedEventHandler(client_OpenReadCompleted);
            client.OpenReadAsync(uri, complete);
        }

        private static void client_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            Action<XDocument, Exception> complete = (Action<XDocument, Exception>)e.UserState;
            XDocument doc = null;
            Exception error = null;
            try
            {
                if (e.Error != null)
                {
                    error = e.Error;
                }
                else
                {
                    using (Stream stream = e.Result)
                    {
                        doc = XDocument.Load(stream);
                    }
                }
            }
            catch (Exception ex)
            {
                error = ex;
            }
            complete(doc, error);
        }

        /// <summary>
        /// Requests the document and parses it; a transport, XML or parse error reaches complete
        /// instead of a result.
        /// </summary>
        private static void Load<T>(Uri uri, Func<XDocument, T> parse, Action<T, Exception> complete) where T : class
        {
            GetXmlData(uri, (doc, exception) =>
            {
                T result = null;
                if (exception == null)
                {
                    try
                    {
                        result = parse(doc);
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                    }
                }
                complete(result, exception);
            });
        }

        /// <summary>
        /// The result node of an answer with respcode "0"; any other code throws error.
        /// </summary>
        private static XElement GetSuccessResult(XDocument doc, string error)
        {
            if (XmlDataPraser.GetHeaderNode(doc).Element("respcode").Value != ResponseCode.Success)
            {
                throw new Exception(error);
            }
            return XmlDataPraser.GetResultNode(doc);
        }

        /// <summary>
        /// result(version, changes, download_url, update_type). Any other respcode means the
        /// service is paused: the exception's Message is PromtMessage.PauseService and
        /// Data["message"] holds result/message.
        /// </summary>
        public static void GetApplicationVersionInfo(Uri uri, Action<AppVersion, Exception> complete)
        {
            Load(uri, doc =>
            {
                XElement result = XmlDataPraser.GetResultNode(doc);
                if (XmlDataPraser.GetHeaderNode(doc).Element("respcode").Value != ResponseCode.Success)
                {
                    Exception paused = new Exception(PromtMessage.PauseService);
                    paused.Data["message"] = result.Element("message").Value;
                    throw paused;
                }
                AppVersion appVersion = new AppVersion();
                appVersion.Version = result.Element("version").Value;
                appVersion.Changes = result.Element("changes").Value;
                appVersion.DownLoadUrl = result.Element("download_url").Value;
                appVersion.UpdateType = result.Element("update_type").Value;
                return appVersion;
            }, complete);
        }

        /// <summary>
        /// One album: result/album.
        /// </summary>
        public static void GetAlbumInfo(Uri uri, Action<Album, SmallAlbum, Exception> complete)
        {
            Load(uri, doc =>
            {
                XElement item = GetSuccessResult(doc, ResponseCode.RequestAlbumDataError).Element("album");
                return Tuple.Create(GetAlbum(item), GetSmallAlbum(item));
            }, (albums, exception) => complete(albums == null ? null : albums.Item1, albums == null ? null : albums.Item2, exception));
        }

        /// <summary>
        /// A page of albums: result(album_count, album*), album_count being the total the paging
        /// runs over.
        /// </summary>
        public static void GetChannelAlbumCollection(Uri uri, Action<AlbumPage, Exception> complete)
        {
            Load(uri, doc => GetAlbumPage(GetSuccessResult(doc, ResponseCode.RequestAlbumDataError)), complete);
        }

        /// <summary>
        /// Like GetChannelAlbumCollection. respcode 122 (nothing matched) is not an error: its
        /// result holds popular albums instead, shown under NoSearchResultMessage.
        /// </summary>
        public static void GetSearchAlbumCollection(Uri uri, Action<AlbumPage, Exception> complete)
        {
            Load(uri, doc =>
            {
                if (XmlDataPraser.GetHeaderNode(doc).Element("respcode").Value == ResponseCode.NoRearchResult)
                {
                    AlbumPage popular = GetAlbumPage(XmlDataPraser.GetResultNode(doc));
                    popular.SearchResultMessage = PromtMessage.NoSearchResultMessage;
                    return popular;
                }
                AlbumPage albumPage = GetAlbumPage(GetSuccessResult(doc, ResponseCode.RequestAlbumDataError));
                albumPage.SearchResultMessage = string.Format(PromtMessage.SearchResultMessage, albumPage.AlbumCount);
                return albumPage;
            }, complete);
        }

        /// <summary>
        /// result(hot_key*).
        /// </summary>
        public static void GetSearchHotKeys(Uri uri, Action<ObservableCollection<string>, Exception> complete)
        {
            Load(uri, doc =>
            {
                ObservableCollection<string> hotKeys = new ObservableCollection<string>();
                foreach (XElement item in GetSuccessResult(doc, ResponseCode.RequestError).Elements("hot_key"))
                {
                    hotKeys.Add(item.Value);
                }
                return hotKeys;
            }, complete);
        }

        /// <summary>
        /// The channel list's tabs, in tab order: newest (5), hot (0), top rated (4).
        /// </summary>
        public static ObservableCollection<SortType> GetSortTypes()
        {
            ObservableCollection<SortType> sortTypes = new ObservableCollection<SortType>();
            sortTypes.Add(new SortType() { Id = 5, SortTypeName = "最新" });
            sortTypes.Add(new SortType() { Id = 0, SortTypeName = "最热" });
            sortTypes.Add(new SortType() { Id = 4, SortTypeName = "好评" });
            return sortTypes;
        }

        #region 首页数据（App.AppXmlData）

        /// <summary>
        /// The home document (iface5) is result(focus(title, album*), category(id, title,
        /// prefecture_id, album*)*). The three home slides are the focus with the image of its
        /// first, second and third album; each read builds new objects.
        /// </summary>
        public static Category GetZeroIndexFocus()
        {
            return GetFocus(0);
        }

        public static Category GetFirstIndexFocus()
        {
            return GetFocus(1);
        }

        public static Category GetSecondIndexFocus()
        {
            return GetFocus(2);
        }

        /// <summary>
        /// The focus tab of the category pages: all focus albums, the first one's image.
        /// </summary>
        public static Category GetIndexFocus()
        {
            return GetFocus(0);
        }

        /// <summary>
        /// The home page's categories; complete is called before this returns.
        /// </summary>
        public static void GetFirstIndexCategoriesSync(Action<ObservableCollection<Category>> complete)
        {
            complete(GetIndexCategories());
        }

        /// <summary>
        /// The categories of the category pages; complete is called before this returns.
        /// </summary>
        public static void GetIndexCategoriesSync(Action<ObservableCollection<Category>> complete)
        {
            complete(GetIndexCategories());
        }

        private static Category GetFocus(int index)
        {
            XElement focus = XmlDataPraser.GetResultNode(App.AppXmlData).Element("focus");
            Category category = new Category();
            category.Name = focus.Element("title").Value;
            category.SmallAlbumCollection = GetSmallAlbums(focus);
            category.ImgUrl = category.SmallAlbumCollection[index].FocusImgUrl;
            return category;
        }

        private static ObservableCollection<Category> GetIndexCategories()
        {
            ObservableCollection<Category> categories = new ObservableCollection<Category>();
            foreach (XElement item in XmlDataPraser.GetResultNode(App.AppXmlData).Elements("category"))
            {
                Category category = new Category();
                category.Id = Utility.ToInt32(item.Element("id").Value);
                category.Name = item.Element("title").Value;
                category.Prefecture_id = Utility.ToInt32(item.Element("prefecture_id").Value);
                category.SmallAlbumCollection = GetSmallAlbums(item);
                categories.Add(category);
            }
            return categories;
        }

        #endregion

        #region 解析

        private static AlbumPage GetAlbumPage(XElement result)
        {
            AlbumPage albumPage = new AlbumPage();
            albumPage.AlbumCount = Utility.ToInt32(result.Element("album_count").Value);
            albumPage.Albums = new ObservableCollection<Album>();
            albumPage.SmallAlbums = new ObservableCollection<SmallAlbum>();
            foreach (XElement item in result.Elements("album"))
            {
                Album album = GetAlbum(item);
                albumPage.Albums.Add(album);
                albumPage.SmallAlbums.Add(GetSmallAlbum(item));
                AddAppAlbum(album);
            }
            return albumPage;
        }

        /// <summary>
        /// The small albums of parent's album children; their full albums go to App.AppAlbums.
        /// </summary>
        private static ObservableCollection<SmallAlbum> GetSmallAlbums(XElement parent)
        {
            ObservableCollection<SmallAlbum> albums = new ObservableCollection<SmallAlbum>();
            foreach (XElement item in parent.Elements("album"))
            {
                albums.Add(GetSmallAlbum(item));
                AddAppAlbum(GetAlbum(item));
            }
            return albums;
        }

        /// <summary>
        /// A newer copy of an album replaces the one with the same Id.
        /// </summary>
        private static void AddAppAlbum(Album album)
        {
            if (App.AppAlbums == null)
            {
                App.AppAlbums = new ObservableCollection<Album>();
            }
            foreach (Album item in App.AppAlbums)
            {
                if (item.Id == album.Id)
                {
                    App.AppAlbums.Remove(item);
                    break;
                }
            }
            App.AppAlbums.Add(album);
        }

        private static Album GetAlbum(XElement item)
        {
            Album album = new Album();
            album.Id = Utility.ToInt32(item.Element("album_id").Value);
            album.CategoryId = Utility.ToInt32(item.Element("category_id").Value);
            album.Title = item.Element("title").Value;
            album.ImgUrl = item.Element("img").Value;
            album.FocusImgUrl = item.Element("focus_img").Value;
            album.FocusTitle = item.Element("focus_title").Value;
            album.Description = item.Element("desc").Value;
            album.Year = item.Element("year").Value;
            album.Tags = item.Element("tags").Value;
            album.Director = item.Element("director").Value;
            album.MainActors = item.Element("main_actors").Value;
            album.Score = Utility.ToDouble(item.Element("score").Value);
            album.Duration = item.Element("duration").Value;
            album.CreateTime = DateTime.Parse(item.Element("create_time").Value, CultureInfo.InvariantCulture);
            album.TvSets = Utility.ToInt32(item.Element("tv_sets").Value);
            album.Tv_sets = album.TvSets;
            album.EpisodeCount = Utility.ToInt32(item.Element("episode_count").Value);
            album.Column_name = item.Element("column_name").Value;
            album.Download = Utility.ToInt32(item.Element("download").Value);
            album.EpisodeCollection = new ObservableCollection<Episode>();
            foreach (XElement node in item.Element("episodes").Elements("episode"))
            {
                Episode episode = new Episode();
                episode.Id = Utility.ToInt32(node.Element("tv_id").Value);
                episode.Name = node.Element("tv_name").Value;
                episode.Order = Utility.ToInt32(node.Element("order").Value);
                episode.EpisodeUrl = node.Element("url").Value;
                episode.StartTime = Utility.ToInt32(node.Element("start_time").Value);
                episode.EndTime = Utility.ToInt32(node.Element("end_time").Value);
                episode.FileLen = node.Element("tv_file_len").Value;
                episode.TvDuration = Utility.ToInt32(node.Element("tv_duration").Value);
                episode.RReslist = new Reslist();
                episode.RReslist.Res_type = Utility.ToInt32(node.Element("res_type").Value);
                album.EpisodeCollection.Add(episode);
            }
            return album;
        }

        /// <summary>
        /// First_Tv_ID is the album's first episode.
        /// </summary>
        private static SmallAlbum GetSmallAlbum(XElement item)
        {
            SmallAlbum album = new SmallAlbum();
            album.Id = Utility.ToInt32(item.Element("album_id").Value);
            album.CategoryId = Utility.ToInt32(item.Element("category_id").Value);
            album.Title = item.Element("title").Value;
            album.ImgUrl = item.Element("img").Value;
            album.FocusImgUrl = item.Element("focus_img").Value;
            album.FocusTitle = item.Element("focus_title").Value;
            album.Year = item.Element("year").Value;
            album.Tags = item.Element("tags").Value;
            album.MainActors = item.Element("main_actors").Value;
            album.Score = Utility.ToDouble(item.Element("score").Value);
            album.Duration = item.Element("duration").Value;
            album.CreateTime = item.Element("create_time").Value;
            album.TvSets = Utility.ToInt32(item.Element("tv_sets").Value);
            album.EpisodeCount = Utility.ToInt32(item.Element("episode_count").Value);
            album.Column_name = item.Element("column_name").Value;
            album.First_Tv_ID = Utility.ToInt32(item.Element("episodes").Element("episode").Element("tv_id").Value);
            return album;
        }

        #endregion
    }
}
