/*
 * Drives the app through the emulator as a user would, starting from a list or from a start URI,
 * and checks the album detail page, tiles, downloads and sharing. Results are read from controls
 * on the UI thread through Emulator.Ui, from the messages collected in Emulator.Shown, from
 * BackgroundTransferService.Requests, and from the records and files BackgroundFileHelper reports.
 * The private helpers at the end chain the navigation steps: OpenFromList or OpenFromTile reaches
 * a DetailPage, OpenChoice goes on to the episode picker, Choose ticks episodes and starts the
 * download, and OpenDownloadsFromAlbum walks back home and into the downloads list.
 */
using System;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using Microsoft.Phone.BackgroundTransfer;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Phone.Shell;
using PhoneStandIn;
using VelveNix.Library.Controls;
using VelveNix.Library.Helper;
using VelveNix.Model;
using VelveNix.View;
using VelveNix.ViewModel;
using Xunit;

namespace VelveNix.Tests
{
    /// <summary>Album detail (episodes, resume point, pin, tile and hub launch, share) and offline downloads.</summary>
    public class AlbumAndDownloadTests : AppTest
    {
        /// <summary>
        /// Start URI of album 100004 in category 2, the same pair the play record in the
        /// tile-launch test is written for. Choose names this album's episodes 青石巷 第N集.
        /// </summary>
        const string Tile = "/View/DetailPage.xaml?FromDetail=DetailPage100004_2";

        [Fact]
        public void Album_opened_from_a_list_shows_its_episodes_and_the_resume_point()
        {
            var detail = OpenFromList("电视剧", "青石巷");
            Assert.Equal("青石巷", Emulator.Ui(() => Named<DynamicTextBlock>(detail, "PageTitle").Text));
            Assert.Equal(12, Emulator.Ui(() => Named<ListBox>(detail, "lbEpisodeList").Items.Count));
            Assert.Equal("2012", Emulator.Ui(() => Named<TextBlock>(detail, "txtYear").Text));
            Assert.Equal("一条老巷里几户人家的悲欢离合。", Emulator.Ui(() => Named<TextBlock>(detail, "txtDescription").Text));

            // Playing an episode and backing out leaves a play record, which the detail page reads
            // when it is shown again. The resume line and the 续播.png icon come from that record.
            Emulator.Tap(Text(detail, "第3集"));
            WaitForPage<Player>();
            Emulator.Back();
            detail = WaitForPage<DetailPage>();
            Assert.Equal("第3集\n观看少于1分钟", Emulator.Ui(() => Named<TextBlock>(detail, "ShowPlayTime").Text));
            Assert.EndsWith("续播.png", PlayIcon(detail));
        }

        [Fact]
        public void Pinning_an_album_makes_its_tile_and_greys_the_pin_button()
        {
            var detail = OpenFromList("电视剧", "青石巷");
            Emulator.Click(Button(detail, "固定到桌面"));
            Assert.True(Until(() => ShellTile.ActiveTiles.Any(t => t.NavigationUri.OriginalString == Tile)));
            Emulator.RunUntilIdle(Patience);

            // RunUntilIdle lets the pin work finish first. The pin button's state is then read
            // again from the page WaitForPage returns after Activate(true).
            Emulator.Activate(true);
            detail = WaitForPage<DetailPage>();
            Assert.False(Emulator.Ui(() => Button(detail, "固定到桌面").IsEnabled));
        }

        [Fact]
        public void Tile_launch_opens_the_album_at_its_resume_point()
        {
            // The record is written before launch, so the tile opens straight at episode 5. The
            // 2700 seconds with MsgHistoryDesc show as 已看完.
            Watched(100004, 2, 5, "青石巷 第5集", 2700, PromtMessage.MsgHistoryDesc);

            var detail = OpenFromTile(Tile);
            Assert.Equal(12, Emulator.Ui(() => Named<ListBox>(detail, "lbEpisodeList").Items.Count));
            Assert.Equal("第5集\n已看完", Emulator.Ui(() => Named<TextBlock>(detail, "ShowPlayTime").Text));
            Assert.EndsWith("续播.png", PlayIcon(detail));
            Assert.False(Emulator.Ui(() => Button(detail, "固定到桌面").IsEnabled));

            // Back opens the home page instead of closing the app.
            Emulator.Back();
            WaitForPage<MainPage>();
            Assert.DoesNotContain(Emulator.Shown, s => s.StartsWith("Closed:"));
        }

