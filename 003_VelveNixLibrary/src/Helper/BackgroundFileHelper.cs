/*
 * Keeps a daily download quota in application settings, and lists of albums as XML files in
 * isolated storage, next to the downloaded .mp4 files. ReadDownloadTimes parses the stored
 * "year_month_day_count" string and WriteDownloadTimes raises its count. The two
 * CheckBeforeDownload methods turn that count into a remaining-of-three quota and show prompts.
 * There are two list files under one directory: DownloadAdd adds to one and
 * DownloadAddAfterDownloaded to the other. Every query, add or delete loads the whole file into an
 * XElement and closes the stream; writes then save the whole tree back with FileMode.Create.
 * Albums are matched by album_id, or by the tv_id or order of their first episode element.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Xml.Linq;
using System.Windows;
using System.Linq;
using Microsoft.Phone.Shell;
using Coding4Fun.Phone.Controls;
namespace VelveNix.Library.Helper
{
    public class BackgroundFileHelper
    {

        /// <summary>
        /// Also used as the root element name of new list files; both list paths sit under it, so
        /// the directory must exist before either file is created.
        /// </summary>
        const string _downloadDir = "qiyidownload";
        /// <summary>
        /// List that DownloadAddAfterDownloaded adds to, and that most queries, DeleteAfterDownload
        /// and DownloadClear use.
        /// </summary>
        const string _downloadFileName = "qiyidownload/qiyidownload.xml";
        /// <summary>
        /// List that DownloadAdd adds to; read by GetAlbumsFromTvid and GetAlbumsFromAlbumid2 and
        /// pruned by DeleteBeforeDownload.
        /// </summary>
        const string _downloadingFileName = "qiyidownload/qiyidownloading.xml";

        private int downloadTimes;


        /// <summary>
        /// Directory holding the downloaded videos; DeleteVideo builds its paths from it directly
        /// instead of through LocalVideosName.
        /// </summary>
        public const string DownloadVideosName = "velvenixs";
        /// <summary>
        /// Composite format for a video path where {0} is the tv id, so tv id 42 maps to
        /// velvenixs/42.mp4.
        /// </summary>
        public const string LocalVideosName = "velvenixs/{0}.mp4";



        /// <summary>
        /// 写入当天的下载次数信息到设置
        /// </summary>
        public static void WriteDownloadTimes()
        {
            // Any exception from reading or saving settings is swallowed, so callers get no signal
            // when the count was not recorded.
            try
            {
                PhoneApplicationService phoneAppService = PhoneApplicationService.Current;

                IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;

                //找到存储的date和次数
                int dayResult = ReadDownloadTimes();


                //如果当天第一次下载，则year_month_day_1
                //否则，覆盖DownloadTimelimit赋值，year_month_day_(dayResult+1)
                if (dayResult == -1)//表示当天第一次下载
                {
                    // Month and day are written without zero padding, so the value is read back by
                    // splitting on '_' rather than by character position; a first download of the
                    // day stores count 1.
                    String todayDate = DateTime.Today.Year.ToString()
                        + "_" + DateTime.Today.Month.ToString()
                        + "_" + DateTime.Today.Day.ToString()
                        + "_" + 1;
                    phoneAppService.State["DownloadTimelimit"] = todayDate;
                    if (phoneAppService.State.ContainsKey("DownloadTimelimit"))
                    {
                        settings["DownloadTimelimit"] = phoneAppService.State["DownloadTimelimit"];
                    }
                }
                else if (dayResult > -1 && dayResult < 3)
                {
                    // A stored count of 0, 1 or 2 becomes 1, 2 or 3. At 3 or more neither branch
                    // runs and nothing new is written, so the count stops at 3.
                    String todayDate = DateTime.Today.Year.ToString()
                        + "_" + DateTime.Today.Month.ToString()
                        + "_" + DateTime.Today.Day.ToString()
                        + "_" + (dayResult + 1).ToString();

                    phoneAppService.State["DownloadTimelimit"] = todayDate;
                    if (phoneAppService.State.ContainsKey("DownloadTimelimit"))
                    {
                        settings["DownloadTimelimit"] = phoneAppService.State["DownloadTimelimit"];
                    }
                }

                // Runs in every case, including when the count was already at its cap.
                settings.Save();
            }
            catch
            { }
        }


        public static int ReadDownloadTimes()
        {
            string savedDate;
            PhoneApplicationService phoneAppService = PhoneApplicationService.Current;
            IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;

            // With no stored value the method falls through to -1. Reading also copies the raw
            // stored string into PhoneApplicationService state under the same key on every call.
            if (settings.TryGetValue("DownloadTimelimit", out savedDate))
            {
                phoneAppService.State["DownloadTimelimit"] = savedDate;
                // Year, month and day are compared one after another, each with >=. A value
                // written today returns its count; one written on an earlier day fails the day
                // test and returns -1, meaning no download yet today.
                int year = Utility.ToInt32(savedDate.Split('_').First());
                if (year >= DateTime.Today.Year)
                {
                    int month = Utility.ToInt32(savedDate.Split('_').ElementAt(1));
                    if (month >= DateTime.Today.Month)
                    {
                        int day = Utility.ToInt32(savedDate.Split('_').ElementAt(2));
                        if (day >= DateTime.Today.Day)//如果相等，则日期不变，继续累加
                        {
                            // The fourth field is the count, converted with Utility.ToInt32.
                            return Utility.ToInt32(savedDate.Split('_').ElementAt(3));
                        }
                        //否则上一次的时间为之前的日期，今天没有下载过
                        else
                        {
                            return -1;
                        }
                    }
                    //否则上一次的时间为之前的月份，今天没有下载过
                    else
                    {
                        return -1;
                    }
                }
                //否则上一次的时间为之前的年份，今天没有下载过
                else
                {
                    return -1;
                }


            }
            return -1;
        }

        /// <summary>
        /// Allows a download while fewer than three are recorded for today, and shows the remaining
        /// number in a toast. It does not record the download itself; WriteDownloadTimes does that.
        /// </summary>
        public static bool CheckBeforeDownload()
        {

            int result = ReadDownloadTimes();
            //如果下载已经三次，则直接返回
            if (result >= 3)
            {
                ToastPrompt prompt = new ToastPrompt()
                {
                    Title = PromtMessage.FullDownloadsMsg,
                    ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("..\\ApplicationIcon.png", UriKind.RelativeOrAbsolute)),
                };
                prompt.Show();
                return false;
            }
            else
            {
                // Remaining quota is 3 minus the count, with -1 (nothing today) treated as 0: -1
                // or 0 gives 3, 1 gives 2 and 2 gives 1.
                int lastTimes = 0;
                if (result == -1 || result == 0)
                {
                    lastTimes = 3;
                }
                else if (result == 1)
                {
                    lastTimes = 2;
                }
                else if (result == 2)
                {
                    lastTimes = 1;
                }
                ToastPrompt prompt = new ToastPrompt()
                {
                    Title = string.Format(PromtMessage.NoFullDownloadsMsg, lastTimes),
                    ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("..\\ApplicationIcon.png", UriKind.RelativeOrAbsolute)),
                };
                prompt.Show();
                return true;
            }
        }


        /// <summary>
        /// Gate for downloading chooseTimes items at once. The checks run in this order: daily
        /// quota, at least 1 GB of free isolated storage, a network connection, and confirmation by
        /// the user on GSM or CDMA. The first check that fails shows its message and returns false.
        /// </summary>
        public static bool CheckBeforeDownload2(int chooseTimes)
        {

            //检查次数是否已经超过3次，检查磁盘剩余空间是否至少1G, 检查网络是否可用

            int result = ReadDownloadTimes();
            //如果下载次数不够，则直接返回
            if (result == -1 && chooseTimes > 3 ||
                result == 0 && chooseTimes > 3 ||
                result == 1 && chooseTimes > 2 ||
                result == 2 && chooseTimes > 1 ||
                result == 3)
            {
                // Reached when chooseTimes is more than what is left today. For example, a count
                // of 1 leaves 2, so chooseTimes 3 lands here, while -1 or 0 allows up to 3.
                ToastPrompt prompt = new ToastPrompt()
                {
                    Title = PromtMessage.FullDownloadsMsg,
                    ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("..\\ApplicationIcon.png", UriKind.RelativeOrAbsolute)),
                };
                prompt.Show();
                return false;
            }
            else
            {
                //计算磁盘是否够用
                long freeDiskSpaceSize = IsolatedStorageFile.GetUserStoreForApplication().AvailableFreeSpace / 1024;
                // AvailableFreeSpace is in bytes, and dividing by 1024 twice gives whole
                // megabytes, so anything under 1024 MB is rejected. Integer division drops the
                // remainder, so 1023.9 MB still fails.
                if ((freeDiskSpaceSize / 1024) < 1024)
                {
                    MessageBox.Show(PromtMessage.NoDiskSpaceMsg, PromtMessage.AppHint, MessageBoxButton.OK);
                    return false;
                }
                // The type string from NetworkHelper.GetNetWorkType is compared literally; "NONET"
                // stops the download with a toast.
                if (NetworkHelper.GetNetWorkType() == "NONET")
                {
                    ToastPrompt prompt = new ToastPrompt()
                    {
                        Title = PromtMessage.NetworkIsNotVilable,
                        ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("..\\ApplicationIcon.png", UriKind.RelativeOrAbsolute)),
                    };
                    prompt.Show();
                    return false;
                }
                // On GSM or CDMA the user's OK or Cancel becomes the result; any other type string
                // falls through to true.
                if (NetworkHelper.GetNetWorkType() == "CDMA" || NetworkHelper.GetNetWorkType() == "GSM")
                {
                    MessageBoxResult result2 = MessageBox.Show(PromtMessage.GDownloadsMsg, PromtMessage.GSMCDMAHint, MessageBoxButton.OKCancel);
                    if (result2 == MessageBoxResult.OK)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                return true;
            }

        }



        #region save file

        /// <summary>
        /// Uses the constant paths to prepare the list that DownloadAddAfterDownloaded writes.
        /// </summary>
        private static void CreateFileAndDirectory2()
        {
            CreateFileAndDirectory2(_downloadDir, _downloadFileName);
        }

        /// <summary>
        /// An existing file is left untouched. A new file gets an empty root element named after
        /// _downloadDir, so later XElement.Load calls read a valid document instead of failing on
        /// an empty file.
        /// </summary>
        private static void CreateFileAndDirectory2(String directory, String filePath)
        {
            IsolatedStorageFile userStore = IsolatedStorageFile.GetUserStoreForApplication();

            if (!userStore.DirectoryExists(directory))
            {
                userStore.CreateDirectory(directory);
            }
            if (!userStore.FileExists(filePath))
            {
                IsolatedStorageFileStream stream = null;
                stream = userStore.CreateFile(filePath);
                //创建新的根节点
                XElement root = new XElement(_downloadDir);
                root.Save(stream);
                stream.Close();
            }
        }


        #endregion


        #region add

        /// <summary>
        /// 检查tv id是否已经存在
        /// </summary>
        /// <param name="TvID"></param>
        /// <returns></returns>
        public static bool IsTvIdExistsInDownloadFile(int TvID)
        {
            // -1 stands for a missing file and, like 0, yields false.
            int count = -1;
            IsolatedStorageFile userStore = IsolatedStorageFile.GetUserStoreForApplication();
            if (userStore.FileExists(_downloadFileName))
            {
                IsolatedStorageFileStream stream = userStore.OpenFile(_downloadFileName, FileMode.Open, FileAccess.ReadWrite);
                XElement root = XElement.Load(stream);
                stream.Close();
                // Only the first episode element of each album is compared, and the match is
                // textual, so a tv_id stored as "05" does not equal 5. Each album needs
                // episodes/episode/tv_id, because a missing element makes .Value throw
                // NullReferenceException.
                count = (from s in root.Elements("album") where (s.Element("episodes").Element("episode").Element("tv_id").Value == TvID.ToString()) select s).Count();
            }
            if (count > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Counts the album elements in the list DownloadAddAfterDownloaded writes; 0 when that
        /// file doesn't exist yet.
        /// </summary>
        public static int TotalAlbumInDownloadFile()
        {
            IsolatedStorageFile userStore = IsolatedStorageFile.GetUserStoreForApplication();
            if (userStore.FileExists(_downloadFileName))
            {
                IsolatedStorageFileStream stream = userStore.OpenFile(_downloadFileName, FileMode.Open, FileAccess.ReadWrite);
                XElement root = XElement.Load(stream);
                stream.Close();
                return (from s in root.Elements("album") select s).Count();
            }
            return 0;
        }

        /// <summary>
        /// 检查album id是否已经存在
        /// </summary>
        /// <param name="AlbumID"></param>
        /// <returns></returns>
        public static bool IsAlbumExistsInDownloadFile(int AlbumID)
        {
            int count = -1;
            IsolatedStorageFile userStore = IsolatedStorageFile.GetUserStoreForApplication();
            if (userStore.FileExists(_downloadFileName))
            {
                IsolatedStorageFileStream stream = userStore.OpenFile(_downloadFileName, FileMode.Open, FileAccess.ReadWrite);
                XElement root = XElement.Load(stream);
                stream.Close();
                // Compares the album's own album_id text with the decimal form of the number.
                count = (from s in root.Elements("album") where (s.Element("album_id").Value == AlbumID.ToString()) select s).Count();
            }
            if (count > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Searches the downloading list, unlike GetAlbumsFromTvid2, and returns the first matching
        /// album, or null when there is no file or no match.
        /// </summary>
        public static XElement GetAlbumsFromTvid(int TvID)
        {

            IsolatedStorageFile userStore = IsolatedStorageFile.GetUserStoreForApplication();
            if (userStore.FileExists(_downloadingFileName))
            {
                IsolatedStorageFileStream stream = userStore.OpenFile(_downloadingFileName, FileMode.Open, FileAccess.ReadWrite);
                XElement root = XElement.Load(stream);
                stream.Close();
                var res = from s in root.Elements("album") where (s.Element("episodes").Element("episode").Element("tv_id").Value == TvID.ToString()) select s;
                if (res.Count() > 0)
                {
                    return res.First();
                }
                else
                {
                    return null;
                }
            }
            return null;
        }


        /// <summary>
        /// Same search in the other list. Here SingleOrDefault throws InvalidOperationException
        /// when two albums share the tv id, so that file is expected to hold at most one album per
        /// tv id.
        /// </summary>
        public static XElement GetAlbumsFromTvid2(int TvID)
        {

            IsolatedStorageFile userStore = IsolatedStorageFile.GetUserStoreForApplication();
            if (userStore.FileExists(_downloadFileName))
            {
                IsolatedStorageFileStream stream = userStore.OpenFile(_downloadFileName, FileMode.Open, FileAccess.ReadWrite);
                XElement root = XElement.Load(stream);
                stream.Close();
                var res = from s in root.Elements("album") where (s.Element("episodes").Element("episode").Element("tv_id").Value == TvID.ToString()) select s;
                if (res.Count() > 0)
                {
                    return res.SingleOrDefault();
                }
                else
                {
                    return null;
                }
            }
            return null;
        }



        /// <summary>
        /// Returns the matching albums, or null rather than an empty sequence when none match or
        /// the file is missing, so callers must check for null.
        /// </summary>
        public static IEnumerable<XElement> GetAlbumsFromAlbumid(int AlbumID)
        {

            IsolatedStorageFile userStore = IsolatedStorageFile.GetUserStoreForApplication();
            if (userStore.FileExists(_downloadFileName))
            {
                IsolatedStorageFileStream stream = userStore.OpenFile(_downloadFileName, FileMode.Open, FileAccess.ReadWrite);
                XElement root = XElement.Load(stream);
                stream.Close();
                var res = from s in root.Elements("album") where (s.Element("album_id").Value == AlbumID.ToString()) select s;
                if (res.Count() > 0)
                {
                    // The returned query is lazy over the tree already in memory. Enumerating it
                    // again reads that tree, not the file, so later writes to the file don't show
                    // up.
                    return res;
                }
                else
                {
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Same album_id lookup against the downloading list.
        /// </summary>
        public static IEnumerable<XElement> GetAlbumsFromAlbumid2(int AlbumID)
        {

            IsolatedStorageFile userStore = IsolatedStorageFile.GetUserStoreForApplication();
            if (userStore.FileExists(_downloadingFileName))
            {
                IsolatedStorageFileStream stream = userStore.OpenFile(_downloadingFileName, FileMode.Open, FileAccess.ReadWrite);
                XElement root = XElement.Load(stream);
                stream.Close();
                var res = from s in root.Elements("album") where (s.Element("album_id").Value == AlbumID.ToString()) select s;
                if (res.Count() > 0)
                {
                    return res;
                }
                else
                {
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// 添加一个新的下载
        /// </summary>
        public static void DownloadAdd(XElement albumNode)
        {
            // The order matters: the private DownloadAdd does nothing when the file is missing, so
            // the file is created first. There is no duplicate check here;
            // IsTvIdExistsInDownloadFile and IsAlbumExistsInDownloadFile are separate calls.
            CreateFileAndDirectory2(_downloadDir, _downloadingFileName);
            DownloadAdd(albumNode, _downloadingFileName);
        }

        /// <summary>
        /// Same create-then-add order, aimed at the other list. Adding an album twice leaves two
        /// entries, which would make GetAlbumsFromTvid2 and GetNextAlbum throw.
        /// </summary>
        public static void DownloadAddAfterDownloaded(XElement albumNode)
        {
            CreateFileAndDirectory2(_downloadDir, _downloadFileName);
            DownloadAdd(albumNode, _downloadFileName);
        }

        #endregion



        #region delete

        /// <summary>
        /// Removes albums by tv id from the list only; the .mp4 stays until DeleteVideo removes it.
        /// </summary>
        public static void DeleteAfterDownload(int tvId)
        {
            DownloadDelete(tvId, _downloadFileName);
        }

        /// <summary>
        /// Same removal in the downloading list.
        /// </summary>
        public static void DeleteBeforeDownload(int tvId)
        {
            DownloadDelete(tvId, _downloadingFileName);
        }

        /// <summary>
        /// 清空下载
        /// </summary>
        public static void DownloadClear()
        {
            // Deletes the whole list file; the downloading list and the video files stay. The next
            // DownloadAddAfterDownloaded recreates the file with an empty root.
            DownloadClear(_downloadFileName);
        }

        #endregion


        #region query

        public static XElement GetDownloadDoc()
        {
            return GetDownloadDoc(_downloadDir, _downloadFileName);
        }

        /// <summary>
        /// The stream is closed before returning, so the tree is detached from storage and edits to
        /// it are not saved. Returns null when the file is missing.
        /// </summary>
        private static XElement GetDownloadDoc(String directory, String filePath)
        {
            IsolatedStorageFile userStore = IsolatedStorageFile.GetUserStoreForApplication();

            if (userStore.FileExists(filePath))
            {
                IsolatedStorageFileStream stream = null;
                stream = userStore.OpenFile(filePath, FileMode.Open, FileAccess.ReadWrite);
                XElement root = XElement.Load(stream);
                stream.Close();

                return root;
            }
            else
            {
                return null;
            }
        }
        #endregion

        #region operation doc
        /// <summary>
        /// Read-modify-write of the whole file: load, close, insert, then reopen with
        /// FileMode.Create, which truncates the file before the full tree is saved.
        /// </summary>
        private static void DownloadAdd(XElement albumNode, String filePath)
        {
            IsolatedStorageFile userStore = IsolatedStorageFile.GetUserStoreForApplication();

            if (userStore.FileExists(filePath))
            {
                IsolatedStorageFileStream stream = null;
                stream = userStore.OpenFile(filePath, FileMode.Open, FileAccess.ReadWrite);
                var doc = XElement.Load(stream);
                stream.Close();


                // AddFirst puts the newest album at the top. If albumNode already has a parent,
                // LINQ to XML adds a copy and leaves the caller's tree as it was.
                doc.AddFirst(albumNode);


                stream = new IsolatedStorageFileStream(filePath, FileMode.Create, userStore);
                doc.Save(stream);
                stream.Close();
            }
        }

        /// <summary>
        /// Removes every album whose first episode's tv_id matches. The file is rewritten even when
        /// nothing matched, and nothing happens when the file is missing.
        /// </summary>
        private static void DownloadDelete(int TvID, String filePath)
        {
            IsolatedStorageFile userStore = IsolatedStorageFile.GetUserStoreForApplication();

            if (userStore.FileExists(filePath))
            {
                IsolatedStorageFileStream stream = null;
                stream = userStore.OpenFile(filePath, FileMode.Open, FileAccess.ReadWrite);
                var doc = XElement.Load(stream);
                stream.Close();

                var res = from s in doc.Elements("album") where (s.Element("episodes").Element("episode").Element("tv_id").Value == TvID.ToString()) select s;

                // The Remove extension takes a snapshot of the query results before detaching
                // them, so the lazy query over doc is not disturbed by the removals.
                res.Remove();

                stream = new IsolatedStorageFileStream(filePath, FileMode.Create, userStore);
                doc.Save(stream);
                stream.Close();
            }
        }

        private static void DownloadClear(String filePath)
        {
            IsolatedStorageFile userStore = IsolatedStorageFile.GetUserStoreForApplication();

            if (userStore.FileExists(filePath))
            {
                // When the file is already gone nothing happens and no exception is raised.
                userStore.DeleteFile(filePath);
            }
        }
        #endregion

        #region delete video

        public static void DeleteVideo(int tvid)
        {
            IsolatedStorageFile userStore = IsolatedStorageFile.GetUserStoreForApplication();
            // Builds the same path as LocalVideosName, "velvenixs/<tvid>.mp4"; both must change
            // together.
            string filePath = DownloadVideosName + "/" + tvid.ToString() + ".mp4";
            if (userStore.FileExists(filePath))
            {
                userStore.DeleteFile(filePath);
            }
        }
        #endregion


        #region 查询文件


        /// <summary>
        /// 查询文件是否存在
        /// </summary>
        /// <param name="TvID"></param>
        /// <returns></returns>
        public static bool IsLocalVideoExists(string TvID)
        {
            IsolatedStorageFile userStore = IsolatedStorageFile.GetUserStoreForApplication();
            // Builds the same path as DeleteVideo; the string tv id is inserted as given, so "42"
            // gives velvenixs/42.mp4.
            string filePath = string.Format(LocalVideosName, TvID);
            if (userStore.FileExists(filePath))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 查询下一个要播放的视频是否存在
        /// </summary>
        /// <param name="AlbumID"></param>
        /// <param name="TvOrder"></param>
        /// <returns></returns>
        public static bool IsNextVideoExists(string AlbumID, string TvOrder)
        {
            // Looks for the album's episode after TvOrder, e.g. "4" looks for order "5".
            TvOrder = (Utility.ToInt32(TvOrder) + 1).ToString();
            IsolatedStorageFile userStore = IsolatedStorageFile.GetUserStoreForApplication();
            if (userStore.FileExists(_downloadFileName))
            {
                IsolatedStorageFileStream stream = userStore.OpenFile(_downloadFileName, FileMode.Open, FileAccess.ReadWrite);
                XElement root = XElement.Load(stream);
                stream.Close();
                // album_id and the first episode's order must both match as text. Only one list is
                // searched, so an episode still in the downloading list counts as absent.
                var res = from s in root.Elements("album")
                          where
                          (s.Element("album_id").Value == AlbumID &&
                          s.Element("episodes").Element("episode").Element("order").Value == TvOrder)
                          select s;
                if (res.Count() > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Unlike IsNextVideoExists, TvOrder is used as given, so the caller passes the next order
        /// itself; to follow episode 4, pass 5. Returns null when nothing matches, and more than
        /// one match makes SingleOrDefault throw.
        /// </summary>
        public static XElement GetNextAlbum(string AlbumID, int TvOrder)
        {
            IsolatedStorageFile userStore = IsolatedStorageFile.GetUserStoreForApplication();
            if (userStore.FileExists(_downloadFileName))
            {
                IsolatedStorageFileStream stream = userStore.OpenFile(_downloadFileName, FileMode.Open, FileAccess.ReadWrite);
                XElement root = XElement.Load(stream);
                stream.Close();
                var res = from s in root.Elements("album")
                          where
                          (s.Element("album_id").Value == AlbumID &&
                          s.Element("episodes").Element("episode").Element("order").Value == TvOrder.ToString())
                          select s;
                if (res.Count() > 0)
                {
                    return res.SingleOrDefault();
                }
                else
                {
                    return null;
                }
            }
            return null;
        }


        #endregion
    }
}
