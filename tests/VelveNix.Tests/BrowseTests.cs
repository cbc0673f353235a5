using System.IO.IsolatedStorage;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using PhoneStandIn;
using VelveNix.Library.Helper;
using VelveNix.View;
using VelveNix.ViewModel;
using Xunit;

namespace VelveNix.Tests
{
    /// <summary>Category tabs, channel lists, rankings and search.</summary>
    public class BrowseTests : AppTest
    {
        /// <summary>
        /// Matches the first TextBlock under root whose Text equals text exactly and fails the test
        /// at once when there is none, so the tap and pin helpers never act on null.
        /// </summary>
        static TextBlock Text(UIElement root, string text)
        {
            var block = Emulator.Find<TextBlock>(root, t => t.Text == text);
            Assert.NotNull(block);
            return block;
        }

        /// <summary>Taps the list item (its template's panel) that shows the text.</summary>
        static void TapItem(UIElement root, string text)
        {
            var block = Text(root, text);
            // The parent is read and cast inside Emulator.Ui like every other element access here;
            // the cast throws if the template's root is not a UIElement.
            Emulator.Tap(Emulator.Ui(() => (UIElement)block.Parent));
        }

        /// <summary>Holds the list item that shows the text and picks its context menu's only entry.</summary>
        static void PinItem(UIElement root, string text)
        {
            var block = Text(root, text);
            // The context menu is attached to the same parent panel that TapItem taps; Items[0]
            // needs the menu to hold at least one entry.
            var menu = Emulator.Ui(() => ContextMenuService.GetContextMenu(block.Parent));
            Emulator.Click(Emulator.Ui(() => (MenuItem)menu.Items[0]));
        }

        /// <summary>
        /// Returns the active tile whose navigation URI matches uri exactly as the app wrote it,
        /// such as "/View/ListTest.xaml?FromChannel=Channel2", or null when none does.
        /// </summary>
        static ShellTile Tile(string uri)
        {
            return ShellTile.ActiveTiles.FirstOrDefault(t => t.NavigationUri.OriginalString == uri);
        }

        /// <summary>
        /// Looked up on every access rather than kept in a field, so it always reflects the
        /// instance the app's resources hold at that moment.
        /// </summary>
        static AlbumCollectionViewModel Albums
        {
            get { return Resource<AlbumCollectionViewModel>("AlbumCollectionViewModelDataSource"); }
        }

        [Fact]
        public void Category_and_focus_open_their_tab_and_an_album_opens_its_detail()
        {
            var home = StartAtHome();
            // The 电视剧 entry of the focus list opens IndexSecondPage with that category's tab
            // already selected, which is index 2 of the 12 tabs.
            TapItem(Named<ListBox>(home, "lbIndexFocus"), "电视剧");
            var page = WaitForPage<IndexSecondPage>();
            var pivot = Named<Pivot>(page, "pivotIndexCategories");
            // The focus tab, then one per category.
            Assert.True(Until(() => pivot.Items.Count == 12 && pivot.SelectedIndex == 2));
            var tab = Emulator.Ui(() => (PivotItem)pivot.SelectedItem);
            Assert.Equal("电视剧", Emulator.Ui(() => tab.Header));
            TapItem(tab, "青石巷");
            WaitForPage<DetailPage>();
            // The album tapped in the tab becomes SmallCurrentAlbum, so its Id ties the detail
            // page to the tapped item.
            Assert.Equal(100004, Resource<AlbumViewModel>("AlbumViewModelDataSource").SmallCurrentAlbum.Id);

            // Two Backs leave DetailPage and then IndexSecondPage, returning to the home page.
            Emulator.Back();
            Emulator.Back();
            WaitForPage<MainPage>();
            // The focus image opens the same page on tab 0, the focus tab, which must show the
            // focus item's title.
            Emulator.Tap(Named<UIElement>(home, "FocusImg"));
            page = WaitForPage<IndexSecondPage>();
            pivot = Named<Pivot>(page, "pivotIndexCategories");
            Assert.True(Until(() => pivot.Items.Count == 12 && pivot.SelectedIndex == 0));
            Text(Emulator.Ui(() => (PivotItem)pivot.SelectedItem), "走遍江南：水乡之美");
        }