        [Fact]
        public void Hub_item_opens_its_album()
        {
            Watched(100017, 6, 2, "快乐周末 第2集", 30, PromtMessage.MsgLessOneMinuters);
            var detail = OpenFromTile("/View/DetailPage.xaml?FromNewHub=NewHub100017_6");
            Assert.Equal("快乐周末", Emulator.Ui(() => Named<DynamicTextBlock>(detail, "PageTitle").Text));
            Assert.Equal(8, Emulator.Ui(() => Named<ListBox>(detail, "lbEpisodeList").Items.Count));
            // For 青石巷 the resume line shows only 第5集, but this hub launch shows the record's name
            // cut to 快乐周末 ....
            Assert.Equal("快乐周末 ...\n观看少于1分钟", Emulator.Ui(() => Named<TextBlock>(detail, "ShowPlayTime").Text));
            Assert.Equal(Visibility.Visible, Emulator.Ui(() => Named<FrameworkElement>(detail, "GuestPanel").Visibility));
            // Button uses FirstOrDefault, so null means the hub-launched page has no pin button at
            // all.
            Assert.Null(Button(detail, "固定到桌面"));
        }

        [Fact]
        public void Tile_of_an_album_the_server_does_not_have_returns_to_the_home_page()
        {
            Start("/View/DetailPage.xaml?FromDetail=DetailPage999999_2");
            WaitForPage<MainPage>();
        }

        [Fact]
        public void Hub_item_of_an_album_the_server_does_not_have_opens_the_home_page_without_an_error()
        {
            Exception unhandled = null;
            var app = PhoneHost.Phone.Start("/View/DetailPage.xaml?FromNewHub=NewHub999999_6");
            // The handler is attached on the UI thread and keeps the exception object. A null at
            // the end means no unhandled exception was reported while the home page came up.
            Emulator.Ui(() => app.UnhandledException += (s, e) => unhandled = e.ExceptionObject);
            WaitForPage<MainPage>();
            Assert.Null(unhandled);
        }

        [Fact]
        public void Album_is_shared_by_sms_email_and_weibo()
        {
            var detail = OpenFromTile(Tile);
            Emulator.Click(Menu(detail, "短信分享"));
            // The SMS text is FXMessage filled with the album title, after an empty recipient.
            Assert.Contains("Sms: to : " + string.Format(PromtMessage.FXMessage, "青石巷"), Emulator.Shown);
            Emulator.Click(Menu(detail, "邮件分享"));
            Assert.True(Until(() => Emulator.Shown.Contains("Email: to , subject 分享: "
                + string.Format(PromtMessage.FXEmail, "青石巷", "http://www.sylevo.example/album/100004.html"))));

            // The user backs out of the Weibo sign-in, then signs in.
            WeiboSdk.PageViews.AuthenticationView.OBrowserCancelled = null;
            // Null makes the login page call OBrowserCancelled instead of OAuth2VerifyCompleted.
            // The page resets SignInAnswer to Success as soon as it reads it, so the second share
            // below signs in.
            WeiboSdk.PageViews.AuthenticationView.SignInAnswer = null;
            Emulator.Click(Menu(detail, "分享到微博"));
            Assert.True(Until(() => WeiboSdk.PageViews.AuthenticationView.OBrowserCancelled != null));
            Emulator.RunUntilIdle(Patience);
            Assert.Same(detail, Emulator.Ui(() => Emulator.Frame.Content));
            Emulator.Click(Menu(detail, "分享到微博"));
            // The sign-in adds its token to the issued set. SdkNetEngine.RequestCmd shows a Weibo
            // entry only for such a token, and the cancelled attempt added none.
            var share = WaitForPage<Share>();
            Emulator.Click(Emulator.Ui(() => share.ApplicationBar.Buttons.Cast<ApplicationBarIconButton>().Single()));
            Assert.Same(detail, WaitForPage<DetailPage>());
            Assert.Single(Emulator.Shown, "Weibo: " + string.Format(PromtMessage.FXWeiBo, "青石巷"));
        }

