/*
 * Runs the whole app on the emulated phone, starting at its home page. Each test starts the app
 * and moves between pages with Emulator taps, clicks, back presses and lifecycle calls. It then
 * checks the results in view models, the isolated store, the push channel, scheduled actions,
 * start tiles and Emulator.Shown, the log of what the phone displayed. Page waits, polling and
 * resource and element lookups come from the AppTest base. Loading that happens in the background
 * is checked with Until rather than asserted at once.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net;
using Microsoft.Phone.Notification;
using Microsoft.Phone.Scheduler;
using Microsoft.Phone.Shell;
using PhoneStandIn;
using VelveNix.Library.Helper;
using VelveNix.View;
using VelveNix.ViewModel;
using Xunit;

namespace VelveNix.Tests
{
    public class HomeTests : AppTest
    {
        [Fact]
        public void Home_page_loads_focus_categories_rankings_and_schedules_the_agent()
        {
            // StartAtHome returns the MainPage instance. The view model is taken from the app
            // resources by its key, so it is the same object the page binds to.
            var home = StartAtHome();
            var vm = Resource<MainPageViewModel>("MainPageViewModelDataSource");
            // Rankings and the scheduled agent both arrive in the background, so each is polled
            // with Until; the agent is looked up by name in ScheduledActionService.
            Assert.True(Until(() => vm.EasyRanks != null && vm.EasyRanks.Count > 0));
            Assert.True(Until(() => ScheduledActionService.Find("DORDATORAgent") != null));
            Assert.NotNull(vm.Focus);
            Assert.Contains(vm.IndexCategories, c => c.Name == "电视剧");
            // The version held here is the one that the update check reports further down.
            Assert.Equal("2.1", VelveNix.App.LatestVersion);

            // Application bar items belong to the page, so they are read on the UI thread through
            // Emulator.Ui and copied into a list.
            var menu = Emulator.Ui(() => home.ApplicationBar.MenuItems.Cast<ApplicationBarMenuItem>().ToList());
            Emulator.Click(menu.First(m => m.Text == "检查更新"));
            Emulator.Click(menu.First(m => m.Text == "评价"));
            // The update check shows the current-version message with the latest version "2.1"
            // appended. The review item opens the marketplace review task. A null Terminated shows
            // that neither click ended the app.
            Assert.Contains("MessageBox: " + PromtMessage.MsgCurrentVersion + "2.1", Emulator.Shown);
            Assert.Contains("Marketplace: review of this app", Emulator.Shown);
            Assert.Null(Emulator.Terminated);

            // Leaving home writes the hub items whose images are cached: here only the focus one.
            var store = IsolatedStorageFile.GetUserStoreForApplication();
            var focus = vm.Focus.SmallAlbumCollection[0];
            store.CreateDirectory("ImageCache");
            // An empty file, named by the loader's parse path for the focus image url, is enough
            // to make that image count as cached.
            store.CreateFile("ImageCache/" + Delay.LowProfileImageLoader.GetParsePath(focus.FocusImgUrl)).Close();
            Emulator.Tap(Named<System.Windows.Controls.Grid>(home, "RecordsGrid"));
            WaitForPage<PlayRecordsPage>();
            // Exactly one hub item is written, for the focus album, because no other hub item has
            // a cache file.
            Assert.Single(Emulator.Shown, l => l.StartsWith("MediaHub: new item " + focus.Title));
        }

        [Fact]
        public void Confirming_exit_at_home_after_a_hub_launch_closes_the_app()
        {
            // Starting with newVideo in the query opens the detail page directly, as a hub launch
            // does. The first back returns to home and the second back leaves home.
            Start("/MainPage.xaml?newVideo=100004_2");
            WaitForPage<DetailPage>();
            Emulator.Back();
            WaitForPage<MainPage>();
            Emulator.Back();
            // Back at home, the exit message is shown and the test expects the app to report that
            // it was closed.
            Assert.Contains(Emulator.Shown, l => l.Contains(PromtMessage.ExitAppMsg));
            Assert.Contains("Closed: the app was closed", Emulator.Shown);
        }

        [Fact]
        public void Push_channel_is_opened_bound_and_its_address_kept()
        {
            StartAtHome();
            var store = IsolatedStorageFile.GetUserStoreForApplication();
            // The settings file is polled because it appears only after the channel has produced
            // its uri, which becomes the file's first line.
            Assert.True(Until(() => store.FileExists("VelveNixSettings.dat")));
            // The channel is found by its registered name, spelled exactly as the app opens it.
            var channel = HttpNotificationChannel.Find("VelveNixUpadatesChannel");
            using (var reader = new StreamReader(store.OpenFile("VelveNixSettings.dat", FileMode.Open)))
            {
                Assert.Equal(channel.ChannelUri.ToString(), reader.ReadLine());
            }
            // The channel must also be bound to shell toasts, not just opened.
            Assert.True(channel.IsShellToastBound);
        }

        [Fact]
        public void Tombstoned_detail_page_comes_back_with_its_album_and_device_id()
        {
            StartAtHome();
            // An album with more than one episode is picked, so the episode count restored after
            // tombstoning is a meaningful check.
            var album = Emulator.Ui(() => VelveNix.App.AppAlbums.First(a => a.EpisodeCollection.Count > 1));
            // Setting SmallCurrentAlbum on the shared view model before navigating is what selects
            // the album the detail page loads.
            Emulator.Ui(() => Resource<AlbumViewModel>("AlbumViewModelDataSource").SmallCurrentAlbum = new Model.SmallAlbum { Id = album.Id });
            Emulator.Navigate("/View/DetailPage.xaml");
            WaitForPage<DetailPage>();

            // Deactivating, tombstoning and then FreshProcess drop all in-memory state, so
            // Reactivate rebuilds the App. Only what was saved on deactivation can bring back the
            // album and the device id.
            Emulator.Deactivate();
            Emulator.Tombstone();
            FreshProcess();
            Emulator.Reactivate(typeof(VelveNix.App));

            WaitForPage<DetailPage>();
            var avm = Resource<AlbumViewModel>("AlbumViewModelDataSource");
            // The restored list must hold every episode of the album, not just any data.
            Assert.True(Until(() => avm.DetailData != null && avm.DetailData.Count == album.EpisodeCollection.Count));
            Assert.Equal(album.Id, avm.CurrentAlbum.Id);
            Assert.Equal(DeviceInfo.GetDeviceUniqueId(), VelveNix.App.CurrentContext.Did);
            Assert.Null(Emulator.Terminated);
        }

        [Fact]
        public void Closing_sends_the_exit_ping()
        {
            StartAtHome();
            // The proxy answers every request with an empty body and queues each request line in
            // Requests. It is disposed at the end of the block.
            using (var proxy = new TestProxy(line => ""))
            {
                Emulator.Close();
                // TryTake waits up to Patience (20 seconds) for a request line.
                Assert.True(proxy.Requests.TryTake(out string request, Patience));
                // The exit url is compared with the whole request line, so the method, the path
                // and HTTP/1.1 must all match.
                Assert.Equal("GET " + UrlHelper.MakeExitAppUrl() + " HTTP/1.1", request);
            }
        }

        [Fact]
        public void A_paused_service_shows_the_servers_message_and_quits()
        {
            // Only the init call is answered, with respcode 1 and a server message; the lambda
            // returns null for every other request line.
            using (new TestProxy(line => line.Contains("/api/init?")
                ? "<response><header><respcode>1</respcode></header><result><message>服务器维护中</message></result></response>"
                : null))
            {
                Start();
                // Start does not wait for home here, because the failed init ends the app and
                // Terminated becomes non-null.
                Assert.True(Until(() => Emulator.Terminated != null));
            }
            // The app ends through a QuitException, after showing the server's message text
            // unchanged.
            Assert.IsType<QuitException>(Emulator.Terminated);
            Assert.Contains("MessageBox: 服务器维护中", Emulator.Shown);
        }

        [Fact]
        public void An_unreachable_server_shows_the_search_error_panel()
        {
            StartAtHome();
            // DefaultWebProxy is process-wide, so the previous proxy is kept and restored in
            // finally. Otherwise later tests would inherit the refusing proxy.
            var proxy = WebRequest.DefaultWebProxy;
            // Nothing listens on port 1: every request is refused.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:1");
            try
            {
                // The search key is UTF-8 encoded by Utility.ToUTF8 before it goes into the query
                // string.
                Emulator.Navigate("/View/SearchResult.xaml?searchkey=" + Utility.ToUTF8("青石巷"));
                var result = WaitForPage<SearchResult>();
                var panel = Named<System.Windows.UIElement>(result, "DataErrGrid");
                // The error grid is polled because it becomes visible only after the refused
                // request has failed.
                Assert.True(Until(() => panel.Visibility == System.Windows.Visibility.Visible));
            }
            finally
            {
                WebRequest.DefaultWebProxy = proxy;
            }
        }

        [Fact]
        public void First_run_introduction_swipes_away_and_offers_the_start_tile()
        {
            var home = StartAtHome();
            var intro = Named<System.Windows.UIElement>(home, "IntroductionGrid");
            // On a fresh store the first start shows the introduction over the home page.
            Assert.Equal(System.Windows.Visibility.Visible, Emulator.Ui(() => intro.Visibility));
            // A predicate that is always true returns the first Pivot found inside the
            // introduction.
            var pivot = Emulator.Find<Microsoft.Phone.Controls.Pivot>(intro, p => true);
            var pages = Emulator.Ui(() => pivot.Items.Cast<System.Windows.UIElement>().ToList());

            // A swipe to the left on the last page closes it.
            Emulator.Swipe(pages[1], -500);

            // The offer to pin comes once the app bar is back; pinning then leaves the app.
            Assert.True(Until(() => ShellTile.ActiveTiles.Any(t => t.NavigationUri.OriginalString == "/MainPage.xaml")));
            // After the swipe and the pin, the introduction must be collapsed, not just scrolled
            // away.
            Assert.Equal(System.Windows.Visibility.Collapsed, Emulator.Ui(() => intro.Visibility));
        }
    }
}