        [Fact]
        public void Category_page_that_fails_to_load_offers_the_error_panel_and_refresh_loads_it()
        {
            StartAtHome();
            IndexSecondPage page;
            // Inside the using block every request gets null back, so the page's load fails and
            // DataErrGrid must appear; after disposal requests reach the server again, so the
            // Refresh button can fill the 12 tabs and the pivot takes taps again.
            using (new TestProxy(line => null))
            {
                Emulator.Navigate("/View/IndexSecondPage.xaml");
                page = WaitForPage<IndexSecondPage>();
                var panel = Named<UIElement>(page, "DataErrGrid");
                Assert.True(Until(() => panel.Visibility == Visibility.Visible));
            }
            var pivot = Named<Pivot>(page, "pivotIndexCategories");
            Emulator.Click(Emulator.Find<Button>(page, b => (string)b.Content == "Refresh"));
            Assert.True(Until(() => pivot.Items.Count == 12 && pivot.IsHitTestVisible));
        }

        [Fact]
        public void Category_page_restored_after_tombstoning_opens_again_ready()
        {
            var home = StartAtHome();
            TapItem(Named<ListBox>(home, "lbIndexFocus"), "电视剧");
            WaitForPage<IndexSecondPage>();
            // Deactivate and Tombstone drop the app, FreshProcess resets statics as a new process
            // would have them, and Reactivate restores the page, which must then rebuild its 12
            // tabs with no data left over in memory.
            Emulator.Deactivate();
            Emulator.Tombstone();
            FreshProcess();
            Emulator.Reactivate(typeof(VelveNix.App));
            var page = WaitForPage<IndexSecondPage>();
            Assert.True(Until(() => Named<Pivot>(page, "pivotIndexCategories").Items.Count == 12));

            // Reopening the page by plain navigation after the restore must also fill the tabs and
            // end with the pivot accepting taps.
            Emulator.Back();
            WaitForPage<MainPage>();
            Emulator.Navigate("/View/IndexSecondPage.xaml");
            page = WaitForPage<IndexSecondPage>();
            var pivot = Named<Pivot>(page, "pivotIndexCategories");
            Assert.True(Until(() => pivot.Items.Count == 12 && pivot.IsHitTestVisible));
        }

        [Fact]
        public void Channel_opens_on_its_newest_page_loads_a_tab_when_selected_and_the_next_page_at_the_end()
        {
            var home = StartAtHome();
            TapItem(Named<ListBox>(home, "lbChannels"), "公开课");
            var page = WaitForPage<ListTest>();
            var vm = Albums;
            // Opening a channel loads only the newest list, 10 items, and leaves the hot list
            // empty until its tab is selected.
            Assert.True(Until(() => vm.AlbumsNew != null && vm.AlbumsNew.Count == 10));
            Assert.Equal("趣味物理", vm.AlbumsNew[0].Title);
            Assert.Empty(vm.AlbumsHot);

            // Selecting pivot index 1 is what triggers the hot list to load.
            Emulator.Select(Named<Pivot>(page, "pivotSortTypes"), 1);
            Assert.True(Until(() => vm.AlbumsHot.Count == 10));

            Emulator.ScrollToEnd(Named<ListBox>(page, "New"));
            Assert.True(Until(() => vm.AlbumsNew.Count == 11));
            Text(Named<ListBox>(page, "New"), "音乐欣赏");
            Assert.Equal(10, vm.AlbumsHot.Count);
            // The last page came back short: nothing more is asked and the busy flag drops.
            Assert.True(Until(() => !vm.Busy));
            // A second scroll after the short page must leave the count at 11 and the busy flag
            // down.
            Emulator.ScrollToEnd(Named<ListBox>(page, "New"));
            Assert.True(Until(() => !vm.Busy));
            Assert.Equal(11, vm.AlbumsNew.Count);

            // A first search after paging a channel starts at its own first page.
            Emulator.Back();
            WaitForPage<MainPage>();
            // Utility.ToUTF8 encodes the key for the query string; a result count of 1 shows the
            // search did not reuse the channel's page position.
            Emulator.Navigate("/View/SearchResult.xaml?searchkey=" + Utility.ToUTF8("青石"));
            WaitForPage<SearchResult>();
            Assert.True(Until(() => vm.CurrentAlbums != null && vm.CurrentAlbums.Count == 1));
        }

