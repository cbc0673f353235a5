/*
 * Plays episodes and works the viewing history through the whole app. Tests start at a detail page
 * or at home and tap the play image. Playing then waits until the player's media element plays the
 * expected /video/<tv id>.mp4 and its progress grid is collapsed. Media ends, shakes, back presses
 * and app bar buttons then drive the player, records, help and settings pages. Results are checked
 * in the history file through Record, in view models, on screen and in Emulator.Shown. Watched
 * seeds history records before the app starts, so the records tests begin with known entries.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Phone.Shell;
using PhoneStandIn;
using VelveNix.Helper;
using VelveNix.Library.Helper;
using VelveNix.Model;
using VelveNix.View;
using VelveNix.ViewModel;
using Xunit;

namespace VelveNix.Tests
{
    public class PlayerAndRecordsTests : AppTest
    {
        const string Series = "/View/DetailPage.xaml?FromDetail=DetailPage100004_2";
        const string Film = "/View/DetailPage.xaml?FromDetail=DetailPage100001_1";

        /// <summary>Taps the detail page's play button and waits until the player plays.</summary>
        static MediaElement Play(DetailPage detail)
        {
            Emulator.Tap(Named<Image>(detail, "PlayImage"));
            return Playing(WaitForPage<Player>(), null);
        }

        /// <summary>Waits until the player plays the episode (any, when null) and has done its seek.</summary>
        static MediaElement Playing(Player player, string tvId)
        {
            // The player's media element is found under its given name.
            var media = Named<MediaElement>(player, "DordaTorPlayer");
            // The collapsed progress grid marks the start seek as finished. The failure message
            // includes the current source read on the UI thread.
            Assert.True(Until(() => media.Source != null && (tvId == null || media.Source.AbsolutePath == "/video/" + tvId + ".mp4")
                && media.CurrentState == MediaElementState.Playing && player.FindName("progressBar") is Grid g && g.Visibility == Visibility.Collapsed),
                "playing " + Emulator.Ui(() => media.Source));
            return media;
        }

        static string Prompt(Player player)
        {
            // Returns the skip text only while the message grid is visible, and null otherwise.
            return Emulator.Ui(() => ((FrameworkElement)player.FindName("MsgGrid")).Visibility == Visibility.Visible ? ((TextBlock)player.FindName("skipTextBlock")).Text : null);
        }

        static XElement Record(int tvId)
        {
            // Returns the history record that holds this tv id, or null.
            return LocalFileHelper.GetAlbumInfo(tvId);
        }

        static void GoForward(Player player, int times)
        {
            for (int i = 0; i < times; i++)
            {
                // Each press on the forward button jumps ahead. Four presses from the 30–40 second
                // start reach the 150–170 seconds asserted on replay, which the detail page shows
                // as 2 minutes.
                Emulator.MouseDown(Named<Image>(player, "QuickGoButton"));
            }
        }

        /// <summary>A history record as the player leaves it: the album and the episode watched so far.</summary>
        static void Watched(int albumId, int categoryId, string title, int order, int seconds)
        {
            // Example: album 100004 at episode 3 gives 100004 % 1000 = 4, times 100 is 400, plus
            // 500000 and 3 is tv id 500403. Album 100005 at episode 1 gives 500501.
            int tvId = 500000 + albumId % 1000 * 100 + order;
            LocalFileHelper.HistoryAdd(new XElement("album",
                new XElement("album_id", albumId), new XElement("category_id", categoryId), new XElement("title", title),
                new XElement("img", "http://media.sylevo.example/img/" + albumId + ".png"), new XElement("TvSets", 30), new XElement("episode_count", 12),
                new XElement("episodes", new XElement("episode",
                    new XElement("order", order), new XElement("tv_id", tvId), new XElement("tv_name", title + " 第" + order + "集"),
                    new XElement("url", "http://media.sylevo.example/episode/" + tvId), new XElement("start_time", 30), new XElement("end_time", 2640),
                    new XElement("tv_file_len", 4096), new XElement("tv_duration", 2700),
                    new XElement("played_time", seconds), new XElement("desc", string.Format(PromtMessage.MsgNormalTime, seconds / 60))))));
        }

        static PlayRecordsPage OpenRecords(MainPage home)
        {
            Emulator.Tap(Named<Grid>(home, "RecordsGrid"));
            return WaitForPage<PlayRecordsPage>();
        }

        static void AppBarButton(PhoneApplicationPage page, string text)
        {
            // Single requires exactly one button with this text on the page's application bar.
            Emulator.Click(Emulator.Ui(() => page.ApplicationBar.Buttons.Cast<ApplicationBarIconButton>().Single(b => b.Text == text)));
        }

        static void Check(ListBox list, string title)
        {
            // Checks the box whose bound album has this title.
            Emulator.SetChecked(Emulator.Find<CheckBox>(list, c => ((SmallAlbum)c.DataContext).Title == title), true);
        }

        static string[] Titles(ListBox list)
        {
            // Titles come from the list's bound items in display order.
            return Emulator.Ui(() => list.Items.Cast<SmallAlbum>().Select(a => a.Title).ToArray());
        }

        [Fact]
        public void Play_skips_the_intro_once_and_back_keeps_the_resume_point()
        {
            Start(Series);
            var detail = WaitForPage<DetailPage>();
            var media = Play(detail);
            var player = (Player)Emulator.Frame.Content;
            // The first play starts 30–40 seconds into the episode and shows the skip-intro
            // prompt.
            Assert.Equal("http://media.sylevo.example/video/500401.mp4", Emulator.Ui(() => media.Source.ToString()));
            Assert.InRange(Emulator.Ui(() => media.Position.TotalSeconds), 30, 40);
            Assert.Equal(PromtMessage.MsgSkipTrailers, Prompt(player));

            GoForward(player, 4);
            Emulator.Back();
            detail = WaitForPage<DetailPage>();
            // After four jumps forward, the detail page shows the episode and the minutes watched.
            Assert.Equal("第1集\n观看至2分钟", Named<TextBlock>(detail, "ShowPlayTime").Text);
            // The player left runs nothing each frame and answers no shake.
            var frames = (Delegate)typeof(CompositionTarget).GetField("rendering", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Assert.DoesNotContain(frames == null ? new Delegate[0] : frames.GetInvocationList(), d => d.Target is Player);
            // These three readings make a shake while a player is active. TV_ID staying at 500401
            // shows that the closed player does not react.
            Emulator.Shake(0, 0, -1);
            Emulator.Shake(1.5f, 1, 0);
            Emulator.Shake(-1.5f, -1, 1);
            Emulator.RunUntilIdle(Patience);
            Assert.Equal("500401", Emulator.Ui(() => VelveNix.App.TV_ID));
            Assert.Equal("[手机]观看至2分钟", Record(500401).Element("episodes").Element("episode").Element("desc").Value);

            media = Play(detail);
            player = (Player)Emulator.Frame.Content;
            // The second play resumes at the saved point and does not show the skip prompt again.
            Assert.InRange(Emulator.Ui(() => media.Position.TotalSeconds), 150, 170);
            Assert.NotEqual(PromtMessage.MsgSkipTrailers, Prompt(player));
        }

        [Fact]
        public void The_end_of_an_episode_marks_it_watched_and_loads_the_next()
        {
            Start(Series);
            var media = Play(WaitForPage<DetailPage>());
            var player = (Player)Emulator.Frame.Content;
            // Ending the media loads episode 2 into the same media element, which starts again at
            // 30–40 seconds, and marks episode 1 as watched.
            Emulator.EndMedia(media);
            Playing(player, "500402");
            Assert.Equal(PromtMessage.MsgHistoryDesc, Record(500401).Element("episodes").Element("episode").Element("desc").Value);
            Assert.InRange(Emulator.Ui(() => media.Position.TotalSeconds), 30, 40);

            Emulator.Back();
            WaitForPage<DetailPage>();
            Assert.Equal("2", Record(500402).Element("episodes").Element("episode").Element("order").Value);
            // After leaving, album 100004's record holds episode 2 and nothing is found under
            // 500401.
            Assert.Null(Record(500401));
        }

        [Fact]
        public void A_film_is_followed_by_recommendations_and_the_last_episode_by_the_list()
        {
            Start(Film);
            var media = Play(WaitForPage<DetailPage>());
            var player = (Player)Emulator.Frame.Content;
            Emulator.EndMedia(media);
            // The same channel's hottest album comes first.
            Playing(player, "500301");
            // The film's end fills three recommendations and plays the first of them.
            Assert.Equal(3, Resource<RecommendListViewModel>("RecommendListViewModelDataSource").LoveAlbum.Count);
            // The second end plays the next recommendation.
            Emulator.EndMedia(media);
            Playing(player, "500201");

            Emulator.Navigate("/View/DetailPage.xaml?FromDetail=DetailPage100021_9");
            var detail = WaitForPage<DetailPage>();
            TextBlock third = null;
            // The episode list fills in the background, so the third episode's text is polled
            // until it appears.
            Assert.True(Until(() => (third = Emulator.Find<TextBlock>(Named<ListBox>(detail, "lbEpisodeList"), t => t.Text == "走遍江南 第3集")) != null));
            Emulator.Tap(third);
            player = WaitForPage<Player>();
            media = Playing(player, "502103");
            // Ending this episode shows the video list titled with the liked-videos heading
            // instead of loading a next episode.
            Emulator.EndMedia(media);
            var list = Named<StackPanel>(player, "VideoList");
            Assert.True(Until(() => list.Visibility == Visibility.Visible && Emulator.Find<TextBlock>(list, t => t.Text == "雪域高原行") != null));
            Assert.Equal("猜您喜欢", Named<TextBlock>(player, "LikeTitle").Text);
            // Tapping an album in the list plays its first episode and hides the list.
            Emulator.Tap(Emulator.Find<TextBlock>(list, t => t.Text == "雪域高原行"));
            Playing(player, "502201");
            Assert.Equal(Visibility.Collapsed, Emulator.Ui(() => list.Visibility));
        }

        [Fact]
        public void Shaking_a_film_records_the_history_then_plays_a_recommendation()
        {
            Start(Film);
            var media = Play(WaitForPage<DetailPage>());
            var player = (Player)Emulator.Frame.Content;
            GoForward(player, 1);
            // Any order of the first two readings gives one shake; the third differs from both.
            Emulator.Shake(0, 0, -1);
            Emulator.Shake(1.5f, 1, 0);
            // After the first two readings the history record is written and TV_ID holds the
            // film's tv id.
            Assert.True(Until(() => Record(500101) != null));
            Assert.Equal("500101", Emulator.Ui(() => VelveNix.App.TV_ID));
            Emulator.Shake(-1.5f, -1, 1);
            // The third reading shows the single-video prompt and moves to the recommended film.
            Assert.True(Until(() => Prompt(player) == PromtMessage.MsgSingle));
            Playing(player, "500301");
        }

        [Fact]
        public void Shaking_a_series_loads_its_next_episode()
        {
            // The skip notice was shown on an earlier run, so this play shows at most the shake hint
            // and nothing covers the next-episode prompt.
            NetworkCheck.UpdateNotifyRemindType2(NetworkHelper.Remind_EveryTime);
            NetworkCheck.UpdateNotifyRemindType2(NetworkHelper.Remind_EveryTime);
            Start(Series);
            Play(WaitForPage<DetailPage>());
            var player = (Player)Emulator.Frame.Content;
            Emulator.Shake(0, 0, -1);
            Emulator.Shake(1.5f, 1, 0);
            Assert.True(Until(() => Record(500401) != null));
            Emulator.Shake(-1.5f, -1, 1);
            Playing(player, "500402");
            // For a series the prompt is the multi-episode text.
            Assert.Equal(PromtMessage.MsgMulti, Prompt(player));
        }

        [Fact]
        public void Leaving_the_player_posts_the_log_and_the_answer_OK_clears_the_failed_queue()
        {
            // A failed log entry is queued before playing, so there is a log to post when the
            // player is left.
            VvLogFileHelper.FailedLogAdd("0\t2012-6-1 9:5:3\tdevice");
            Start(Series);
            Play(WaitForPage<DetailPage>());
            Assert.True(VvLogFileHelper.isLogExist());
            Emulator.Back();
            WaitForPage<DetailPage>();
            // The queue is cleared in the background after leaving, so it is polled.
            Assert.True(Until(() => !VvLogFileHelper.isLogExist()));
        }

        [Fact]
        public void Records_list_the_history_play_at_the_resume_point_and_delete_after_asking()
        {
            Watched(100004, 2, "青石巷", 3, 600);
            Watched(100005, 2, "长风万里", 1, 120);
            var home = StartAtHome();
            // The home title comes from the newest record, album 100005, which was added last.
            Assert.Equal("上次观看“长风万里 第1集”", Resource<MainPageViewModel>("MainPageViewModelDataSource").TitleInHistory);
            var records = OpenRecords(home);
            var list = Named<ListBox>(records, "lbRecords");
            Assert.Equal(new[] { "长风万里", "青石巷" }, Titles(list));

            AppBarButton(records, "编辑");
            Assert.Equal(Visibility.Visible, Emulator.Ui(() => Emulator.Find<CheckBox>(list, c => true).Visibility));
            Check(list, "长风万里");
            // The first delete is answered Cancel and keeps both records. The second delete is
            // confirmed and removes the checked record.
            Emulator.AnswerNextMessageBox(MessageBoxResult.Cancel);
            AppBarButton(records, "删除");
            Assert.Equal(2, Titles(list).Length);
            AppBarButton(records, "删除");
            Assert.Contains("MessageBox: 提示: " + PromtMessage.ClearHistory, Emulator.Shown);
            Assert.Equal(new[] { "青石巷" }, Titles(list));
            // 500501 is the tv id that Watched gave album 100005 at episode 1.
            Assert.Null(Record(500501));
            AppBarButton(records, "取消");

            // Tapping the remaining record plays 500403 from its saved 600 seconds.
            Emulator.Tap(Emulator.Find<Image>(list, c => c.DataContext is SmallAlbum));
            var media = Playing(WaitForPage<Player>(), "500403");
            Assert.InRange(Emulator.Ui(() => media.Position.TotalSeconds), 600, 610);
        }

        [Fact]
        public void Deleting_the_last_record_leaves_no_records_on_the_page_and_at_home()
        {
            Watched(100004, 2, "青石巷", 3, 600);
            var home = StartAtHome();
            var records = OpenRecords(home);
            AppBarButton(records, "编辑");
            Check(Named<ListBox>(records, "lbRecords"), "青石巷");
            AppBarButton(records, "删除");
            // Deleting the last record shows the no-records panel and leaves no history document
            // at all.
            Assert.Equal(Visibility.Visible, Named<StackPanel>(records, "noRecords").Visibility);
            Assert.Null(LocalFileHelper.GetHistoryDoc());
            Emulator.Back();
            WaitForPage<MainPage>();
            Assert.Equal(PromtMessage.NoHistory, Resource<MainPageViewModel>("MainPageViewModelDataSource").TitleInHistory);
            records = OpenRecords(home);
            Assert.Contains(PromtMessage.NoHistory, Emulator.Screen().Select(l => l.Trim()));
            // Reopening the page shows the no-history text and hides the application bar.
            Assert.False(Emulator.Ui(() => records.ApplicationBar.IsVisible));
        }

        [Fact]
        public void A_history_emptied_record_by_record_shows_no_records_at_home()
        {
            Watched(100004, 2, "青石巷", 3, 600);
            // Removing the only record by its tv id must leave home in the same state as a cleared
            // history.
            LocalFileHelper.HistoryDelete(500403);
            StartAtHome();
            Assert.Equal(PromtMessage.NoHistory, Resource<MainPageViewModel>("MainPageViewModelDataSource").TitleInHistory);
        }

        [Fact]
        public void Help_shows_the_questions_and_feedback_is_checked_before_it_is_sent()
        {
            var home = StartAtHome();
            // The help questions are loaded after start, so the test waits for them before opening
            // help.
            Assert.True(Until(() => VelveNix.App.DORDATORMoreInfo != null));
            Emulator.Click(Emulator.Ui(() => home.ApplicationBar.MenuItems.Cast<ApplicationBarMenuItem>().Single(m => m.Text == "帮助与反馈")));
            var help = WaitForPage<HelpAndFeedback>();
            Assert.Contains("为什么视频无法播放？", Emulator.Screen().Select(l => l.Trim()));

            Emulator.Select(Named<Pivot>(help, "helpPivot"), 1);
            Assert.True(Emulator.Ui(() => help.ApplicationBar.IsVisible));
            var message = Named<TextBox>(help, "txtMsg");
            var email = Named<TextBox>(help, "txtEmail");
            var phone = Named<TextBox>(help, "txtCellPhone");
            AppBarButton(help, "提交");
            Emulator.Type(message, new string('长', 210));
            // Typing 210 characters leaves 200 in the box.
            Assert.Equal(200, Emulator.Ui(() => message.Text.Length));
            Emulator.Key(message, Key.Enter);
            Emulator.Type(message, "播放很流畅");
            Emulator.Type(email, "me@mail");
            AppBarButton(help, "提交");
            Emulator.Type(email, "me@mail.example");
            Emulator.Type(phone, "2380013800");
            AppBarButton(help, "提交");
            // Four submissions show four messages, in this order: the empty message, the Enter key
            // on a message that is too long, an email without a full domain, and a ten-digit phone
            // number.
            Assert.Equal(new[] { PromtMessage.FeedBackMsgCannotBeEmpty, PromtMessage.TooManyMsg, PromtMessage.MsgIsMail, PromtMessage.PhoneNumberError },
                Emulator.Shown.Select(l => l.Substring("MessageBox: ".Length)));

            // An eleven-digit number passes, so the feedback is sent and the app returns home with
            // the thanks message.
            Emulator.Type(phone, "13800138000");
            AppBarButton(help, "提交");
            WaitForPage<MainPage>();
            Assert.True(Until(() => Emulator.Shown.Contains("MessageBox: " + PromtMessage.FeedBackEnd)));

            Emulator.Click(Emulator.Ui(() => home.ApplicationBar.MenuItems.Cast<ApplicationBarMenuItem>().Single(m => m.Text == "帮助与反馈")));
            help = WaitForPage<HelpAndFeedback>();
            Emulator.Click(Emulator.Find<HyperlinkButton>(help, h => true));
            // The help page's link opens an email to the feedback address.
            Assert.Contains(Emulator.Shown, l => l.StartsWith("Email: to feedback@mail.example"));
        }

        [Fact]
        public void Help_questions_that_fail_to_load_leave_the_page_shown()
        {
            var home = StartAtHome();
            Assert.True(Until(() => VelveNix.App.DORDATORMoreInfo != null));
            // The loaded info is cleared and every request gets a null answer from the proxy, so
            // the reload fails. The test then waits two seconds to confirm that home stays shown.
            VelveNix.App.DORDATORMoreInfo = null;
            using (var proxy = new TestProxy(line => null))
            {
                Emulator.Ui(() => new DORDATORMoreViewModel().OnGetDORDATORMoreInfo(null));
                Assert.True(proxy.Requests.TryTake(out string request, Patience));
                Assert.False(Emulator.WaitFor(() => Emulator.Frame.Content != home, TimeSpan.FromSeconds(2)));
            }
        }

        [Fact]
        public void The_network_setting_is_saved_and_never_remind_plays_on_mobile_data_without_asking()
        {
            var home = StartAtHome();
            Emulator.Click(Emulator.Ui(() => home.ApplicationBar.MenuItems.Cast<ApplicationBarMenuItem>().Single(m => m.Text == "网络设置")));
            var setting = WaitForPage<NetworkSetting>();
            // A fresh store starts with remind every time checked.
            Assert.True(Named<CheckBox>(setting, "chkEveryTime").IsChecked);
            Emulator.SetChecked(Named<CheckBox>(setting, "chkNever"), true);
            Assert.Equal(NetworkHelper.Remind_Never, NetworkCheck.GetRemindType());
            // Checking Never saves it and unchecks the other two boxes.
            Assert.Equal(new bool?[] { false, false, true }, new[] { "chkEveryTime", "chkOnce", "chkNever" }.Select(n => Named<CheckBox>(setting, n).IsChecked));
            Emulator.Back();
            WaitForPage<MainPage>();

            Emulator.NetworkType = NetworkInterfaceType.MobileBroadbandGsm;
            Emulator.Navigate(Series);
            Play(WaitForPage<DetailPage>());
            // With Never saved, playing on GSM shows no mobile-data prompt.
            Assert.DoesNotContain(Emulator.Shown, l => l.Contains(PromtMessage.GSMCDMAHint));
        }

        [Fact]
        public void On_mobile_data_every_time_asks_before_playing_and_cancel_stays()
        {
            Emulator.NetworkType = NetworkInterfaceType.MobileBroadbandCdma;
            Start(Series);
            var detail = WaitForPage<DetailPage>();
            // Cancel on the mobile-data prompt keeps the detail page shown without opening the
            // player.
            Emulator.AnswerNextMessageBox(MessageBoxResult.Cancel);
            Emulator.Tap(Named<Image>(detail, "PlayImage"));
            Assert.Contains("MessageBox: " + PromtMessage.GSMCDMAHint + ": " + PromtMessage.GSMCDMA, Emulator.Shown);
            Emulator.RunUntilIdle(Patience);
            Assert.Same(detail, Emulator.Ui(() => Emulator.Frame.Content));
            Play(detail);
            // The next tap asks again, so the prompt is counted twice.
            Assert.Equal(2, Emulator.Shown.Count(l => l.Contains(PromtMessage.GSMCDMAHint)));
        }

        [Fact]
        public void An_original_film_continues_with_the_next_album_of_its_channel()
        {
            Start("/View/DetailPage.xaml?FromDetail=DetailPage100026_102");
            var media = Play(WaitForPage<DetailPage>());
            Emulator.EndMedia(media);
            Playing((Player)Emulator.Frame.Content, "501601");
            // Ending this film plays the first episode of album 100016, which becomes the current
            // album.
            Assert.Equal(100016, VelveNix.App.AlbumID);
        }
    }
}