        [Fact]
        public void Chosen_episodes_download_and_are_filed_listed_played_offline_and_deleted()
        {
            // A copy of episode 1 is already filed: the new download of it is dropped, not left behind.
            var store = IsolatedStorageFile.GetUserStoreForApplication();
            store.CreateDirectory("velvenixs");
            // By the numbering in Watched, tv_id 500401 is episode 1 of album 100004.
            store.CreateFile("velvenixs/500401.mp4").Dispose();
            var detail = OpenFromList("电视剧", "青石巷");
            var choice = OpenChoice(detail);
            Assert.Equal(12, Emulator.Ui(() => Named<ListBox>(choice, "lbEpisodeList").Items.Count));
            Choose(choice, 1, 2);
            WaitForPage<DetailPage>();
            Assert.Contains("Toast: " + PromtMessage.SuccessDownloadMsg, Emulator.Shown);

            var offline = OpenDownloadsFromAlbum();
            var list = Named<ListBox>(offline, "lbDownloads");
            // Both episodes are listed and every transfer has left the queue, including the one
            // for episode 1, whose copy was already filed.
            Assert.True(Until(() => list.Items.Count == 2 && !BackgroundTransferService.Requests.Any()));
            Assert.NotNull(Text(list, "青石巷 第1集"));
            Assert.NotNull(Text(list, "青石巷 第2集"));
            Assert.True(BackgroundFileHelper.IsLocalVideoExists("500401"));
            Assert.False(store.FileExists("shared/transfers/500401.mp4"));

            Emulator.NetworkType = NetworkInterfaceType.None;
            Emulator.Tap(Emulator.Find<Image>(list, i => ((SmallAlbum)i.DataContext).First_Tv_ID == 500401));
            var player = WaitForPage<Player>();
            var media = Emulator.Find<MediaElement>(player, m => true);
            Assert.True(Until(() => media.CurrentState == MediaElementState.Playing));

            Emulator.Back();
            offline = WaitForPage<OfflineDownloadPage>();
            Emulator.Click(Button(offline, "编辑"));
            // In edit mode each item has a CheckBox. Only episode 1's is ticked, so deleting
            // removes its file and leaves episode 2's.
            Emulator.SetChecked(Emulator.Find<CheckBox>(list, c => ((SmallAlbum)c.DataContext).First_Tv_ID == 500401), true);
            Emulator.Click(Button(offline, "删除"));
            Assert.True(Until(() => list.Items.Count == 1));
            Assert.False(BackgroundFileHelper.IsLocalVideoExists("500401"));
            Assert.True(BackgroundFileHelper.IsLocalVideoExists("500402"));
        }

        [Fact]
        public void Downloads_are_limited_to_three_a_day_and_five_at_a_time()
        {
            var detail = OpenFromTile(Tile);
            var choice = OpenChoice(detail);
            Choose(choice, 1, 2, 3, 4);
            // Four episodes exceed the three-a-day limit, and the whole choice is refused: a
            // toast, and no transfer queued.
            Assert.Contains("Toast: " + PromtMessage.FullDownloadsMsg, Emulator.Shown);
            Assert.Empty(BackgroundTransferService.Requests);
            // The picker stays open after the refusal. A second tap on episode 4 and a new
            // download click queue three transfers.
            Choose(choice, 4);
            WaitForPage<DetailPage>();
            Assert.True(Until(() => BackgroundTransferService.Requests.Count() == 3));

            // With three downloaded today, 离线 only repeats the toast and the picker does not open,
            // so the detail page stays the frame's content.
            Emulator.Click(Button(detail, "离线"));
            Emulator.RunUntilIdle(Patience);
            Assert.Equal(2, Emulator.Shown.Count(s => s == "Toast: " + PromtMessage.FullDownloadsMsg));
            Assert.Same(detail, Emulator.Ui(() => Emulator.Frame.Content));

            // A later day, the three transfers still queued: the count the app stored is of a past day.
            IsolatedStorageSettings.ApplicationSettings["DownloadTimelimit"] = "2012_6_1_3";
            Choose(OpenChoice(detail), 4, 5, 6);
            WaitForPage<DetailPage>();
            // Three transfers still queued plus two new ones reach the cap of five. Of episodes 4,
            // 5 and 6, the last one (tv_id 500406) is left out.
            Assert.True(Until(() => BackgroundTransferService.Requests.Count() == 5));
            Assert.DoesNotContain(BackgroundTransferService.Requests, r => r.RequestUri.AbsolutePath == "/video/500406.mp4");
            Choose(OpenChoice(detail), 7);
            // With five transfers queued, one more episode is refused with tooManyTask and the
            // queue stays at five.
            Assert.Contains("Toast: " + PromtMessage.tooManyTask, Emulator.Shown);
            Assert.Equal(5, BackgroundTransferService.Requests.Count());
        }