        [Fact]
        public void Channel_and_album_pinned_from_their_lists_make_tiles()
        {
            var home = StartAtHome();
            // Holding a channel item pins it; the tile URI names the channel as Channel2 and the
            // background points at that channel's resource image.
            PinItem(Named<ListBox>(home, "lbChannels"), "电视剧");
            var channelTile = Tile("/View/ListTest.xaml?FromChannel=Channel2");
            Assert.NotNull(channelTile);
            Assert.Equal("/Resources/电视剧173.png", channelTile.Data.BackgroundImage.OriginalString);
            // The UI is allowed to settle and the app is activated again before the next tap, as
            // after a tile is created.
            Emulator.RunUntilIdle(Patience);
            Emulator.Activate(true);

            TapItem(Named<ListBox>(home, "lbChannels"), "电视剧");
            var page = WaitForPage<ListTest>();
            Assert.True(Until(() => Albums.AlbumsNew != null && Albums.AlbumsNew.Count == 3));
            PinItem(Named<ListBox>(page, "New"), "青石巷");
            Assert.Equal("青石巷", Tile("/View/DetailPage.xaml?FromDetail=DetailPage100004_2").Data.Title);
            // Terminated staying null shows pinning an album from the list did not end the app.
            Assert.Null(Emulator.Terminated);
        }

        [Fact]
        public void Album_titled_with_a_slash_pins_with_its_cached_image()
        {
            var home = StartAtHome();
            // The default proxy is captured before TestProxy is created, and the forwarding
            // WebClient uses it to download each request's URL (the second word of the request
            // line), then renames 青石巷 to 青石/巷 so the album title holds a slash.
            var server = WebRequest.DefaultWebProxy;
            using (new TestProxy(line => new WebClient { Proxy = server, Encoding = Encoding.UTF8 }.DownloadString(line.Split(' ')[1]).Replace("青石巷", "青石/巷")))
            {
                TapItem(Named<ListBox>(home, "lbChannels"), "电视剧");
                var page = WaitForPage<ListTest>();
                Assert.True(Until(() => Albums.AlbumsNew != null && Albums.AlbumsNew.Count == 3));
                var store = IsolatedStorageFile.GetUserStoreForApplication();
                store.CreateDirectory("ImageCache");
                // An empty file is created under ImageCache with the name GetParsePath gives the
                // album's image URL, so the pin finds that image already cached.
                store.CreateFile("ImageCache/" + Delay.LowProfileImageLoader.GetParsePath(Albums.AlbumsNew.First(a => a.Title == "青石/巷").ImgUrl)).Dispose();
                PinItem(Named<ListBox>(page, "New"), "青石/巷");
            }
            // A background under IsoStore:/Shared/ShellContent/tiles/ shows the slash title did
            // not stop the image being saved for the tile, and ListTest still being shown shows
            // that pinning did not navigate away.
            Assert.StartsWith("IsoStore:/Shared/ShellContent/tiles/", Tile("/View/DetailPage.xaml?FromDetail=DetailPage100004_2").Data.BackgroundImage.OriginalString);
            Assert.IsType<ListTest>(Emulator.Ui(() => Emulator.Frame.Content));
        }

