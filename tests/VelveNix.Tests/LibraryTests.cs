/*
 * Tests the library helpers without starting the app. Each class derives from PhoneTest, so every
 * test begins with a reset emulator and an empty isolated store. The history, download and log
 * helpers are filled with records built by Album and read back by tv id or album id, which checks
 * their ordering, replacement and caps. The quota tests drive the daily download counter kept in
 * application settings. The network, progress bar and watermark tests change emulator state and
 * read control state on the UI thread. The loader tests read temp files through file uris.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Phone.Shell;
using PhoneStandIn;
using VelveNix.Library.Controls;
using VelveNix.Library.Helper;
using VelveNix.Library.Operation;
using Xunit;

namespace VelveNix.Tests
{
    public class LocalFileHelperTests : PhoneTest
    {
        /// <summary>
        /// Builds the smallest record the helpers read: an album id, a category id and one episode
        /// with a tv id and an order, which defaults to "1". BackgroundFileHelperTests uses it too.
        /// </summary>
        internal static XElement Album(string albumId, string categoryId, string tvId, string order = "1")
        {
            return new XElement("album",
                new XElement("album_id", albumId),
                new XElement("category_id", categoryId),
                new XElement("episodes", new XElement("episode",
                    new XElement("tv_id", tvId),
                    new XElement("order", order))));
        }

        [Fact]
        public void History_is_added_found_deleted_and_cleared()
        {
            LocalFileHelper.HistoryAdd(Album("100", "2", "501"));
            LocalFileHelper.HistoryAdd(Album("200", "5", "601"));

            // IsAlbumExists and GetAlbumInfo look a record up by an episode's tv id;
            // IsAlbumExists2 and GetAlbumInfo2 look it up by album id.
            Assert.True(LocalFileHelper.IsAlbumExists(501));
            Assert.True(LocalFileHelper.IsAlbumExists2(200));
            Assert.Equal("100", LocalFileHelper.GetAlbumInfo(501).Element("album_id").Value);
            Assert.Equal("601", LocalFileHelper.GetAlbumInfo2(200).Element("episodes").Element("episode").Element("tv_id").Value);
            // GetHistoryDoc lists the newest record first, so album 200, added last, comes ahead
            // of album 100.
            Assert.Equal("200", LocalFileHelper.GetHistoryDoc().Elements("album").First().Element("album_id").Value);

            // Deleting tv id 501 removes album 100's record and leaves album 200's record, found
            // through tv id 601.
            LocalFileHelper.HistoryDelete(501);
            Assert.False(LocalFileHelper.IsAlbumExists(501));
            Assert.True(LocalFileHelper.IsAlbumExists(601));

            LocalFileHelper.HistoryClear();
            // After clearing, GetHistoryDoc returns null, not an empty document.
            Assert.Null(LocalFileHelper.GetHistoryDoc());
            Assert.False(LocalFileHelper.IsAlbumExists2(200));
        }

        [Fact]
        public void Films_keep_one_record_per_album_and_series_one_per_episode()
        {
            // Category 1 (films) replaces the album's record even for another episode.
            LocalFileHelper.HistoryAdd(Album("100", "1", "501"));
            // Album 100's record for episode 502 replaces its record for 501, so only one album
            // 100 record remains and tv id 501 is no longer found.
            LocalFileHelper.HistoryAdd(Album("100", "1", "502"));
            // Category 5 keeps one record per episode.
            LocalFileHelper.HistoryAdd(Album("300", "5", "701", "1"));
            // Re-adding episode 701 replaces only its own earlier record. Album 300 keeps two
            // records, for 702 and 701, and 701 comes first because it is now the newest.
            LocalFileHelper.HistoryAdd(Album("300", "5", "702", "2"));
            LocalFileHelper.HistoryAdd(Album("300", "5", "701", "1"));

            var albums = LocalFileHelper.GetHistoryDoc().Elements("album").ToList();
            Assert.Single(albums, a => a.Element("album_id").Value == "100");
            Assert.False(LocalFileHelper.IsAlbumExists(501));
            Assert.Equal(2, albums.Count(a => a.Element("album_id").Value == "300"));
            // The newest record is 701 from the last add, not album 100's record, which was added
            // earlier.
            Assert.Equal("701", albums.First().Element("episodes").Element("episode").Element("tv_id").Value);
        }

        [Fact]
        public void History_keeps_twenty_entries_and_drops_the_oldest()
        {
            // Twenty-five distinct albums are added. With a cap of 20 and the newest first, albums
            // 1 to 5 are dropped and 6 to 25 remain.
            for (int i = 1; i <= 25; i++)
            {
                LocalFileHelper.HistoryAdd(Album(i.ToString(), "2", (500 + i).ToString()));
            }
            var doc = LocalFileHelper.GetHistoryDoc();
            // Elements() counts every child of the root, so this is the number of records.
            Assert.Equal(20, doc.Elements().Count());
            Assert.Equal("25", doc.Elements("album").First().Element("album_id").Value);
            Assert.False(LocalFileHelper.IsAlbumExists2(5));
            Assert.True(LocalFileHelper.IsAlbumExists2(6));

            // A series record whose tv_id is another record's second episode is a new record.
            var twoEpisodes = Album("30", "5", "801");
            twoEpisodes.Element("episodes").Add(new XElement("episode", new XElement("tv_id", "802"), new XElement("order", "2")));
            LocalFileHelper.HistoryAdd(twoEpisodes);
            LocalFileHelper.HistoryAdd(Album("31", "5", "802", "2"));
            // The history was already full, so each of the two adds drops the oldest record and
            // the count stays at 20.
            Assert.Equal(20, LocalFileHelper.GetHistoryDoc().Elements().Count());
        }

        [Fact]
        public void Reminder_setting_is_merged_and_its_updates_counted()
        {
            // UpdateConfigNode merges each Remind node into the stored configuration, so these
            // three calls build up one Remind element.
            LocalFileHelper.UpdateConfigNode(new XElement("Remind", new XElement("RemindType", NetworkHelper.Remind_Once)));
            LocalFileHelper.UpdateConfigNode(new XElement("Remind", new XElement("RemindType", NetworkHelper.Remind_Never)));
            LocalFileHelper.UpdateConfigNode(new XElement("Remind", new XElement("RemindType", NetworkHelper.Remind_EveryTime)));

            var remind = LocalFileHelper.GetConfigXml().Element("Remind");
            Assert.Equal(NetworkHelper.Remind_EveryTime, remind.Element("RemindType").Value);
            // With the updates in this order, the test expects RemindType to be the last value
            // written and RemindTime to read "1".
            Assert.Equal("1", remind.Element("RemindTime").Value);
        }
    }

    public class VvLogFileHelperTests : PhoneTest
    {
        [Fact]
        public void Failed_play_logs_queue_newest_first_and_delete()
        {
            // On an empty store there is no log file and GetFailedLog returns null.
            Assert.False(VvLogFileHelper.isLogExist());
            Assert.Null(VvLogFileHelper.GetFailedLog());

            VvLogFileHelper.FailedLogAdd("first");
            VvLogFileHelper.FailedLogAdd("second");
            VvLogFileHelper.FailedLogAdd1("start");

            // GetFailedLog returns the newest entry added with FailedLogAdd. FailedLogAdd1 entries
            // form a separate queue read by GetFailedLog1.
            Assert.Equal("second", VvLogFileHelper.GetFailedLog());
            Assert.Equal("start", VvLogFileHelper.GetFailedLog1());

            // DeleteLog1 empties only the second queue, and the first queue still returns
            // "second".
            VvLogFileHelper.DeleteLog1();
            Assert.Null(VvLogFileHelper.GetFailedLog1());
            Assert.Equal("second", VvLogFileHelper.GetFailedLog());

            VvLogFileHelper.DeleteLog();
            // Once both queues have been deleted, no log file exists.
            Assert.False(VvLogFileHelper.isLogExist());
        }
    }

    public class SaveDataTests : PhoneTest
    {
        [Fact]
        public void Saved_document_replaces_the_one_saved_before()
        {
            // The second save overwrites the first, so loading returns the document whose root is
            // "new".
            VelveNix.DataService.SaveData.SaveIface5Data(new XDocument(new XElement("old")));
            VelveNix.DataService.SaveData.SaveIface5Data(new XDocument(new XElement("new")));
            Assert.Equal("new", VelveNix.DataService.SaveData.LoadIface5Data().Root.Name.LocalName);
        }
    }

    public class BackgroundFileHelperTests : PhoneTest
    {
        /// <summary>
        /// A PhoneApplicationService is constructed before each test, since no app is started here
        /// to create one.
        /// </summary>
        public BackgroundFileHelperTests()
        {
            new PhoneApplicationService();
        }

        [Fact]
        public void Download_records_move_from_pending_to_finished()
        {
            var album = LocalFileHelperTests.Album("100", "2", "501", "4");
            // After DownloadAdd the record is found among pending downloads by GetAlbumsFromTvid,
            // but not by GetAlbumsFromTvid2.
            BackgroundFileHelper.DownloadAdd(album);
            Assert.NotNull(BackgroundFileHelper.GetAlbumsFromTvid(501));
            Assert.Null(BackgroundFileHelper.GetAlbumsFromTvid2(501));

            // The finished record is copied from the pending one, so it must be added before the
            // pending record is deleted.
            BackgroundFileHelper.DownloadAddAfterDownloaded(BackgroundFileHelper.GetAlbumsFromTvid(501));
            BackgroundFileHelper.DeleteBeforeDownload(501);

            Assert.Null(BackgroundFileHelper.GetAlbumsFromTvid(501));
            Assert.True(BackgroundFileHelper.IsTvIdExistsInDownloadFile(501));
            Assert.True(BackgroundFileHelper.IsAlbumExistsInDownloadFile(100));
            Assert.Equal(1, BackgroundFileHelper.TotalAlbumInDownloadFile());
            // The stored episode has order 4, the one after 3. So a next video exists after
            // episode 3 of album 100, and nothing exists for album 200.
            Assert.NotNull(BackgroundFileHelper.GetNextAlbum("100", 4));
            Assert.True(BackgroundFileHelper.IsNextVideoExists("100", "3"));
            Assert.False(BackgroundFileHelper.IsNextVideoExists("200", "3"));

            BackgroundFileHelper.DeleteAfterDownload(501);
            Assert.False(BackgroundFileHelper.IsTvIdExistsInDownloadFile(501));
            // Deleting the finished tv id also removes its album, since that was the album's only
            // episode.
            Assert.Null(BackgroundFileHelper.GetAlbumsFromAlbumid(100));
        }

        [Fact]
        public void Daily_quota_counts_three_downloads_then_refuses()
        {
            // -1 means no count is stored for today. The first check passes and shows the message
            // formatted with the daily limit of 3.
            Assert.Equal(-1, BackgroundFileHelper.ReadDownloadTimes());
            Assert.True(BackgroundFileHelper.CheckBeforeDownload());
            Assert.Contains(Emulator.Shown, s => s.Contains(string.Format(PromtMessage.NoFullDownloadsMsg, 3)));

            BackgroundFileHelper.WriteDownloadTimes();
            BackgroundFileHelper.WriteDownloadTimes();
            Assert.Equal(2, BackgroundFileHelper.ReadDownloadTimes());
            // With two downloads counted, the test expects a request for one more to pass and a
            // request for two more to be refused.
            Assert.True(BackgroundFileHelper.CheckBeforeDownload2(1));
            Assert.False(BackgroundFileHelper.CheckBeforeDownload2(2));

            BackgroundFileHelper.WriteDownloadTimes();
            BackgroundFileHelper.WriteDownloadTimes();
            // Two more writes bring the count only to 3 after four writes in all, so the count
            // stops at the limit and the plain check then refuses.
            Assert.Equal(3, BackgroundFileHelper.ReadDownloadTimes());
            Assert.False(BackgroundFileHelper.CheckBeforeDownload());
            Assert.Contains(Emulator.Shown, s => s.Contains(PromtMessage.FullDownloadsMsg));
        }

        [Fact]
        public void A_count_from_an_earlier_day_does_not_count_today()
        {
            var yesterday = DateTime.Today.AddDays(-1);
            // The setting is stored as year_month_day_count. Yesterday's 3 reads as -1 today, and
            // the next write starts again at 1.
            IsolatedStorageSettings.ApplicationSettings["DownloadTimelimit"] =
                yesterday.Year + "_" + yesterday.Month + "_" + yesterday.Day + "_3";
            Assert.Equal(-1, BackgroundFileHelper.ReadDownloadTimes());

            BackgroundFileHelper.WriteDownloadTimes();
            Assert.Equal(1, BackgroundFileHelper.ReadDownloadTimes());
        }

        [Fact]
        public void Mobile_data_downloads_need_the_users_consent()
        {
            Emulator.NetworkType = NetworkInterfaceType.MobileBroadbandGsm;
            // On GSM the check asks first, and a Cancel answer refuses the download. The following
            // call's prompt is not answered Cancel, so it passes.
            Emulator.AnswerNextMessageBox(MessageBoxResult.Cancel);
            Assert.False(BackgroundFileHelper.CheckBeforeDownload2(1));
            Assert.True(BackgroundFileHelper.CheckBeforeDownload2(1));

            Emulator.NetworkType = NetworkInterfaceType.None;
            // With no network the check refuses without asking and shows the network-not-available
            // message.
            Assert.False(BackgroundFileHelper.CheckBeforeDownload2(1));
            Assert.Contains(Emulator.Shown, s => s.Contains(PromtMessage.NetworkIsNotVilable));
        }
    }

    public class NetworkHelperTests : PhoneTest
    {
        [Fact]
        public void Network_types_are_named_and_numbered()
        {
            // A freshly reset emulator reports WiFi.
            Assert.Equal(NetworkHelper.WiFi, NetworkHelper.GetNetWorkType());
            Emulator.NetworkType = NetworkInterfaceType.MobileBroadbandCdma;
            Assert.Equal(NetworkHelper.CDMA, NetworkHelper.GetNetWorkType());
            Emulator.NetworkType = NetworkInterfaceType.None;
            Assert.Equal(NetworkHelper.NONET, NetworkHelper.GetNetWorkType());

            // GetNetWorkTypeNumber maps each type name to the number the test expects.
            Assert.Equal(1, NetworkHelper.GetNetWorkTypeNumber(NetworkHelper.WiFi));
            Assert.Equal(8, NetworkHelper.GetNetWorkTypeNumber(NetworkHelper.ETHERNET));
            Assert.Equal(4, NetworkHelper.GetNetWorkTypeNumber(NetworkHelper.CDMA));
        }

        [Fact]
        public void The_page_check_reports_the_type_to_its_handler()
        {
            Emulator.NetworkType = NetworkInterfaceType.MobileBroadbandGsm;
            // The page check reports through its handler, with the type name as sender. A
            // BlockingCollection lets the test thread wait up to Patience for that report.
            var reported = new System.Collections.Concurrent.BlockingCollection<object>();
            var page = Emulator.Ui(() => new PhoneApplicationPage());
            page.GetNetWorkType((sender, e) => reported.Add(sender));
            Assert.True(reported.TryTake(out object type, Patience));
            Assert.Equal(NetworkHelper.GSM, type);
        }
    }

    public class DordatorProgressBarTests : PhoneTest
    {
        [Fact]
        public void Caption_and_bar_follow_the_properties()
        {
            Emulator.Ui(() =>
            {
                // The control is created and read on the UI thread, and FindName reaches its named
                // caption and bar.
                var bar = new DordatorProgressBar();
                var caption = (System.Windows.Controls.TextBlock)bar.FindName("txtProgressBarText");
                var progress = (PerformanceProgressBar)bar.FindName("moreProgressBar");

                bar.Text = "加载中";
                Assert.Equal("加载中", caption.Text);

                // Turning progress on makes the bar indeterminate and shows the caption.
                bar.IsOnProgress = true;
                Assert.True(progress.IsIndeterminate);
                Assert.Equal(Visibility.Visible, caption.Visibility);

                // IsShowText can hide the caption while progress runs.
                bar.IsShowText = Visibility.Collapsed;
                Assert.Equal(Visibility.Collapsed, caption.Visibility);
                bar.IsShowText = Visibility.Visible;

                // Turning progress off collapses the caption even though IsShowText is Visible
                // again.
                bar.IsOnProgress = false;
                Assert.False(progress.IsIndeterminate);
                Assert.Equal(Visibility.Collapsed, caption.Visibility);
            });
        }
    }

    public class OperationTests : PhoneTest
    {
        /// <summary>
        /// Writes the text to a temp file with a unique name and returns its file uri.
        /// </summary>
        static Uri File(string text)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            System.IO.File.WriteAllText(path, text);
            return new Uri(path);
        }

        /// <summary>
        /// Missing points to a unique temp path that is never written, so every load of it fails.
        /// </summary>
        static readonly Uri Missing = new Uri(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml"));

        [Fact]
        public void Loaders_hand_back_the_document_text_and_stream()
        {
            var uri = File("<response><header><respcode>0</respcode></header></response>");
            LoadOperation xml = null;
            ILoadOperation info = null;
            OperationArgs json = null;
            Emulator.Ui(() =>
            {
                // XmlPraser starts loading from its constructor, while the other two loaders start
                // through Load. The test waits until all three callbacks have set their fields.
                new XmlPraser(uri, op => xml = op);
                new LoadInfoOperation().Load(uri, op => info = op);
                new LoadJsonOperation().Load(uri, args => json = args);
            });
            Assert.True(Emulator.WaitFor(() => xml != null && info != null && json != null, Patience));
            Assert.Equal("0", xml.XDoc.Root.Element("header").Element("respcode").Value);
            // InitInfo holds the raw response text, and the JSON loader hands back the response as
            // a Stream.
            Assert.Contains("<respcode>0</respcode>", info.LoadEntity.InitInfo);
            Assert.False(json.HasError);
            Assert.IsAssignableFrom<Stream>(json.Response);
        }

        [Fact]
        public void Loaders_report_a_failed_request()
        {
            LoadOperation xml = null;
            ILoadOperation info = null;
            OperationArgs json = null;
            Emulator.Ui(() =>
            {
                new LoadOperation().Load(Missing, op => xml = op);
                new LoadInfoOperation().Load(Missing, op => info = op);
                new LoadJsonOperation().Load(Missing, args => json = args);
            });
            Assert.True(Emulator.WaitFor(() => xml != null && info != null && json != null, Patience));
            Assert.NotNull(xml.LoadException);
            Assert.Null(xml.XDoc);
            Assert.NotNull(info.LoadException);
            Assert.Null(info.LoadEntity);
            Assert.True(json.HasError);
            // The LoadInfoOperation overload that takes an Action<OperationArgs> throws
            // NotSupportedException, and a null uri makes the XmlPraser constructor throw
            // NullReferenceException.
            Assert.Throws<NotSupportedException>(() => new LoadInfoOperation().Load(Missing, (Action<OperationArgs>)(a => { })));
            Assert.Throws<NullReferenceException>(() => new XmlPraser(null, op => { }));
        }
    }
}

namespace VelveNix.Tests
{
    public class LibraryControlTests : PhoneTest
    {
        [Fact]
        public void Watermark_shows_only_while_the_box_is_empty()
        {
            // The box is created on the UI thread and checked through its visual state name.
            var box = Emulator.Ui(() => new WatermarkTextBox { WatermarkText = "输入片名或主演(可用拼音)" });
            Assert.Equal("WatermarkShown", Emulator.StateOf(box));
            Emulator.Type(box, "变形金刚");
            Assert.Equal("WatermarkHidden", Emulator.StateOf(box));
            // Clearing the text brings the watermark back.
            Emulator.Type(box, "");
            Assert.Equal("WatermarkShown", Emulator.StateOf(box));
        }
    }
}

namespace VelveNix.Tests
{
    public class GetVideoUrlTests : PhoneTest
    {
        [Fact]
        public void Episode_addresses_resolve_to_stream_urls_and_failures_are_reported()
        {
            string url = null, badUrl = "unset";
            Exception error = null, badError = null;
            Emulator.Ui(() =>
            {
                // The callback receives the stream url, two more values and an exception; it is
                // called once for each address.
                var resolver = new GetVideoUrl();
                resolver.GetUrl("http://media.sylevo.example/episode/500401", (u, cdn, oversea, e) => { url = u; error = e; });
                resolver.GetUrl("http://media.sylevo.example/episode/1", (u, cdn, oversea, e) => { badUrl = u; badError = e; });
            });
            // The wait ends when the good address has given either a url or an error and the bad
            // address has reported an error.
            Assert.True(Emulator.WaitFor(() => (url != null || error != null) && badError != null, Patience));
            Assert.Null(error);
            Assert.Equal("http://media.sylevo.example/video/500401.mp4", url);
            // The failing callback overwrites "unset" with null, so a failure also passes no url.
            Assert.Null(badUrl);
        }
    }
}