        [Fact]
        public void A_single_episode_album_downloads_from_its_page_once_and_a_waiting_download_is_deleted_or_starts_on_wifi()
        {
            var detail = OpenFromList("电影", "远山的回声");
            Emulator.Tap(Named<UIElement>(detail, "PlayImage"));
            WaitForPage<Player>();
            Emulator.Back();
            detail = WaitForPage<DetailPage>();

            // The stream address cannot be had: the user is told and may download again.
            using (new TestProxy(line => null))
            {
                // For this one-episode album, 离线 starts the download from the detail page itself
                // rather than opening the picker.
                Emulator.Click(Button(detail, "离线"));
                Assert.True(Until(() => Emulator.Shown.Contains("MessageBox: " + PromtMessage.NetworkDataError)));
            }
            Emulator.RunUntilIdle(Patience);
            Assert.Same(detail, Emulator.Ui(() => Emulator.Frame.Content));
            // Nothing is recorded for album 100001 after the failed address lookup, so the
            // download can be tried again.
            Assert.Null(BackgroundFileHelper.GetAlbumsFromAlbumid2(100001));

            // On cellular the download is confirmed (OK) and waits for Wi-Fi.
            Emulator.NetworkType = NetworkInterfaceType.MobileBroadbandGsm;
            Emulator.Click(Button(detail, "离线"));
            Assert.True(Until(() => BackgroundTransferService.Requests.Any()));
            Emulator.RunUntilIdle(Patience);
            // After the confirmation the single transfer waits for Wi-Fi. The page's button turns
            // to 已经离线 and is disabled, so the album cannot be queued twice.
            Assert.Equal(TransferStatus.WaitingForWiFi, Assert.Single(BackgroundTransferService.Requests).TransferStatus);
            Assert.False(Emulator.Ui(() => Button(detail, "已经离线").IsEnabled));

            var offline = OpenDownloadsFromAlbum();
            // Unfinished transfers are on the pivot's second item, in lbDownloads2, shown as
            // 等待wifi接入.
            Emulator.Select(Named<Pivot>(offline, "PivotDownload"), 1);
            var list = Named<ListBox>(offline, "lbDownloads2");
            Assert.NotNull(Text(list, "等待wifi接入"));
            Emulator.Click(Button(offline, "编辑"));
            Emulator.SetChecked(Emulator.Find<CheckBox>(list, c => true), true);
            Emulator.Click(Button(offline, "删除"));
            // Deleting the waiting item cancels its transfer and drops its record, leaving album
            // 100001 unrecorded again.
            Assert.True(Until(() => !BackgroundTransferService.Requests.Any()));
            Assert.Null(BackgroundFileHelper.GetAlbumsFromAlbumid2(100001));

            // Downloaded again, it starts once the phone is on Wi-Fi and is filed.
            Emulator.Back();
            Emulator.Click(Button(OpenFromList(WaitForPage<MainPage>(), "电影", "远山的回声"), "离线"));
            Assert.True(Until(() => BackgroundTransferService.Requests.Any()));
            list = Named<ListBox>(OpenDownloadsFromAlbum(), "lbDownloads");
            Emulator.Deactivate();
            Emulator.Activate(true);
            // The queued transfer only completes once NetworkType becomes Wireless80211. It is
            // then filed into the first list.
            Emulator.NetworkType = NetworkInterfaceType.Wireless80211;
            Assert.True(Until(() => list.Items.Count == 1 && !BackgroundTransferService.Requests.Any()));
            Assert.NotNull(Text(list, "远山的回声"));
            Emulator.RunUntilIdle(Patience);
            Assert.Single(Emulator.Shown, "Toast: " + string.Format(PromtMessage.titleDownloadMsg, "远山的回声"));
        }