        [Fact]
        public void Channel_that_fails_to_load_clears_its_busy_flags()
        {
            var home = StartAtHome();
            var vm = Albums;
            using (var proxy = new TestProxy(line => null))
            {
                TapItem(Named<ListBox>(home, "lbChannels"), "公开课");
                WaitForPage<ListTest>();
                // The first request recorded within Patience must contain iface10; once it fails,
                // both Busy and IsShow must drop.
                Assert.True(proxy.Requests.TryTake(out string request, Patience));
                Assert.Contains("iface10", request);
                Assert.True(Until(() => !vm.Busy && !vm.IsShow));
            }
        }

        [Fact]
        public void Channel_tile_opens_its_channel_and_entertainment_has_no_top_rated_tab()
        {
            // A tile URI starts the app straight at the channel; Channel7 is 娱乐, whose pivot has 2
            // sort tabs, one fewer than other channels.
            Start("/View/ListTest.xaml?FromChannel=Channel7");
            var page = WaitForPage<ListTest>();
            var vm = Albums;
            Assert.True(Until(() => vm.AlbumsNew != null && vm.AlbumsNew.Count == 2));
            Assert.Equal("娱乐", vm.CurrentChannelCategory.Name);
            Assert.Equal("片场直击：新片发布会", vm.AlbumsNew[0].Title);
            Assert.Equal(2, Emulator.Ui(() => Named<Pivot>(page, "pivotSortTypes").Items.Count));

            // Back goes to the home page, not out of the app.
            Emulator.Back();
            WaitForPage<MainPage>();
            // Emulator.Shown records what the phone showed; no entry starting with "Closed" means
            // Back did not end the app.
            Assert.DoesNotContain(Emulator.Shown, s => s.StartsWith("Closed"));
        }

        [Fact]
        public void Easy_rank_and_ranking_channel_show_the_rankings_and_a_rank_pins()
        {
            var home = StartAtHome();
            var main = Resource<MainPageViewModel>("MainPageViewModelDataSource");
            Assert.True(Until(() => main.EasyRanks != null && main.EasyRanks.Count == 10));
            // The 电视剧 rank item opens RankingList at pivot 1, whose DianShiJu list prefixes each
            // title with its rank, as in "NO.1 青石巷".
            TapItem(Named<ListBox>(home, "lbRanks"), "电视剧");
            var page = WaitForPage<RankingList>();
            var ranks = Resource<RankCollectionViewModel>("RankCollectionViewModelDataSource");
            Assert.True(Until(() => ranks.AlbumsDianShiJu.Count == 3));
            Assert.Equal(1, Emulator.Ui(() => Named<Pivot>(page, "pivotRank").SelectedIndex));
            Text(Named<ListBox>(page, "DianShiJu"), "NO.1 青石巷");

            Emulator.Back();
            WaitForPage<MainPage>();
            // The 排行榜 channel opens the same page at pivot 0, the YuLe list.
            TapItem(Named<ListBox>(home, "lbChannels"), "排行榜");
            page = WaitForPage<RankingList>();
            Assert.True(Until(() => ranks.AlbumsYuLe.Count == 2));
            Assert.Equal(0, Emulator.Ui(() => Named<Pivot>(page, "pivotRank").SelectedIndex));

            Emulator.Back();
            WaitForPage<MainPage>();
            // A pinned rank's tile URI names Rank2, and its title is the category name followed by
            // 排行榜.
            PinItem(Named<ListBox>(home, "lbRanks"), "电视剧");
            Assert.Equal("电视剧排行榜", Tile("/View/RankingList.xaml?FromRank=Rank2").Data.Title);
        }

        [Fact]
        public void Rank_tile_opens_its_ranking()
        {
            // Rank6 opens the ranking page at pivot 2, which lists ZongYi.
            Start("/View/RankingList.xaml?FromRank=Rank6");
            var page = WaitForPage<RankingList>();
            var ranks = Resource<RankCollectionViewModel>("RankCollectionViewModelDataSource");
            Assert.True(Until(() => ranks.AlbumsZongYi.Count == 3));
            Assert.Equal(2, Emulator.Ui(() => Named<Pivot>(page, "pivotRank").SelectedIndex));

            // Back goes to the home page, not out of the app.
            Emulator.Back();
            WaitForPage<MainPage>();
            Assert.DoesNotContain(Emulator.Shown, s => s.StartsWith("Closed"));
        }

