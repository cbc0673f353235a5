/*
 * Checks the app's value converters by feeding them values and reading what Convert returns.
 * Conv.Do calls Convert with target type object and a null culture, so each assertion sees the raw
 * result. ConverterTests start the app, because these converters read App's static launch flags
 * and the current albums of AlbumViewModel. Flags sets that state on the UI thread and must run
 * before each Row call, since the row converter reads it at convert time. PureConverterTests need
 * no app and check each converter from input and parameter alone.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Microsoft.Phone.BackgroundTransfer;
using PhoneStandIn;
using VallaVex.WindowsPhone7Unleashed.ValueConverters;
using VelveNix.DataService;
using VelveNix.Model;
using VelveNix.View;
using VelveNix.View.Behavior;
using VelveNix.ViewModel;
using Xunit;

namespace VelveNix.Tests
{
    static class Conv
    {
        /// <summary>
        /// The parameter defaults to null so most calls pass only the value; the culture is always
        /// null.
        /// </summary>
        public static object Do(this IValueConverter c, object value, object parameter = null)
        {
            return c.Convert(value, typeof(object), parameter, null);
        }
    }

    /// <summary>Converters that read the app's state, with the app running.</summary>
    public class ConverterTests : AppTest
    {
        /// <summary>
        /// Looked up on every access, so it follows whatever AlbumViewModel the running app's
        /// resources hold.
        /// </summary>
        static AlbumViewModel Avm { get { return Resource<AlbumViewModel>("AlbumViewModelDataSource"); } }

        [Fact]
        public void Converters_show_an_opened_series_as_the_detail_page_has_it()
        {
            StartAtHome();
            // Takes the real 青石巷 series from the home categories and sets it as SmallCurrentAlbum
            // before navigating, so DetailPage loads the full album and its episodes from the
            // server.
            var series = Emulator.Ui(() => Resource<MainPageViewModel>("MainPageViewModelDataSource")
                .IndexCategories.First(c => c.Name == "电视剧").SmallAlbumCollection.First(a => a.Title == "青石巷"));
            Emulator.Ui(() => Avm.SmallCurrentAlbum = series);
            Emulator.Navigate("/View/DetailPage.xaml");
            WaitForPage<DetailPage>();
            Assert.True(Until(() => Avm.CurrentAlbum != null && Avm.CurrentAlbum.EpisodeCollection.Count > 0));

            Emulator.Ui(() =>
            {
                var album = Avm.CurrentAlbum;
                Assert.Equal(Visibility.Visible, new DetailItemConverter().Do("集数："));
                Assert.Equal(Visibility.Collapsed, new DetailItemConverter().Do("导演："));
                Assert.Equal("第1集", new EpisodeTitleConverter().Do(album.EpisodeCollection.First(), Avm));
                // The value is null, so the width comes from the current album: 148 for this
                // series, while a CategoryId 1 album below gives 333.
                Assert.Equal(148, new EpisodeTitleWidthConverter().Do(null));
                Assert.Equal("青石巷", new DetailTitleConverter().Do(album.Title));
                Assert.Equal("2012-05-30", new CreateTimeConverter().Do(album.CreateTime));
            });
        }

        /// <summary>
        /// Sets all four App launch fields together, each id falling back to "" when its source is
        /// null, and replaces both current albums, so every call wipes the previous case's state.
        /// </summary>
        static void Flags(string tile, string hub, SmallAlbum small = null, Album album = null)
        {
            Emulator.Ui(() =>
            {
                App.isFromShellTile = tile != null;
                App.cateIdFromShellTile = tile ?? "";
                App._newHistoryItemLaunch = hub != null;
                App.cateIdFromNewHub = hub ?? "";
                Avm.SmallCurrentAlbum = small;
                Avm.CurrentAlbum = album;
            });
        }

        static object Row(string label)
        {
            // Runs DetailItemConverter on the UI thread for one row label and returns its
            // Visibility.
            return Emulator.Ui(() => new DetailItemConverter().Do(label));
        }

        [Fact]
        public void Detail_rows_from_a_tile_launch_follow_the_tile_category_and_nothing_else()
        {
            StartAtHome();
            // The tile decides even when the hub and album would show the row.
            Flags("2", "1", new SmallAlbum { CategoryId = 1 });
            // With tile "2", 导演 hides while 集数 shows with the full-width colon or without any
            // colon.
            Assert.Equal(Visibility.Collapsed, Row("导演："));
            Assert.Equal(Visibility.Visible, Row("集数："));
            Assert.Equal(Visibility.Visible, Row("集数"));
            Assert.Equal(Visibility.Collapsed, Row("集数:"));   // an ASCII colon is kept
            Assert.Equal(Visibility.Collapsed, Row("："));      // stripped to nothing
            Assert.Equal(Visibility.Collapsed, Row(""));
            Assert.Equal(Visibility.Collapsed, Row(null));
            Flags("4", null);
            Assert.Equal(Visibility.Collapsed, Row("集数："));   // listed, but hidden for tile category 4
            Assert.Equal(Visibility.Visible, Row("主角："));
            // Tile "7" with a matching category 7 album still hides 更新.
            Flags("7", null, new SmallAlbum { CategoryId = 7 });
            Assert.Equal(Visibility.Collapsed, Row("更新："));
        }

        [Fact]
        public void Detail_rows_from_a_hub_launch_hide_their_special_rows_before_the_album_is_asked()
        {
            StartAtHome();
            // Hub "1" shows 导演 even though the album is category 2.
            Flags(null, "1", new SmallAlbum { CategoryId = 2 });
            Assert.Equal(Visibility.Visible, Row("导演："));
            // Hub "3" hides 集数 even with six episodes on the album.
            Flags(null, "3", new SmallAlbum { CategoryId = 3, EpisodeCount = 6 });
            Assert.Equal(Visibility.Collapsed, Row("集数："));
            // Hub "6" hides 嘉宾 and 主持 although the album fills both MainActors and Director, and
            // shows 期数.
            Flags(null, "6", null, new Album { MainActors = "主持人阿乐", Director = "阿乐" });
            Assert.Equal(Visibility.Collapsed, Row("嘉宾："));
            Assert.Equal(Visibility.Collapsed, Row("主持："));
            Assert.Equal(Visibility.Visible, Row("期数："));
            Flags(null, "7", null, new Album { MainActors = "王晓" });
            Assert.Equal(Visibility.Collapsed, Row("明星："));
            // Hub "8" hides 年份 for a category 1 album.
            Flags(null, "8", new SmallAlbum { CategoryId = 1 });
            Assert.Equal(Visibility.Collapsed, Row("年份："));
        }

        [Fact]
        public void Detail_rows_of_an_opened_album_follow_its_category_and_fields()
        {
            StartAtHome();
            // For category 3, 集数 hides when EpisodeCount is 1 and shows when it is 0.
            Flags(null, null, new SmallAlbum { CategoryId = 3, EpisodeCount = 1 });
            Assert.Equal(Visibility.Collapsed, Row("集数："));
            Flags(null, null, new SmallAlbum { CategoryId = 3, EpisodeCount = 0 });
            Assert.Equal(Visibility.Visible, Row("集数："));
            // Category 6 hides 嘉宾 and 主持 when MainActors and Director are exactly "".
            Flags(null, null, new SmallAlbum { CategoryId = 6 }, new Album { MainActors = "", Director = "" });
            Assert.Equal(Visibility.Collapsed, Row("嘉宾："));
            Assert.Equal(Visibility.Collapsed, Row("主持："));
            Flags(null, null, new SmallAlbum { CategoryId = 6 }, new Album { MainActors = null, Director = "阿乐" });
            Assert.Equal(Visibility.Visible, Row("嘉宾："));    // only an exact "" hides it
            Assert.Equal(Visibility.Visible, Row("主持："));
            Flags(null, null, new SmallAlbum { CategoryId = 6 });
            Assert.Equal(Visibility.Collapsed, Row("期数："));   // no CurrentAlbum: caught
            Flags(null, null, new SmallAlbum { CategoryId = 7 }, new Album { MainActors = "" });
            Assert.Equal(Visibility.Collapsed, Row("明星："));
            // 分类 hides for category 12 and also when no album is set at all.
            Flags(null, null, new SmallAlbum { CategoryId = 12 });
            Assert.Equal(Visibility.Collapsed, Row("分类："));
            Flags(null, null);
            Assert.Equal(Visibility.Collapsed, Row("分类："));
        }

        [Fact]
        public void Detail_title_image_and_episode_text_prefer_the_album_and_cut_long_titles()
        {
            StartAtHome();
            // 19 and 18 characters sit on either side of the cut: a 19-character title becomes 17
            // characters plus "...", an episode name 18 plus "...", and 18 characters pass whole.
            string t19 = new string('剧', 19), t18 = new string('剧', 18);
            Emulator.Ui(() =>
            {
                // With category 1 and non-empty OrgTitle and OrgImgUrl, the title and image
                // converters use the album's fields and ignore the bound value.
                Avm.CurrentAlbum = new Album { CategoryId = 1, OrgTitle = t19, OrgImgUrl = "http://img/org.jpg" };
                Assert.Equal(new string('剧', 17) + "...", new DetailTitleConverter().Do("短"));
                Assert.Equal("http://img/org.jpg", new DetailImageConverter().Do("http://img/small.jpg"));
                Assert.Equal(333, new EpisodeTitleWidthConverter().Do(null));
                Assert.Equal(new string('剧', 18) + "...", new EpisodeTitleConverter().Do(new Episode { Name = t19 }, Avm));
                Assert.Equal(t18, new EpisodeTitleConverter().Do(new Episode { Name = t18 }, Avm));
                // A null parameter, or a value that is not an Episode, gives null.
                Assert.Null(new EpisodeTitleConverter().Do(new Episode { Name = t18 }, null));
                Assert.Null(new EpisodeTitleConverter().Do("剧", Avm));
                Avm.CurrentAlbum.OrgTitle = t18;
                Assert.Equal(t18, new DetailTitleConverter().Do("短"));

                // Category 4 with empty Org fields falls back to the bound value, and the episode
                // text becomes 第{Order}集 regardless of Name, so Order 3 gives 第3集.
                Avm.CurrentAlbum = new Album { CategoryId = 4, OrgTitle = "", OrgImgUrl = "" };
                Assert.Equal(new string('剧', 17) + "...", new DetailTitleConverter().Do(t19));
                Assert.Equal(t18, new DetailTitleConverter().Do(t18));
                Assert.Equal("http://img/small.jpg", new DetailImageConverter().Do("http://img/small.jpg"));
                Assert.Equal("第3集", new EpisodeTitleConverter().Do(new Episode { Order = 3, Name = t19 }, Avm));
            });
        }

        [Fact]
        public void Sort_types_drop_top_rated_only_in_the_entertainment_channel()
        {
            StartAtHome();
            var acvm = Resource<AlbumCollectionViewModel>("AlbumCollectionViewModelDataSource");
            // GetSortTypes yields 3 entries; for channel Id 7 the converter returns a new
            // collection holding ids 5 and 0 and leaves the source at 3, while any other channel
            // gets the same instance back.
            var sorts = CommonDataService.GetSortTypes();
            Emulator.Ui(() =>
            {
                acvm.CurrentChannelCategory = new Channel { Id = 7 };
                var shown = (ObservableCollection<SortType>)new SortTypesConverter().Do(sorts);
                Assert.Equal(new[] { 5, 0 }, shown.Select(s => s.Id));
                Assert.Equal(3, sorts.Count);
                acvm.CurrentChannelCategory = new Channel { Id = 1 };
                Assert.Same(sorts, new SortTypesConverter().Do(sorts));
            });
        }
    }

    /// <summary>Converters that need no app.</summary>
    public class PureConverterTests : PhoneTest
    {
        [Fact]
        public void Booleans_map_to_visibility_and_back()
        {
            // A null value counts as true; the "Collapsed" parameter inverts the mapping both
            // ways, so ConvertBack of Collapsed gives false without it and true with it.
            var b = new BooleanToVisibilityConverter();
            Assert.Equal(Visibility.Visible, b.Do(null));
            Assert.Equal(Visibility.Collapsed, b.Do(false));
            Assert.Equal(Visibility.Collapsed, b.Do(true, "Collapsed"));
            Assert.Equal(Visibility.Visible, b.Do(false, "Collapsed"));
            Assert.Equal(true, b.ConvertBack(null, typeof(bool), null, null));
            Assert.Equal(false, b.ConvertBack(Visibility.Collapsed, typeof(bool), null, null));
            Assert.Equal(true, b.ConvertBack(Visibility.Collapsed, typeof(bool), "Collapsed", null));
            Assert.Equal(Visibility.Visible, new BoolToNoVisibilityConverter().Do(true));
            Assert.Equal(Visibility.Collapsed, new BoolToNoVisibilityConverter().Do(false));
        }

        [Fact]
        public void Texts_are_prefixed_cut_or_passed_as_their_comments_say()
        {
            // 940 characters pass unchanged; 941 are cut to 937 plus "...", which is 940 again.
            string d940 = new string('简', 940);
            Assert.Equal(d940, new txtDescriptionConverter().Do(d940));
            Assert.Equal(new string('简', 937) + "...", new txtDescriptionConverter().Do(d940 + "介"));
            Assert.Null(new txtDescriptionConverter().Do(null));
            // HomeTimeConverter keeps the last two characters, ChannelTitleConverter returns its
            // prefix alone for null, and ChannelBackImgConverter builds "Resources/{value}.png".
            Assert.Equal("ef", new HomeTimeConverter().Do("abcdef"));
            Assert.Equal("爱奇艺影视-", new ChannelTitleConverter().Do(null));
            Assert.Equal("Resources/news.png", new ChannelBackImgConverter().Do("news"));
            Assert.Equal("2012-05-30 21:00:00", new CreateTimeConverter().Do("2012-05-30 21:00:00"));
        }

        [Fact]
        public void Transfer_status_names_show_their_texts()
        {
            // Statuses map to their texts, while strings such as a blank or "Stopped" give "".
            var c = new TransferStatusConverter();
            Assert.Equal("完成离线", c.Do(TransferStatus.Completed));
            Assert.Equal("等待网络无声提示", c.Do(TransferStatus.WaitingForNonVoiceBlockingNetwork));
            Assert.Equal("", c.Do(" "));
            Assert.Equal("", c.Do("Stopped"));
        }

        [Theory]
        [InlineData(0, "")]
        [InlineData(5000, "4KB")]
        [InlineData(1572864, "1.5MB")]
        [InlineData(5000000, "4.76MB")]
        [InlineData(100, "0.00MB")]
        public void Transfer_sizes_show_whole_KB_or_MB_cut_to_two_decimals(int bytes, string shown)
        {
            // Both size converters agree: 0 gives ""; 5000 bytes is 4.88 KB shown as whole "4KB";
            // 1572864 is exactly 1.5 MB; 5000000 is about 4.768 MB, cut rather than rounded to
            // "4.76MB"; 100 bytes gives "0.00MB".
            Assert.Equal(shown, new TransferBytesReceivedConverter().Do(bytes));
            Assert.Equal(shown, new TransferTotalBytesToReceiveConverter().Do(bytes));
        }
    }
}