        [Fact]
        public void A_chosen_episode_that_cannot_be_queued_is_reported_and_the_others_are_queued()
        {
            var detail = OpenFromTile(Tile);
            // A transfer into episode 1's file is already queued, so the service refuses episode 1.
            BackgroundTransferService.Add(new BackgroundTransferRequest(new Uri("http://media.sylevo.example/video/500401.mp4"))
            {
                DownloadLocation = new Uri("shared/transfers/500401.mp4", UriKind.Relative)
            });
            Choose(OpenChoice(detail), 1, 2);
            WaitForPage<DetailPage>();
            // Two requests remain: the one added above and episode 2's. Episode 1's submission
            // fails with the service's duplicate-location message, shown as a MessageBox.
            Assert.True(Until(() => BackgroundTransferService.Requests.Count() == 2));
            Assert.Contains("MessageBox: A request with the same DownloadLocation URI has already been submitted", Emulator.Shown);
            Assert.Contains(BackgroundTransferService.Requests, r => r.RequestUri.AbsolutePath == "/video/500402.mp4");
            // Only episode 2 (tv_id 500402) is recorded under album 100004. The refused episode 1
            // leaves no record.
            Assert.Equal("500402", Assert.Single(BackgroundFileHelper.GetAlbumsFromAlbumid2(100004)).Element("episodes").Element("episode").Element("tv_id").Value);

            // The stream address cannot be had: the user is told and nothing is recorded.
            using (new TestProxy(line => null))
            {
                Choose(OpenChoice(detail), 3);
                Assert.True(Until(() => Emulator.Shown.Contains("MessageBox: " + PromtMessage.NetworkDataError)));
            }
            Emulator.RunUntilIdle(Patience);
            Assert.Same(detail, Emulator.Ui(() => Emulator.Frame.Content));
            Assert.Single(BackgroundFileHelper.GetAlbumsFromAlbumid2(100004));
        }

        [Fact]
        public void Without_a_network_downloading_and_sharing_say_so()
        {
            var detail = OpenFromTile(Tile);
            var choice = OpenChoice(detail);
            Emulator.NetworkType = NetworkInterfaceType.None;
            // Without a network the choice is refused with a toast before any transfer is queued.
            Choose(choice, 1);
            Assert.Contains("Toast: " + PromtMessage.NetworkIsNotVilable, Emulator.Shown);
            Assert.Empty(BackgroundTransferService.Requests);

            // The picker stays open after the refusal, so Back is needed to reach the detail page.
            Emulator.Back();
            WaitForPage<DetailPage>();
            Emulator.Click(Menu(detail, "邮件分享"));
            Emulator.Click(Menu(detail, "分享到微博"));
            // E-mail and Weibo sharing each show the same text as a MessageBox, two in all, and no
            // e-mail is composed.
            Assert.Equal(2, Emulator.Shown.Count(s => s == "MessageBox: " + PromtMessage.NetworkIsNotVilable));
            Assert.DoesNotContain(Emulator.Shown, s => s.StartsWith("Email:"));
            Assert.Same(detail, Emulator.Ui(() => Emulator.Frame.Content));
        }