        [Fact]
        public void Ranking_that_fails_to_load_closes_its_loading_panel()
        {
            StartAtHome();
            using (var proxy = new TestProxy(line => null))
            {
                // With pivotselectedindex=1 the page asks iface32; once that fails, defaultPanel
                // must collapse rather than stay visible.
                Emulator.Navigate("/View/RankingList.xaml?pivotselectedindex=1");
                var page = WaitForPage<RankingList>();
                Assert.True(proxy.Requests.TryTake(out string request, Patience));
                Assert.Contains("iface32", request);
                var panel = Named<UIElement>(page, "defaultPanel");
                Assert.True(Until(() => panel.Visibility == Visibility.Collapsed));
            }
        }

        [Fact]
        public void Search_shows_hot_keys_and_a_typed_or_tapped_key_shows_its_results()
        {
            var home = StartAtHome();
            // The first application bar button opens the search page, which lists 6 hot keys from
            // the server.
            Emulator.Click(Emulator.Ui(() => (ApplicationBarIconButton)home.ApplicationBar.Buttons[0]));
            var search = WaitForPage<Search>();
            Assert.True(Until(() => Named<ListBox>(search, "lbSearchHotKeys").Items.Count == 6));
            var box = Named<TextBox>(search, "txtSearchKey");
            Emulator.Type(box, "青石");
            Emulator.Key(box, Key.Enter);
            var result = WaitForPage<SearchResult>();
            var vm = Albums;
            Assert.True(Until(() => vm.CurrentAlbums != null && vm.CurrentAlbums.Count == 1));
            // SearchResultMessage is the format string filled with the count, here 1.
            Assert.Equal(string.Format(PromtMessage.SearchResultMessage, 1), vm.SearchResultMessage);
            Text(Named<ListBox>(result, "theList"), "青石巷");

            Emulator.Back();
            search = WaitForPage<Search>();
            // Tapping a hot key's text on the search page runs a search for that key.
            Emulator.Tap(Text(search, "快乐周末"));
            WaitForPage<SearchResult>();
            Assert.True(Until(() => vm.CurrentAlbums.Count == 1 && vm.CurrentAlbums[0].Title == "快乐周末"));
        }

        [Fact]
        public void Unmatched_key_shows_the_no_result_message_with_hot_albums_paged_at_the_end()
        {
            StartAtHome();
            Emulator.Navigate("/View/Search.xaml");
            var search = WaitForPage<Search>();
            var box = Named<TextBox>(search, "txtSearchKey");
            // Keys stop at 20 characters.
            Emulator.Type(box, "没有这样的片子没有这样的片子没有这样的片子");
            // Typing past the limit shows the TooManychar message box, and the box keeps only the
            // first 20 characters.
            Assert.Contains("MessageBox: " + PromtMessage.TooManychar, Emulator.Shown);
            Assert.Equal(20, Emulator.Ui(() => box.Text.Length));
            Emulator.Key(box, Key.Enter);

            var result = WaitForPage<SearchResult>();
            var vm = Albums;
            // A key with no match shows the first 10 hot albums under NoSearchResultMessage, and
            // scrolling to the end fetches the next 10, giving 20.
            Assert.True(Until(() => vm.CurrentAlbums != null && vm.CurrentAlbums.Count == 10));
            Assert.Equal(PromtMessage.NoSearchResultMessage, vm.SearchResultMessage);
            Assert.Equal("青石巷", vm.CurrentAlbums[0].Title);
            Emulator.ScrollToEnd(Named<ListBox>(result, "theList"));
            Assert.True(Until(() => vm.CurrentAlbums.Count == 20));
        }
    }
}