        /// <summary>A play record as the player leaves it when the user stops watching.</summary>
        static void Watched(int albumId, int categoryId, int order, string tvName, int seconds, string desc)
        {
            // The tv_id is 500000 + albumId % 1000 * 100 + order. Album 100004, order 5 gives 4 *
            // 100 = 400, so 500405. Album 100017, order 2 gives 501702. The download tests rely on
            // this numbering for 500401 and 500402.
            LocalFileHelper.HistoryAdd(new XElement("album", new XElement("album_id", albumId), new XElement("category_id", categoryId),
                new XElement("episodes", new XElement("episode", new XElement("order", order), new XElement("tv_id", 500000 + albumId % 1000 * 100 + order),
                    new XElement("tv_name", tvName), new XElement("played_time", seconds), new XElement("desc", desc)))));
        }

        static DetailPage OpenFromList(string category, string title)
        {
            return OpenFromList(StartAtHome(), category, title);
        }

        static DetailPage OpenFromList(MainPage home, string category, string title)
        {
            // The category and title TextBlocks are found by exact text, and their parent element
            // is the one tapped.
            Emulator.Tap((UIElement)Text(home, category).Parent);
            Emulator.Tap((UIElement)Text(WaitForPage<IndexSecondPage>(), title).Parent);
            return WaitForPage<DetailPage>();
        }

        /// <summary>From an album opened from a list, back to the home page and on to the downloads.</summary>
        static OfflineDownloadPage OpenDownloadsFromAlbum()
        {
            // The two Backs assume the album was opened from a list: DetailPage back to
            // IndexSecondPage, then to MainPage, whose DownloadGrid opens the downloads page.
            Emulator.Back();
            WaitForPage<IndexSecondPage>();
            Emulator.Back();
            Emulator.Tap(Named<UIElement>(WaitForPage<MainPage>(), "DownloadGrid"));
            return WaitForPage<OfflineDownloadPage>();
        }

        static DetailPage OpenFromTile(string uri)
        {
            Start(uri);
            var detail = WaitForPage<DetailPage>();
            // Returns only once the episode list has items, so callers can read or choose episodes
            // right away.
            Assert.True(Until(() => Named<ListBox>(detail, "lbEpisodeList").Items.Count > 0));
            return detail;
        }

        /// <summary>Taps 离线 once the episodes are ready (the user sees the list first).</summary>
        static PrepareDownloadPage OpenChoice(DetailPage detail)
        {
            // The AlbumViewModel is read from the resources under AlbumViewModelDataSource. Its
            // DetailAlbums must be filled before 离线 is clicked.
            var avm = Resource<AlbumViewModel>("AlbumViewModelDataSource");
            Assert.True(Until(() => avm.DetailAlbums != null && avm.DetailAlbums.Count > 0));
            Emulator.Click(Button(detail, "离线"));
            return WaitForPage<PrepareDownloadPage>();
        }

        static void Choose(PrepareDownloadPage choice, params int[] orders)
        {
            foreach (int order in orders)
            {
                // Names are built as 青石巷 第N集, so Choose fits only that album's picker. The button
                // labelled download then submits the taps.
                Emulator.Tap(Text(choice, "青石巷 第" + order + "集"));
            }
            Emulator.Click(Button(choice, "download"));
        }

        static TextBlock Text(UIElement root, string text)
        {
            return Emulator.Find<TextBlock>(root, t => t.Text == text);
        }

        static string PlayIcon(DetailPage detail)
        {
            // The cast assumes the play icon's Source is a BitmapImage. Its original URI string is
            // returned for the icon checks.
            return Emulator.Ui(() => ((BitmapImage)Named<Image>(detail, "PlayImage").Source).UriSource.OriginalString);
        }

        static ApplicationBarIconButton Button(PhoneApplicationPage page, string text)
        {
            return Emulator.Ui(() => page.ApplicationBar.Buttons.Cast<ApplicationBarIconButton>().FirstOrDefault(b => b.Text == text));
        }

        static ApplicationBarMenuItem Menu(PhoneApplicationPage page, string text)
        {
            // Unlike Button, Menu uses First and throws when no menu item has the text.
            return Emulator.Ui(() => page.ApplicationBar.MenuItems.Cast<ApplicationBarMenuItem>().First(m => m.Text == text));
        }
    }
}
