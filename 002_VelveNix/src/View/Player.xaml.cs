/*
 * Plays a single video on a phone page and then moves on to the next episode or a recommended
 * album. The video comes either from a stream URL resolved from App.InitUrl or from a downloaded
 * file in isolated storage, and the move happens when playback ends or when the phone is shaken.
 * Shared static App fields carry the current item between methods. InitPlay and the next-episode
 * branches fill them, PlayVedio or PlayLocalVedio read them to set the player source, and
 * MediaOpened then MyTime_Show seek to the resume or skip point. A per-frame handler drives the
 * progress slider and skip markers, and several DispatcherTimers hide the controls, poll the
 * network and delay the next-video step. Play statistics collect in App.VvData and go out as one
 * tab-separated line from PostVvlog, and a failed post is queued through VvLogFileHelper and sent
 * again with the next one. The position, URL, title and skip times are also kept in isolated
 * storage settings so a deactivated page can resume where it stopped.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.IO.IsolatedStorage;
using System.Windows.Threading;
using System.Xml.Linq;
using System.IO;
using System.Text;
using System.Net;

using VelveNix.Model;
using VelveNix.DataService;
using VelveNix.Helper;
using VelveNix.Library.Helper;
using Coding4Fun.Phone.Controls;
using VelveNix.ViewModel;
namespace VelveNix.View
{
    public partial class Player : PhoneApplicationPage
    {
        #region 初始化
        #region 第二章、全局变量声明

        /// <summary>
        /// Shared view model taken from application resources in the constructor. Its
        /// RecommendAlbums list (requested with 8 items) and LoveAlbum list (requested with 3
        /// items) decide what plays after an album's last episode, both in GetNextVideo and in the
        /// shake handler. OnNavigatedFrom clears both when leaving backwards.
        /// </summary>
        private RecommendListViewModel RecommendListVM;
        /// <summary>
        /// Auto-hide timer for the toolbar and title bar. Each path that shows the bars sets a
        /// 5-second interval and attaches MyTime_Tools, and IsTimerStartTools records that the
        /// handler is attached so a tap can detach it before hiding the bars by hand.
        /// </summary>
        private DispatcherTimer MyTimerTools = new DispatcherTimer();
        /// <summary>
        /// One-shot timer started by MediaOpened with a 350 ms interval. Its handler seeks to the
        /// resume or skip point, starts playback and shows the duration, then detaches itself and
        /// stops, so each opened video runs it once.
        /// </summary>
        private DispatcherTimer MyTimerShow = new DispatcherTimer();
        /// <summary>
        /// Network poll with a 350 ms interval, started in OnNavigatedTo and again by the Refresh
        /// button. It pauses on a lost connection, or shows the data-error dialog when a stream has
        /// not opened 20 seconds after StartTime. PlayLocalVedio and OnNavigatedFrom stop it.
        /// </summary>
        private DispatcherTimer MyCheckNetwork = new DispatcherTimer();
        /// <summary>
        /// One-shot 1-second delay between MediaEnded and GetNextVideo. LaterPlay_Tick stops it and
        /// detaches its own handler before choosing the next video.
        /// </summary>
        private DispatcherTimer LaterPlay = new DispatcherTimer();
        /// <summary>
        /// Hides the message grid after the timeout passed to ShowSkipMessage. Each call attaches
        /// one handler and hideSkipMessage removes one, so the pair stays balanced.
        /// </summary>
        private DispatcherTimer secTimer = new DispatcherTimer(); 
        /// <summary>
        /// True while MyTime_Tools is attached to MyTimerTools. Both the tap handler and
        /// MyTime_Tools check it before detaching and stopping.
        /// </summary>
        private bool IsTimerStartTools;
        /// <summary>
        /// Mirrors the play/pause button image. CurrentStateChanged and the network-loss path keep
        /// it in step with the player so the button toggles the right way.
        /// </summary>
        private bool IsPlay;
        /// <summary>
        /// Set by the per-frame handler while it writes ProgressSlider.Value. This keeps
        /// ProgressSlider_ValueChanged from treating that programmatic update as a user seek.
        /// </summary>
        private bool _updatingMediaTimeline = false;

        /// <summary>
        /// Scratch string reused for each read and write of isolated storage settings. Its value
        /// between uses means nothing, so never read it without assigning it first.
        /// </summary>
        private string TimeOrUrl;
        /// <summary>
        /// Settings keys: the last position in seconds (stored as a string), the stream URL, the
        /// title, and the skip-start and skip-end seconds. The playback methods write them, and
        /// OnNavigatedTo or the Refresh button read them back when resuming a deactivated page.
        /// </summary>
        private const string TimeSetting = "MyTimeSetting";
        private const string UrlSetting = "MyUrlSetting";
        private const string VedioNameSetting = "MyVedioName";
        private const string VedioStartTime = "MyVedioStart";
        private const string VedioEndTime = "MyVedioEnd";

        /// <summary>
        /// StartTime marks when a load began; MyTime_CheckNetwork compares against it for the
        /// 20-second timeout. StartLoadTime is set just before a source is assigned, and
        /// MediaOpened subtracts it to fill PlayLog_Load_Time.
        /// </summary>
        private DateTime StartTime;
        private DateTime StartLoadTime;
        private TimeSpan LoadTime;
        /// <summary>
        /// Counts entries into the Buffering state. It is copied into PlayLog_Buffer_Cnt and reset
        /// to 0 in ReadCallback, so each posted log reports only the buffering since the previous
        /// post.
        /// </summary>
        private int Buffertimes;
        /// <summary>
        /// Set when MediaEnded has posted the log for the current video, so leaving backwards
        /// afterwards does not write history or post again. MediaOpened clears it for each newly
        /// opened video.
        /// </summary>
        private bool IsSend = false;
        /// <summary>
        /// Position captured when playback is being left: by the back key, by network loss, or in
        /// OnNavigatedFrom if it is still zero. It feeds the history text, played_time and
        /// PlayLog_Play_Duration written on back navigation.
        /// </summary>
        private TimeSpan PlayTime;

        /// <summary>
        /// Natural duration in milliseconds, as a string, recorded by MyTime_Show once the media is
        /// open.
        /// </summary>
        private string VideoDuration;

        /// <summary>
        /// URL resolver created on the first PlayVedio call that needs a stream and reused for
        /// later calls.
        /// </summary>
        private GetVideoUrl getVideoUrl;

        private bool PlayNext;
        private bool IsDelay;
        /// <summary>
        /// True once the recommended list panel has been requested and shown for the current item.
        /// GetNextVideo and the shake handler use it to choose between fetching the list and
        /// stepping to its next entry, and reaching index 7 or leaving backwards sets it false
        /// again.
        /// </summary>
        private bool IsListExist;
        /// <summary>
        /// Index of the playing item in RecommendAlbums or LoveAlbum. After a fresh LoveAlbum fetch
        /// it is set to -1 and then incremented to 0. Each step adds one, and reaching 7 (the
        /// eighth recommended item) clears RecommendAlbums so the next step fetches a new list.
        /// </summary>
        private int CurrentIndex;
        /// <summary>
        /// Page counter passed to OnGetNextItem for categories 6, 102 and 14. It is incremented
        /// before each request, so the first request asks for item 1.
        /// </summary>
        private int nextItem;
        /// <summary>
        /// Number of LoveAlbum items reached in a row by shaking. It is set to 1 after a fetch and
        /// increased on each shake step. Once it is 3 or more and the third LoveAlbum item is
        /// playing, a shake opens the rec03 list instead of fetching three more.
        /// </summary>
        private int ContinuousCount;

        /// <summary>
        /// Set true when a shake-triggered list request fails and false when one succeeds.
        /// GetNextVideo navigates back when it is set.
        /// </summary>
        private bool IsGoBack;
        /// <summary>
        /// Set by the shake handler so that the next MediaOpened shows a 3-second hint. The hint
        /// depends on whether the album has more than one set, and MediaOpened clears the flag
        /// after showing it.
        /// </summary>
        private bool IsShowMsg;
        /// <summary>
        /// Set true by PostVvlog and cleared by the shake handler. The shake handler uses it as a
        /// two-step gate: while it is false, a shake only writes history and posts the log (which
        /// sets it); while it is true, a shake advances to the next video and clears it.
        /// </summary>
        private bool IsShackSend;
        /// <summary>
        /// True while a finger is on a control button or on the slider thumb. While it is set, a
        /// tap that shows the toolbar does not start the auto-hide timer.
        /// </summary>
        private bool isMouseAtGrid;
        /// <summary>
        /// Body of the last post, including the "vv=" prefix and any queued lines.
        /// ResponseCallbackS queues it on failure.
        /// </summary>
        private string LogData;
        /// <summary>
        /// The per-frame handler. It is attached in OnNavigatedTo and detached in OnNavigatedFrom,
        /// so a page that has been left no longer runs each frame.
        /// </summary>
        private EventHandler RenderingHandler;
        /// <summary>
        /// The downloaded video PlayLocalVedio opened; closed when another is opened or the page is
        /// left.
        /// </summary>
        private IsolatedStorageFileStream videoStream;

        #region 第一章，声明.

        /// <summary>
        /// 重力传感器对象。
        /// </summary>
        private Microsoft.Devices.Sensors.Accelerometer accelerometer = null;

        /// <summary>
        /// 三个轴上重力表的数值。
        /// </summary>
        private float lastX = 0.0f, lastY = 0.0f, lastZ = 0.0f;

        #endregion

        /// <summary>
        /// Set true in OnNavigatedTo. The first accelerometer reading after that only records
        /// lastX/Y/Z and is not compared, so a stale previous reading cannot look like a shake.
        /// </summary>
        private bool IsFirst;

        #endregion

        /// <summary>
        /// Wires up the page. It takes the shared view model, creates and starts the accelerometer
        /// when the device supports one, hides both bars, and builds the per-frame handler that
        /// OnNavigatedTo attaches.
        /// </summary>
        public Player()
        {
            InitializeComponent();
            RecommendListVM = Application.Current.Resources["RecommendListViewModelDataSource"] as RecommendListViewModel;

            #region 第二章、变量初始化赋值
            if (Microsoft.Devices.Sensors.Accelerometer.IsSupported && this.accelerometer == null)
            {
                this.accelerometer = new Microsoft.Devices.Sensors.Accelerometer();
                // Readings arrive about 800 ms apart, so UpdateUI compares readings taken roughly
                // that far apart.
                this.accelerometer.TimeBetweenUpdates = TimeSpan.FromMilliseconds(800);
                this.accelerometer.CurrentValueChanged += new EventHandler<Microsoft.Devices.Sensors.SensorReadingEventArgs<Microsoft.Devices.Sensors.AccelerometerReading>>(accelerometer_CurrentValueChanged);
                this.Start();
            }

            ToolsGrid.Visibility = Visibility.Collapsed;
            TitleGrid.Visibility = Visibility.Collapsed; ;
            IsTimerStartTools = false;
            IsPlay = true;
            // Marks the app as full screen; App reads this flag elsewhere.
            App.IsFullScreen = true;
            _updatingMediaTimeline = false;
            focusProgressBar.IsOnProgress = true;

            // Runs on every rendered frame while attached. It turns the position into a 0..1
            // slider value: 300 s into a 1200 s video gives 0.25. It also places the title and
            // trailer skip markers and skips past the trailer once its mark is passed.
            RenderingHandler = delegate
            {
                _updatingMediaTimeline = true;

                //Total Duration
                if (DordaTorPlayer.NaturalDuration.TimeSpan.TotalSeconds != 0)
                {
                    //Current Position
                    double percent = DordaTorPlayer.Position.TotalSeconds / DordaTorPlayer.NaturalDuration.TimeSpan.TotalSeconds;
                    ProgressSlider.Value = percent;
                    String strPosition = DordaTorPlayer.Position.ToString();
                    // TimeSpan.ToString gives "hh:mm:ss" plus ".fffffff" when there are fractional
                    // seconds, so cutting to 8 characters keeps whole seconds only:
                    // "00:05:12.3456789" becomes "00:05:12".
                    if (strPosition.Length > 8)
                    {
                        strPosition = strPosition.Substring(0, 8);
                    }
                    PlayedTextBlock.Text = strPosition;
                    
                    //set skip tag
                    double sp = App.Start_Time / DordaTorPlayer.NaturalDuration.TimeSpan.TotalSeconds;
                    if (sp != 0 && App.Start_Time!=-1)
                    {
                        int margin = 25 + (int)(750 * sp);
                        skip_titles.Visibility = Visibility.Visible;
                        skip_titles.Margin = new Thickness(margin, 0, 10, 51);
                    }
                    // The end mark is placed the same way. Once the slider passes it,
                    // SkipTrailerVideo jumps to the end when skipping is on, which lets MediaEnded
                    // start the next video.
                    double ep = App.End_Time / DordaTorPlayer.NaturalDuration.TimeSpan.TotalSeconds;
                    if (ep != 0 && App.End_Time!=-1)
                    {
                        int margin2 = 25 + (int)(750 * ep);
                        skip_trailer.Visibility = Visibility.Visible;
                        skip_trailer.Margin = new Thickness(margin2, 0, 10, 51);

                        if (ProgressSlider.Value > ep)
                        {
                            SkipTrailerVideo();
                        }
                    }

                    _updatingMediaTimeline = false;
                }
            };

            #endregion

        }
        #endregion

        #region 第四章，视频播放相关事件

            /// <summary>
            /// Fires when a new source has opened. It records the load time, clears IsDelay so the
            /// network poll's 20-second timeout no longer applies, and clears IsSend so this video
            /// can post its own log. It then starts MyTimerShow to do the seeking.
            /// </summary>
            private void DordaTorPlayer_MediaOpened(object sender, RoutedEventArgs e)
            {
                // StartLoadTime is set just before each source is assigned, so this is the open
                // latency in milliseconds. ReadCallback resets any value above 20000 to "0".
                App.VvData.PlayLog_Load_Time = (System.DateTime.Now - StartLoadTime).TotalMilliseconds.ToString();
                IsDelay = false;
                IsSend = false;
                HideDataErrDialog();
                App.VvData.PlayLog_IsVideo2 = "1";

                if (IsShowMsg)
                {
                    // TvSets above 1 marks a multi-part album, and it picks which hint follows a
                    // shake-triggered change.
                    if (App.CurrentAlbum.Element("TvSets").Value.ToInt32() > 1)
                    {
                        ShowSkipMessage(PromtMessage.MsgMulti, 3000);
                    }
                    else
                    {
                        ShowSkipMessage(PromtMessage.MsgSingle, 3000);
                    }
                    IsShowMsg = false;
                }

                if (!PlayNext)
                {
                    if (progressBar.Visibility == Visibility.Visible)
                    {
                        focusProgressBar.Text = "正在载入影片...";
                    }
                    // LoadTime is measured from StartTime, which was set when the request for data
                    // began, not when the source was assigned.
                    LoadTime = DateTime.Now - StartTime;
                }
                else
                {
                    //显示视频素材长度
                    App.RealTime = DordaTorPlayer.NaturalDuration.TimeSpan.ToString().Substring(0, 8);
                    RealTimeTextBlock.Text = App.RealTime;
                    TitleTextBlock.Text = App.VedioTitle;
                }

                // Each open attaches one MyTime_Show handler, and the handler removes itself on
                // its first tick. Attaching it without that removal would run the seek once more
                // for each earlier open.
                MyTimerShow.Interval = TimeSpan.FromMilliseconds(350);
                MyTimerShow.Tick += new EventHandler(MyTime_Show);
                MyTimerShow.Start();
            }

            /// <summary>
            /// HTTPWebRequest ResponseCallback (Response Setting)
            /// <param name="result">异步请求结果</param>
            /// </summary>
            private void ResponseCallback(IAsyncResult result)
            {
                try
                {
                    // Get the original HttpWebRequest object.
                    HttpWebRequest request = (HttpWebRequest)result.AsyncState;
                    WebResponse response = request.EndGetResponse(result);
                    using (Stream stream = response.GetResponseStream())
                    {
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            reader.ReadToEnd();
                        }
                    }
                }
                catch
                {
                }
            }

            /// <summary>
            /// Auto-hide tick. It hides both bars and detaches itself, only while IsTimerStartTools
            /// says it is attached.
            /// </summary>
            private void MyTime_Tools(object sender, EventArgs e)
            {
                if (this.IsTimerStartTools)
                {
                    this.ToolsGrid.Visibility = Visibility.Collapsed;
                    this.TitleGrid.Visibility = Visibility.Collapsed;
                    // Removing a newly created delegate works because delegate equality compares
                    // target and method, so this removes the handler attached earlier.
                    this.MyTimerTools.Tick -= new EventHandler(MyTime_Tools);
                    this.MyTimerTools.Stop();
                    this.IsTimerStartTools = false;
                }
            }

            /// <summary>
            /// One-shot follow-up to MediaOpened. It hides the loading bar, seeks and plays through
            /// SkipTitlesVideo, then shows the duration and title. It has to run after the media is
            /// open because NaturalDuration is read here.
            /// </summary>
            private void MyTime_Show(object sender, EventArgs e)
            {
                if (progressBar.Visibility == Visibility.Visible)
                {
                    progressBar.Visibility = Visibility.Collapsed;
                    focusProgressBar.IsOnProgress = false;
                }
                // Clearing IsDeactivated after a resume makes later OnNavigatedTo or Refresh calls
                // take the new-video path instead of restoring from settings.
                if (App.PlayedTime > 0)
                {
                    App.IsDeactivated = false;
                }
                SkipTitlesVideo(App.Start_Time,App.PlayedTime);

                Duration duration = DordaTorPlayer.NaturalDuration;
                TimeSpan Time = duration.TimeSpan;

                // Same 8-character cut as elsewhere: "01:32:10.5000000" is shown as "01:32:10".
                App.RealTime = Time.ToString().Substring(0, 8);
                VideoDuration = DordaTorPlayer.NaturalDuration.TimeSpan.TotalMilliseconds.ToString();

                RealTimeTextBlock.Text = App.RealTime;
                TitleTextBlock.Text = App.VedioTitle;
                MyTimerShow.Tick -= new EventHandler(MyTime_Show);
                MyTimerShow.Stop();
            }

            /// <summary>
            /// Network poll tick. On a lost connection it pauses, stops polling, keeps the position
            /// for history and asks the user; OK goes back through the dispatcher. With a
            /// connection it shows the error dialog once 20 seconds pass since StartTime while
            /// IsDelay is still set, which means MediaOpened has not run, and a source has been
            /// assigned.
            /// </summary>
            private void MyTime_CheckNetwork(object sender, EventArgs e)
            {
                if (!App.CkeckNetWorkIsAvailable())
                {
                    this.DordaTorPlayer.Pause();
                    this.PlayOrPauseButton.Source = new BitmapImage(new Uri("/VelveNix;component/icons/播放按钮.png", UriKind.Relative));
                    IsPlay = false;
                    this.MyCheckNetwork.Tick -= new EventHandler(MyTime_CheckNetwork);
                    this.MyCheckNetwork.Stop();
                    // Recording the position here makes OnNavigatedFrom keep it, because it only
                    // reads the player when PlayTime is still zero.
                    PlayTime = DordaTorPlayer.Position;
                    if (MessageBox.Show(PromtMessage.NetworkIsNotVilable) == MessageBoxResult.OK)
                    {
                        // GoBack is queued on the dispatcher so it runs after this timer tick
                        // returns.
                        this.Dispatcher.BeginInvoke(delegate()
                        {
                            this.NavigationService.GoBack();
                        });
                        return;
                    }
                }

                else
                {
                    if ((DateTime.Now - StartTime).TotalSeconds > 20 && IsDelay && DordaTorPlayer.Source != null)
                    {
                        this.MyCheckNetwork.Tick -= new EventHandler(MyTime_CheckNetwork);
                        this.MyCheckNetwork.Stop();
                        this.ShowDataErrDialog();
                    }
                }
            }

            /// <summary>
            /// A tap on the video toggles the toolbar and title bar. Hiding them cancels a pending
            /// auto-hide. Showing them starts the 5-second auto-hide, unless a finger is resting on
            /// a control.
            /// </summary>
            private void DordaTorPlayer_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
            {
                if (this.ToolsGrid.Visibility == Visibility.Visible)
                {
                    if (this.IsTimerStartTools)
                    {
                        this.MyTimerTools.Tick -= new EventHandler(MyTime_Tools);
                        this.MyTimerTools.Stop();
                        this.IsTimerStartTools = false;
                    }
                    this.ToolsGrid.Visibility = Visibility.Collapsed;
                    TitleGrid.Visibility = Visibility.Collapsed; ;
                }
                else
                {
                    this.ToolsGrid.Visibility = Visibility.Visible;
                    this.TitleGrid.Visibility = Visibility.Visible; ;

                    if (!isMouseAtGrid)
                    {
                        this.MyTimerTools.Interval = TimeSpan.FromSeconds(5);
                        this.MyTimerTools.Tick += new EventHandler(MyTime_Tools);
                        this.MyTimerTools.Start();
                        this.IsTimerStartTools = true;
                    }
                }
            }

            /// <summary>
            /// Turns a slider change into a seek. Frame updates are ignored through
            /// _updatingMediaTimeline, and non-seekable media is left alone. The target is
            /// truncated to whole seconds: 0.5 of a 1801 s video is 900.5, which seeks to 900 s.
            /// </summary>
            private void ProgressSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
            {
                if (!_updatingMediaTimeline && DordaTorPlayer.CanSeek)
                {
                    TimeSpan duration = DordaTorPlayer.NaturalDuration.TimeSpan;
                    double TempSeconds = duration.TotalSeconds * ProgressSlider.Value;
                    int seconds = (int)TempSeconds;
                    DordaTorPlayer.Position = new TimeSpan(0, 0, seconds);
                }
            }

            /// <summary>
            /// Toggles playback and swaps the button image. Resuming first closes the buffering
            /// indicator. Any exception from the player is swallowed.
            /// </summary>
            private void PlayOrPauseButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
            {
                try
                {
                    if (this.IsPlay)
                    {
                        this.IsPlay = false;
                        this.PlayOrPauseButton.Source = new BitmapImage(new Uri("/VelveNix;component/icons/播放按钮.png", UriKind.Relative));
                        DordaTorPlayer.Pause();
                    }
                    else
                    {
                        this.IsPlay = true;
                        //先关闭缓冲提示。
                        CloseBufferingLoading();
                        this.PlayOrPauseButton.Source = new BitmapImage(new Uri("/VelveNix;component/icons/暂停按钮.png", UriKind.Relative));
                        DordaTorPlayer.Play();
                    }
                }
                catch
                { }
            }

            /// <summary>
            /// End of a video. If the album has more episodes, it shows the loading bar. It then
            /// logs the full duration and saves history with MsgHistoryDesc as the description,
            /// posts the log once, and after the 1-second LaterPlay delay chooses the next video.
            /// </summary>
            private void DordaTorPlayer_MediaEnded(object sender, RoutedEventArgs e)
            {
                if (App.CurrentAlbum.Element("episodes").Element("episode").Element("order").Value.ToInt32() < App.CurrentAlbum.Element("episode_count").Value.ToInt32())
                {
                    focusProgressBar.Text = "正在请求数据...";
                    progressBar.Visibility = Visibility.Visible;
                    focusProgressBar.IsOnProgress = true;
                }

                App.VvData.PlayLog_IsVideo3 = "1";
                App.VvData.PlayLog_Play_Duration = DordaTorPlayer.NaturalDuration.TimeSpan.TotalMilliseconds.ToString();

                if (App.CurrentAlbum != null)
                {
                    // PlayVedio and PlayLocalVedio compare desc with MsgHistoryDesc, so a finished
                    // episode replays from 0 instead of resuming at its end.
                    App.CurrentAlbum.Element("episodes").Element("episode").Element("desc").Value = PromtMessage.MsgHistoryDesc;
                    App.CurrentAlbum.Element("episodes").Element("episode").Element("played_time").Value = DordaTorPlayer.NaturalDuration.TimeSpan.TotalSeconds.ToString();
                    LocalFileHelper.HistoryAdd(App.CurrentAlbum);
                }
                // IsSend stops OnNavigatedFrom from writing history and posting a second time for
                // the same video.
                if (!IsSend)
                {
                    IsSend = true;
                    PostVvlog();
                }

                LaterPlay.Interval = TimeSpan.FromSeconds(1);
                LaterPlay.Tick += new EventHandler(LaterPlay_Tick);
                LaterPlay.Start();
            }

            private void LaterPlay_Tick(object sender, EventArgs e)
            {
                LaterPlay.Stop();
                LaterPlay.Tick -= new EventHandler(LaterPlay_Tick);
                GetNextVideo();
            }

            /// <summary>
            /// Chooses and starts the video after one has ended. For a multi-part album it plays
            /// the next episode, from a download when one exists or else through an album request.
            /// After the last episode, or for a single video, it uses the recommendation lists,
            /// except that categories 6, 102 and 14 use OnGetNextItem. PlayLog_From_Type "13" marks
            /// automatic continuation.
            /// </summary>
            private void GetNextVideo()
            {
                App.VvData.PlayLog_From_Type = "13";
                App.VvData.PlayLog_From_Sub_Type = "0";

                if (IsGoBack)
                {
                    NavigationService.GoBack();
                }

                //本地视频处理
                if (App.CurrentAlbum.Element("TvSets").Value.ToInt32() > 1)
                {
                    // The current episode's order is used directly as the EpisodeCollection index
                    // in the request callback below. With orders counted from 1, the entry at
                    // index neworder is the episode after the current one.
                    int neworder = App.CurrentAlbum.Element("episodes").Element("episode").Element("order").Value.ToInt32();

                    if (neworder < App.CurrentAlbum.Element("episode_count").Value.ToInt32())
                    {
                        // Downloaded episodes are looked up by album id and current order, and
                        // GetNextAlbum fetches the element for order + 1.
                        if (BackgroundFileHelper.IsNextVideoExists(App.CurrentAlbum.Element("album_id").Value, App.CurrentAlbum.Element("episodes").Element("episode").Element("order").Value))
                        {
                            XElement xelement = BackgroundFileHelper.GetNextAlbum(App.CurrentAlbum.Element("album_id").Value, (App.CurrentAlbum.Element("episodes").Element("episode").Element("order").Value.ToInt32() + 1));

                            if (xelement != null)
                            {
                                App.InitUrl = xelement.Element("episodes").Element("episode").Element("url").Value;
                                App.TV_ID = xelement.Element("episodes").Element("episode").Element("tv_id").Value;
                                App.VedioTitle = xelement.Element("episodes").Element("episode").Element("tv_name").Value;
                                App.Start_Time = xelement.Element("episodes").Element("episode").Element("start_time").Value.ToInt32();
                                App.End_Time = xelement.Element("episodes").Element("episode").Element("end_time").Value.ToInt32();
                                App.PlayedTime = 0;
                                App.CurrentAlbum = xelement;
                                App.FromPlay = true;
                                // Titles longer than 32 characters are cut to 30 plus "...": a
                                // 40-character title becomes 33 characters.
                                if (App.VedioTitle.Length > 32)
                                {
                                    App.VedioTitle = App.VedioTitle.Substring(0, 30) + "...";
                                }

                                PlayLocalVedio();
                            }
                        }
                        else
                        {
                            DateTime tempTime = DateTime.Now;
                            Uri uri = new Uri(UrlHelper.MakeSimpleRequestUrl("iface3", App.CurrentContext.Did) + "&album_id=" + App.AlbumID + "&version=" + App.Version, UriKind.Absolute);
                            // The callback records API latency and marks PlayLog_IsVV1.
                            // InitNextAlbum then rewrites the current album element in place for
                            // the new episode. A null album sends the user back.
                            CommonDataService.GetAlbumInfo(uri, (album, smallAlbum, exception) =>
                            {
                                if (album != null)
                                {
                                    App.VvData.PlayLog_Api_LoadTime = (System.DateTime.Now - tempTime).TotalMilliseconds.ToString();
                                    App.VvData.PlayLog_IsVV1 = "1";
                                    App.InitUrl = album.EpisodeCollection[neworder].EpisodeUrl;
                                    App.TV_ID = album.EpisodeCollection[neworder].Id.ToString();
                                    App.VedioTitle = album.EpisodeCollection[neworder].Name;
                                    App.Start_Time = album.EpisodeCollection[neworder].StartTime;
                                    App.End_Time = album.EpisodeCollection[neworder].EndTime;
                                    App.PlayedTime = 0;
                                    App.CurrentAlbum = InitNextAlbum(album.EpisodeCollection[neworder], App.CurrentAlbum);
                                    App.FromPlay = true;
                                    if (App.VedioTitle.Length > 32)
                                    {
                                        App.VedioTitle = App.VedioTitle.Substring(0, 30) + "...";
                                    }
                                    StartTime = DateTime.Now;
                                    PlayVedio();
                                }
                                else
                                {
                                    NavigationService.GoBack();
                                }
                            });
                        }
                    }
                    else
                    {
                        if (!IsListExist)
                        {
                            // After the last episode, the first pass fetches 8 "rec01"
                            // recommendations and opens the list panel without starting a video.
                            // The shake readings stay stopped until InitPlay starts them again.
                            if (RecommendListVM.RecommendAlbums == null || RecommendListVM.RecommendAlbums.Count == 0)
                            {
                                this.Stop();
                                DordaTorPlayer.Pause();
                                DateTime tempTime = DateTime.Now;
                                RecommendListVM.OnGetRecommendAlbums(App.AlbumID.ToString(), App.CategoryID.ToString(), 8, "rec01", (exception) =>
                                {
                                    if (exception == null)
                                    {
                                        App.VvData.PlayLog_IsVV1 = "1";
                                        App.VvData.PlayLog_Api_LoadTime = (System.DateTime.Now - tempTime).TotalMilliseconds.ToString();
                                    }
                                });
                                IsListExist = true;
                                LikeTitle.Text = "猜您喜欢";
                                VideoList.Visibility = Visibility.Visible;
                            }
                        }
                        else
                        {
                            // Later passes step through the shown list. Index 7 is the eighth and
                            // last item, so the list is cleared and IsListExist reset, and the
                            // next pass fetches a fresh list.
                            this.Stop();
                            DordaTorPlayer.Pause();
                            CurrentIndex++;
                            
                            SmallAlbum smallItem = RecommendListVM.RecommendAlbums[CurrentIndex];
                            if (CurrentIndex == 7)
                            {
                                IsListExist = false;
                                RecommendListVM.RecommendAlbums.Clear();
                            }
                            InitPlay(smallItem);
                        }
                    }
                }
                //分类为6/102/14的借用旧接口
                else if (App.CategoryID == 6 || App.CategoryID == 102 || App.CategoryID == 14)
                {
                    // Categories 6, 102 and 14 ask OnGetNextItem for the next item by page counter
                    // and play NextItemAlbum when the request succeeds.
                    nextItem++;
                    DateTime tempTime = DateTime.Now;
                    RecommendListVM.OnGetNextItem(App.AlbumID.ToString(), nextItem, App.CategoryID.ToString(), (exception) =>
                    {
                        if (exception == null)
                        {
                            App.VvData.PlayLog_IsVV1 = "1";
                            App.VvData.PlayLog_Api_LoadTime = (System.DateTime.Now - tempTime).TotalMilliseconds.ToString();
                            Album smallItem = RecommendListVM.NextItemAlbum;
                            InitPlay(smallItem);
                        }
                    });
                }
                else
                {
                    // Other single videos use a 3-item LoveAlbum list. An empty list is fetched
                    // and its first entry (index 0) is played.
                    if (RecommendListVM.LoveAlbum == null || RecommendListVM.LoveAlbum.Count == 0)
                    {
                        this.Stop();
                        DordaTorPlayer.Pause();
                        DateTime tempTime = DateTime.Now;
                        RecommendListVM.OnGetRecommendAlbums(App.AlbumID.ToString(), App.CategoryID.ToString(), 3, "rec01", (exception) =>
                        {
                            if (exception == null)
                            {
                                App.VvData.PlayLog_Api_LoadTime = (System.DateTime.Now - tempTime).TotalMilliseconds.ToString();
                                App.VvData.PlayLog_IsVV1 = "1";
                                CurrentIndex = -1;
                                CurrentIndex++;
                                Album smallItem = RecommendListVM.LoveAlbum[CurrentIndex];
                                InitPlay(smallItem);
                            }
                        });
                    }
                    else
                    {
                        // When the playing TV_ID is the first episode of LoveAlbum[2], the third
                        // and last item is playing. With ContinuousCount below 3 the list is
                        // refetched; otherwise the 8-item "rec03" list panel is shown.
                        if (App.TV_ID == RecommendListVM.LoveAlbum[2].EpisodeCollection[0].Id.ToString())
                        {
                            if (ContinuousCount < 3)
                            {
                                this.Stop();
                                DordaTorPlayer.Pause();
                                RecommendListVM.LoveAlbum.Clear();
                                DateTime tempTime = DateTime.Now;
                                RecommendListVM.OnGetRecommendAlbums(App.AlbumID.ToString(), App.CategoryID.ToString(), 3, "rec01", (exception) =>
                                {
                                    if (exception == null)
                                    {
                                        App.VvData.PlayLog_Api_LoadTime = (System.DateTime.Now - tempTime).TotalMilliseconds.ToString();
                                        App.VvData.PlayLog_IsVV1 = "1";
                                        CurrentIndex = -1;
                                        CurrentIndex++;
                                        Album smallItem = RecommendListVM.LoveAlbum[CurrentIndex];
                                        InitPlay(smallItem);
                                    }
                                });
                            }
                            else
                            {
                                if (!IsListExist)
                                {
                                    if (RecommendListVM.RecommendAlbums == null || RecommendListVM.RecommendAlbums.Count == 0)
                                    {
                                        this.Stop();
                                        DordaTorPlayer.Pause();
                                        DateTime tempTime = DateTime.Now;
                                        RecommendListVM.OnGetRecommendAlbums(App.AlbumID.ToString(), App.CategoryID.ToString(), 8, "rec03", (exception) =>
                                        {
                                            if (exception == null)
                                            {
                                                App.VvData.PlayLog_Api_LoadTime = (System.DateTime.Now - tempTime).TotalMilliseconds.ToString();
                                                App.VvData.PlayLog_IsVV1 = "1";
                                            }
                                        });
                                    }
                                    IsListExist = true;
                                    LikeTitle.Text = "热门推荐";
                                    VideoList.Visibility = Visibility.Visible;
                                }
                            }
                        }
                        else
                        {
                            // Otherwise the next LoveAlbum entry plays. CurrentIndex moves 0 to 1
                            // to 2 across the three items.
                            this.Stop();
                            DordaTorPlayer.Pause();
                            CurrentIndex++;
                            Album smallItem = RecommendListVM.LoveAlbum[CurrentIndex];
                            InitPlay(smallItem);
                        }
                    }
                }
            }
        #endregion

        #region 第六章、播放器控件相关

            /// <summary>
            /// Leaving the page. It detaches per-frame and sensor work, closes any local file,
            /// stops the network poll and captures the position if nothing else did. Leaving
            /// backwards clears the lists and, unless MediaEnded already posted, writes history and
            /// posts or queues the log. Any other departure parks the log in the log1 slot, saves
            /// the position if past 3 seconds, and calls App.SaveState.
            /// </summary>
            protected override void OnNavigatedFrom(NavigationEventArgs e)
            {
                this.IsDelay = false;
                // Restarted by OnNavigatedTo when the page is shown again.
                CompositionTarget.Rendering -= RenderingHandler;
                if (this.accelerometer != null)
                {
                    this.Stop();
                }
                if (videoStream != null)
                {
                    videoStream.Close();
                }
                if (PlayTime.TotalSeconds == 0)
                {
                    PlayTime = DordaTorPlayer.Position;
                }
                this.MyCheckNetwork.Tick -= new EventHandler(MyTime_CheckNetwork);
                this.MyCheckNetwork.Stop();

                if (e.NavigationMode == System.Windows.Navigation.NavigationMode.Back)
                {
                    //当下级页面返回本页面时，数据清理操作
                    if (RecommendListVM.RecommendAlbums != null && RecommendListVM.RecommendAlbums.Count > 0)
                    {
                        IsListExist = false;
                        RecommendListVM.RecommendAlbums.Clear();
                    }
                    if (RecommendListVM.LoveAlbum != null && RecommendListVM.LoveAlbum.Count > 0)
                    {
                        RecommendListVM.LoveAlbum.Clear();
                    }

                    if (!IsSend && App.CurrentAlbum != null)
                    {
                        string data = null;
                        // History text from PlayTime: 45 s gives MsgLessOneMinuters; 1 h 20 min
                        // gives MsgHourTime formatted with 1 and 20; 25 min 40 s gives
                        // MsgNormalTime with 25, because TotalMinutes is truncated.
                        if (PlayTime.TotalSeconds < 60)
                        {
                            data = PromtMessage.MsgLessOneMinuters;
                        }
                        else if (PlayTime.Hours > 0)
                        {
                            data = string.Format(PromtMessage.MsgHourTime, PlayTime.Hours, PlayTime.Minutes);
                        }
                        else
                        {
                            data = string.Format(PromtMessage.MsgNormalTime, (int)PlayTime.TotalMinutes);
                        }

                        App.CurrentAlbum.Element("episodes").Element("episode").Element("desc").Value = data;
                        App.CurrentAlbum.Element("episodes").Element("episode").Element("played_time").Value = PlayTime.TotalSeconds.ToString();

                        LocalFileHelper.HistoryAdd(App.CurrentAlbum);

                        App.VvData.PlayLog_IsVideo3 = "1";
                        App.VvData.PlayLog_Play_Duration = PlayTime.TotalMilliseconds.ToString();
                        // A positive duration marks the play as real. Both flags are set before
                        // posting so ReadCallback does not zero IsVideo2.
                        if (App.VvData.PlayLog_Play_Duration.ToInt32() > 0)
                        {
                            App.VvData.PlayLog_IsVV2 = "1";
                            App.VvData.PlayLog_IsVideo2 = "1";
                        }
                       
                           
                            // Without a network the same field fixes ReadCallback would make are
                            // applied here, because ReadCallback never runs on this path.
                            if (App.CkeckNetWorkIsAvailable())
                            {
                                PostVvlog();
                            }
                            else
                            {
                                App.VvData.PlayLog_Play_Duration = PlayTime.TotalMilliseconds.ToString();
                                App.VvData.PlayLog_Buffer_Cnt = Buffertimes.ToString();

                                if (App.VvData.PlayLog_From_Type != "3")
                                {
                                    App.VvData.PlayLog_Category_ID = "0";
                                }
                                if (App.VvData.PlayLog_From_Type == "15")
                                {
                                    App.VvData.PlayLog_From_Sub_Type = "0";
                                }
                                if (App.VvData.PlayLog_Play_Duration == "0" || App.VvData.PlayLog_IsVV2 == "0")
                                {
                                    App.VvData.PlayLog_IsVideo2 = "0";
                                }
                                if (App.VvData.PlayLog_Play_Duration.ToInt32() > 0)
                                {
                                    App.VvData.PlayLog_IsVV2 = "1";
                                    App.VvData.PlayLog_IsVideo2 = "1";
                                }

                                string postData = MakeVvPostData(App.VvData);
                                // Substring(3) drops the "vv=" prefix before queueing, matching
                                // what ResponseCallbackS stores after a failed post. The newest entry
                                // carries the older queued ones, as a failed post's does.
                                string queued = VvLogFileHelper.GetFailedLog();
                                VvLogFileHelper.FailedLogAdd(queued != null ? postData.Substring(3) + "\n" + queued : postData.Substring(3));
                            }
                        
                    }
                }
                else
                {
                    App.VvData.PlayLog_Play_Duration = PlayTime.TotalMilliseconds.ToString();
                    App.VvData.PlayLog_Buffer_Cnt = Buffertimes.ToString();

                    if (App.VvData.PlayLog_From_Type != "3")
                    {
                        App.VvData.PlayLog_Category_ID = "0";
                    }
                    if (App.VvData.PlayLog_From_Type == "15")
                    {
                        App.VvData.PlayLog_From_Sub_Type = "0";
                    }
                    if (App.VvData.PlayLog_Play_Duration == "0" || App.VvData.PlayLog_IsVV2 == "0")
                    {
                        App.VvData.PlayLog_IsVideo2 = "0";
                    }
                    if (App.VvData.PlayLog_Play_Duration.ToInt32() > 0)
                    {
                        App.VvData.PlayLog_IsVV2 = "1";
                        App.VvData.PlayLog_IsVideo2 = "1";
                    }

                    string postData = MakeVvPostData(App.VvData);
                    // The log goes to the separate log1 slot. ReadCallback appends and deletes it
                    // with the next post, and a later Back arrival in OnNavigatedTo deletes it.
                    VvLogFileHelper.FailedLogAdd1(postData.Substring(3));
                    // Positions of 3 seconds or less are not saved, so the stored resume point
                    // from an earlier save is kept.
                    if (DordaTorPlayer.Position.TotalSeconds > 3)
                    {
                        TimeOrUrl = DordaTorPlayer.Position.TotalSeconds.ToString();
                        IsolatedStorageSettings.ApplicationSettings[TimeSetting] = TimeOrUrl;
                        IsolatedStorageSettings.ApplicationSettings.Save();
                    }
                    App.SaveState();
                }
            }

            /// <summary>
            /// Captures the position before navigation starts, so OnNavigatedFrom uses it instead
            /// of a later reading.
            /// </summary>
            protected override void OnBackKeyPress(CancelEventArgs e)
            {
                this.PlayTime = this.DordaTorPlayer.Position;
            }

            /// <summary>
            /// Arriving on the page. It resets StartTime and IsFirst, attaches the per-frame
            /// handler, starts sensors and the network poll, and shows the loading bar. A fresh
            /// play goes through PlayVedio. A resume after deactivation restores App state and the
            /// saved settings, then plays the downloaded file if one exists, or else the saved
            /// stream URL.
            /// </summary>
            protected override void OnNavigatedTo(NavigationEventArgs e)
            {
                if (e.NavigationMode == System.Windows.Navigation.NavigationMode.Back)
                {
                    // A Back arrival discards the log1 entry left by a non-Back departure.
                    VvLogFileHelper.DeleteLog1();
                }

                StartTime = DateTime.Now;
                IsFirst = true;
                CompositionTarget.Rendering += RenderingHandler;
                this.Start();

                this.MyCheckNetwork.Interval = TimeSpan.FromMilliseconds(350);
                this.MyCheckNetwork.Tick += new EventHandler(MyTime_CheckNetwork);
                this.MyCheckNetwork.Start();

                // IsDelay stays true until MediaOpened clears it, which arms the 20-second timeout
                // in MyTime_CheckNetwork.
                IsDelay = true;

                if (App.VvData == null)
                {
                    App.VvData = new VvLog();
                }
                // IsVV2 starts at "0" and becomes "1" only once a URL is resolved or a local file
                // is chosen. ReadCallback zeroes IsVideo2 while it is still "0".
                App.VvData.PlayLog_IsVV2 = "0";

                focusProgressBar.Text = "正在请求数据...";
                progressBar.Visibility = Visibility.Visible;
                focusProgressBar.IsOnProgress = true;

                // FromPlay is set by every path that picks a new video, so it takes precedence
                // over a stale deactivation flag.
                if (!App.IsDeactivated || App.FromPlay)
                {
                    //播放新的视频
                    App.FromPlay = false;
                    PlayVedio();
                    return;
                }
                else
                {
                    if (App.isFromStone)
                    {
                        // isFromStone selects restoring App state through App.LoadState before the
                        // settings below are read.
                        App.LoadState();
                    }
                    if (IsolatedStorageSettings.ApplicationSettings.Contains(TimeSetting))
                    {
                        TimeOrUrl = IsolatedStorageSettings.ApplicationSettings[TimeSetting] as String;
                        App.PlayedTime = TimeOrUrl.ToDouble();
                    }
                    if (IsolatedStorageSettings.ApplicationSettings.Contains(VedioNameSetting))
                    {
                        TimeOrUrl = IsolatedStorageSettings.ApplicationSettings[VedioNameSetting] as String;
                        App.VedioTitle = TimeOrUrl;
                    }
                    if (IsolatedStorageSettings.ApplicationSettings.Contains(VedioStartTime))
                    {
                        TimeOrUrl = IsolatedStorageSettings.ApplicationSettings[VedioStartTime] as String;
                        App.Start_Time = TimeOrUrl.ToInt32();
                    }
                    if (IsolatedStorageSettings.ApplicationSettings.Contains(VedioEndTime))
                    {
                        TimeOrUrl = IsolatedStorageSettings.ApplicationSettings[VedioEndTime] as String;
                        App.End_Time = TimeOrUrl.ToInt32();
                    }

                    // A downloaded copy of the current TV_ID is preferred over the saved stream
                    // URL.
                    if (BackgroundFileHelper.IsLocalVideoExists(App.TV_ID))
                    {
                        PlayLocalVedio();
                        return;
                    }

                    if (IsolatedStorageSettings.ApplicationSettings.Contains(UrlSetting))
                    {
                        TimeOrUrl = IsolatedStorageSettings.ApplicationSettings[UrlSetting] as String;
                        App.myplay = TimeOrUrl;
                    }

                    App.VvData.PlayLog_Type = "0";
                    this.StartLoadTime = DateTime.Now;

                    if (App.myplay != null)
                    {
                        DordaTorPlayer.Source = new Uri(App.myplay, UriKind.Absolute);
                    }
                }
            }
        #endregion

        #region 第七章、快进后退，状态图标显示功能事件
        /// <summary>
        /// Jumps 30 s ahead, clamped at the duration. From 1:29:50 in a 1:30:00 video it lands on
        /// the end, which ends playback.
        /// </summary>
        private void QuickGoButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (DordaTorPlayer.Position + TimeSpan.FromSeconds(30) > DordaTorPlayer.NaturalDuration.TimeSpan)
            {
                DordaTorPlayer.Position = DordaTorPlayer.NaturalDuration.TimeSpan;
            }
            else
            {
                DordaTorPlayer.Position = DordaTorPlayer.Position + TimeSpan.FromSeconds(30);
            }
        }

        /// <summary>
        /// Jumps 30 s back, clamped at zero: from 0:00:20 it goes to 0:00:00.
        /// </summary>
        private void QuickBackButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (DordaTorPlayer.Position - TimeSpan.FromSeconds(30) < new TimeSpan(0, 0, 0))
            {
                DordaTorPlayer.Position = new TimeSpan(0, 0, 0);
            }
            else
            {
                DordaTorPlayer.Position = DordaTorPlayer.Position - TimeSpan.FromSeconds(30);
            }
        }

        /// <summary>
        /// Keeps the button image and IsPlay in step with the player. Each entry into Buffering
        /// counts once and shows the buffering indicator, and any other state hides it.
        /// </summary>
        private void DordaTorPlayer_CurrentStateChanged(object sender, RoutedEventArgs e)
        {
            if (DordaTorPlayer.CurrentState == MediaElementState.Paused)
            {
                this.PlayOrPauseButton.Source = new BitmapImage(new Uri("/VelveNix;component/icons/播放按钮.png", UriKind.Relative));
                IsPlay = false;
            }
            if (DordaTorPlayer.CurrentState == MediaElementState.Playing)
            {
                this.PlayOrPauseButton.Source = new BitmapImage(new Uri("/VelveNix;component/icons/暂停按钮.png", UriKind.Relative));
                IsPlay = true;
                CloseBufferingLoading();
            }

            if (DordaTorPlayer.CurrentState == MediaElementState.Buffering)
            {
                Buffertimes += 1;
                BufferingLoading();
            }
            else
            {
                CloseBufferingLoading();
            }
        }

        #endregion

        #region 第八章、功能函数
        /// <summary>
        /// Starts the current App item. A downloaded file goes to PlayLocalVedio. Otherwise the URL
        /// is resolved asynchronously, and the callback sets the resume point, records a
        /// recent-play entry for new items, saves the URL, title and skip times in settings, and
        /// assigns the source.
        /// </summary>
        private void PlayVedio()
        {
            if (BackgroundFileHelper.IsLocalVideoExists(App.TV_ID))
            {
                PlayLocalVedio();
            }
            else
            {
                try
                {
                    //传入的第一个参数，对应PlayUrl系统调用参数视频网址。
                    if (getVideoUrl == null)
                    {
                        getVideoUrl = new GetVideoUrl();
                    }

                    DateTime tempTime = DateTime.Now;
                    // IsVV2 stays "0" until the resolver answers, so a post made meanwhile reports
                    // no video.
                    App.VvData.PlayLog_IsVV2 = "0";
                    getVideoUrl.GetUrl(App.InitUrl, (url, cdnInfo, isOversea, exception) =>
                    {
                        App.VvData.PlayLog_IsVV2 = "1";
                        App.VvData.PlayLog_Addr_LoadTime = (DateTime.Now - tempTime).TotalMilliseconds.ToString();
                        Microsoft.Devices.MediaHistoryItem recentPlay;
                        try
                        {
                            // An item already in local history resumes from its played_time and
                            // uses its stored skip times. A finished item, whose desc equals
                            // MsgHistoryDesc, and an id mismatch both start at 0.
                            if (LocalFileHelper.IsAlbumExists(App.TV_ID.ToInt32()))
                            {
                                XElement album = LocalFileHelper.GetAlbumInfo(App.TV_ID.ToInt32());
                                if (App.TV_ID == album.Element("episodes").Element("episode").Element("tv_id").Value)
                                {
                                    App.PlayedTime = album.Element("episodes").Element("episode").Element("played_time").Value.ToDouble();
                                    App.Start_Time = album.Element("episodes").Element("episode").Element("start_time").Value.ToInt32();
                                    App.End_Time = album.Element("episodes").Element("episode").Element("end_time").Value.ToInt32(); if (album.Element("episodes").Element("episode").Element("desc").Value == PromtMessage.MsgHistoryDesc)
                                    {
                                        App.PlayedTime = 0;
                                    }
                                }
                                else
                                {
                                    App.PlayedTime = 0;
                                }
                            }
                            else
                            {
                                App.PlayedTime = 0;
                                try
                                {
                                    // The recent-play context key is AlbumID followed by TV_ID
                                    // with no separator: album 123 and episode "456" give
                                    // "123456".
                                    string strimage = App.AlbumID.ToString() + App.TV_ID;
                                    if (App.HubImage != null)
                                    {
                                        MemoryStream stream = new MemoryStream();
                                        WriteableBitmap wb = new WriteableBitmap(App.HubImage, null);
                                        // Writes the hub image as a 120×160 JPEG at quality 100;
                                        // the stream is rewound to position 0 before it is handed
                                        // over.
                                        wb.SaveJpeg(stream, 120, 160, 0, 100);

                                        recentPlay = new Microsoft.Devices.MediaHistoryItem();
                                        recentPlay.Source = " ";
                                        recentPlay.ImageStream = stream;
                                        recentPlay.ImageStream.Position = 0;
                                        recentPlay.Title = App.VedioTitle;
                                        recentPlay.PlayerContext.Add("recent", strimage);

                                        Microsoft.Devices.MediaHistory.Instance.WriteRecentPlay(recentPlay);
                                        stream.Close();
                                        // HubImage is cleared after use, so one image serves one
                                        // recent-play entry.
                                        App.HubImage = null;
                                    }
                                }
                                catch
                                {
                                }

                            }
                        }
                        catch
                        {
                        }
                        App.myplay = url;
                        TimeOrUrl = App.myplay;
                        // Each setting is saved immediately, so a deactivation at any later point
                        // finds the URL, title and skip times needed to resume.
                        IsolatedStorageSettings.ApplicationSettings[UrlSetting] = TimeOrUrl;
                        IsolatedStorageSettings.ApplicationSettings.Save();
                        TimeOrUrl = App.VedioTitle;
                        IsolatedStorageSettings.ApplicationSettings[VedioNameSetting] = TimeOrUrl;
                        IsolatedStorageSettings.ApplicationSettings.Save();
                        IsolatedStorageSettings.ApplicationSettings[VedioStartTime] = App.Start_Time.ToString();
                        IsolatedStorageSettings.ApplicationSettings.Save();
                        IsolatedStorageSettings.ApplicationSettings[VedioEndTime] = App.End_Time.ToString();
                        IsolatedStorageSettings.ApplicationSettings.Save();
                        DordaTorPlayer.AutoPlay = true;

                        App.VvData.PlayLog_Type = "0";
                        this.StartLoadTime = DateTime.Now;

                        // A null URL leaves the source unassigned. The network poll then shows the
                        // error dialog only if a source from earlier is set.
                        if (url != null)
                        {
                            DordaTorPlayer.Source = new Uri(url, UriKind.Absolute);
                        }
                    });
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Rewrites the single episode element of the given album in place with the new episode's
        /// fields and resets played_time and desc to "0". The same element is returned, so
        /// App.CurrentAlbum keeps its album-level data. A null element is returned unchanged.
        /// </summary>
        private XElement InitNextAlbum(Episode episode, XElement xelement)
        {
            if (xelement != null)
            {
                xelement.Element("episodes").Element("episode").Element("tv_file_len").Value = episode.FileLen;
                xelement.Element("episodes").Element("episode").Element("start_time").Value = episode.StartTime.ToString();
                xelement.Element("episodes").Element("episode").Element("end_time").Value = episode.EndTime.ToString();
                xelement.Element("episodes").Element("episode").Element("tv_duration").Value = episode.TvDuration.ToString();
                xelement.Element("episodes").Element("episode").Element("url").Value = episode.EpisodeUrl;
                xelement.Element("episodes").Element("episode").Element("tv_id").Value = episode.Id.ToString();
                xelement.Element("episodes").Element("episode").Element("order").Value = episode.Order.ToString();
                xelement.Element("episodes").Element("episode").Element("tv_name").Value = episode.Name;
                xelement.Element("episodes").Element("episode").Element("played_time").Value = "0";
                xelement.Element("episodes").Element("episode").Element("desc").Value = "0";
            }
            return xelement;
        }
        #endregion

        #region 第九章、跳过片头片尾提示
        /// <summary>
        /// Shows at most one hint and then seeks and plays. With skipping on, it goes to the title
        /// end st when the resume point pt is before it, and to pt otherwise. With skipping off it
        /// always starts at 0. For example st 90 with pt 30 gives 90 s; pt 600 gives 600 s; st -1
        /// with pt 0 gives 0 s.
        /// </summary>
        private void SkipTitlesVideo(int st, double pt)
        {
            // Start_Time values -1 and 0 both mean there is no title section to skip, so only the
            // first-visit shake hint can appear.
            if(App.Start_Time != -1 && App.Start_Time!=0)
            {
                if (App.isSkip)
                {
                    UpdateConfig();

                    // When GetFirstSkip reports the first skip, the skip hint is shown and
                    // UpdateConfig runs again; otherwise the shake hint is shown once per app run
                    // through IsFirstInPlayer.
                    if (NetworkCheck.GetFirstSkip())
                    {
                        ShowSkipMessage(PromtMessage.MsgSkipTrailers, 3000);
                        UpdateConfig();
                    }
                    else if(App.IsFirstInPlayer)
                    {
                        App.IsFirstInPlayer = false;
                        ShowSkipMessage(PromtMessage.MsgShake, 3000);
                    }
                }
                else if(App.IsFirstInPlayer)
                {
                    App.IsFirstInPlayer = false;
                    ShowSkipMessage(PromtMessage.MsgShake, 3000);
                }
            }
            else if (App.IsFirstInPlayer)
            {
                App.IsFirstInPlayer = false;
                ShowSkipMessage(PromtMessage.MsgShake, 3000);
            }


            if (App.isSkip)
            {
                if (st != -1 && (int)pt < st)
                {
                    DordaTorPlayer.Position = TimeSpan.FromSeconds(st);
                }
                else
                {
                    DordaTorPlayer.Position = TimeSpan.FromSeconds(pt);
                }
            }
            else
            {
                DordaTorPlayer.Position = TimeSpan.FromSeconds(0);
            }
            DordaTorPlayer.Play();
        }

        /// <summary>
        /// 显示提示层，到时自动隐藏
        /// </summary>
        private void ShowSkipMessage(String MsgShow,int timeout)
        {
            skipTextBlock.Text = MsgShow;
            this.MsgGrid.Visibility = Visibility.Visible;
            secTimer.Interval = TimeSpan.FromMilliseconds(timeout);
            secTimer.Tick += new EventHandler(hideSkipMessage);
            secTimer.Start();
        }
        /// <summary>
        /// 隐藏上面那个提示层
        /// </summary>
        private void hideSkipMessage(object sender, EventArgs e)
        {
            secTimer.Tick -= new EventHandler(hideSkipMessage);
            secTimer.Stop();
            this.MsgGrid.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Jumps to the end when skipping is on, which raises MediaEnded and so moves on to the
        /// next video.
        /// </summary>
        private void SkipTrailerVideo()
        {
            if (App.isSkip)
            {
                DordaTorPlayer.Position = DordaTorPlayer.NaturalDuration.TimeSpan;
            }
        }       
        #endregion

        #region 第十章、功能函数

        /// <summary>
        /// Passes the stored remind type to UpdateNotifyRemindType2 as the matching NetworkHelper
        /// constant. Any value other than "Once", "EveryTime" or "Never" changes nothing.
        /// </summary>
        public void UpdateConfig()
        {
            String remindType = NetworkCheck.GetRemindType();
            if (remindType == "Once")
            {
                NetworkCheck.UpdateNotifyRemindType2(NetworkHelper.Remind_Once);
            }
            else if (remindType == "EveryTime")
            {
                NetworkCheck.UpdateNotifyRemindType2(NetworkHelper.Remind_EveryTime);
            }
            else if (remindType == "Never")
            {
                NetworkCheck.UpdateNotifyRemindType2(NetworkHelper.Remind_Never);
            }
        }

        /// <summary>
        /// The buffering indicator is shown only while the main loading bar is collapsed, so the
        /// initial load never shows both.
        /// </summary>
        private void BufferingLoading()
        {
            if (this.progressBar.Visibility == Visibility.Collapsed)
            {
                this.bufferBar.Visibility = Visibility.Visible;
                this.bufferBar.IsShowText = Visibility.Visible;
                this.bufferBar.IsOnProgress = true;
            }
        }

        private void CloseBufferingLoading()
        {
            if (this.bufferBar.Visibility == Visibility.Visible)
            {
                this.bufferBar.Visibility = Visibility.Collapsed;
                this.bufferBar.IsShowText = Visibility.Collapsed;
                this.bufferBar.IsOnProgress = false;
            }
        }

        private void ShowDataErrDialog()
        {
            this.DataErrGrid.Visibility = Visibility.Visible;
        }

        private void HideDataErrDialog()
        {
            this.DataErrGrid.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// GoBack is queued on the dispatcher and runs after the click handler returns.
        /// </summary>
        private void DataErrGrid_OK_Click(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(delegate()
            {
                this.NavigationService.GoBack();
            });

        }

        /// <summary>
        /// Retries loading after the error dialog. It posts the pending log, restarts the 20-second
        /// timeout and the network poll, and repeats OnNavigatedTo's load paths. Unlike
        /// OnNavigatedTo, its resume path does not check for a downloaded file and always uses the
        /// saved URL.
        /// </summary>
        private void DataErrGrid_Refresh_Click(object sender, RoutedEventArgs e)
        {
            PostVvlog();
            HideDataErrDialog();
            StartTime = DateTime.Now;
            this.MyCheckNetwork.Interval = TimeSpan.FromMilliseconds(350);
            this.MyCheckNetwork.Tick += new EventHandler(MyTime_CheckNetwork);
            this.MyCheckNetwork.Start();
            IsDelay = true;
            focusProgressBar.Text = "正在请求数据...";
            progressBar.Visibility = Visibility.Visible;
            focusProgressBar.IsOnProgress = true;

            if (!App.IsDeactivated || App.FromPlay)
            {
                //播放新的视频
                App.FromPlay = false;
                PlayVedio();
                return;
            }
            else
            {
                if (App.isFromStone)
                {
                    App.LoadState();
                }
                if (IsolatedStorageSettings.ApplicationSettings.Contains(TimeSetting))
                {
                    TimeOrUrl = IsolatedStorageSettings.ApplicationSettings[TimeSetting] as String;
                    App.PlayedTime = TimeOrUrl.ToDouble();
                }
                if (IsolatedStorageSettings.ApplicationSettings.Contains(UrlSetting))
                {
                    TimeOrUrl = IsolatedStorageSettings.ApplicationSettings[UrlSetting] as String;
                    App.myplay = TimeOrUrl;
                }
                if (IsolatedStorageSettings.ApplicationSettings.Contains(VedioNameSetting))
                {
                    TimeOrUrl = IsolatedStorageSettings.ApplicationSettings[VedioNameSetting] as String;
                    App.VedioTitle = TimeOrUrl;
                }

                if (IsolatedStorageSettings.ApplicationSettings.Contains(VedioStartTime))
                {
                    TimeOrUrl = IsolatedStorageSettings.ApplicationSettings[VedioStartTime] as String;
                    App.Start_Time = TimeOrUrl.ToInt32();
                }
                if (IsolatedStorageSettings.ApplicationSettings.Contains(VedioEndTime))
                {
                    TimeOrUrl = IsolatedStorageSettings.ApplicationSettings[VedioEndTime] as String;
                    App.End_Time = TimeOrUrl.ToInt32();
                }

                App.VvData.PlayLog_Type = "0";
                this.StartLoadTime = DateTime.Now;

                if (App.myplay != null)
                {
                    DordaTorPlayer.Source = new Uri(App.myplay, UriKind.Absolute);
                }
            }
        }

        #endregion

        #region 进度条的触摸事件

        /// <summary>
        /// Maps a tap on the slider to a 0..1 value: 10 px of left inset and a 750 px track. A tap
        /// at x = 385 gives 0.5. ValueChanged then seeks, because the frame handler is not writing
        /// at that moment.
        /// </summary>
        private void ProgressSlider_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            Point mousePosition = e.GetPosition(this.ProgressSlider);
            double value = (mousePosition.X - 10) / (750);
            ProgressSlider.Value = value;
        }

        #endregion

        #region 数据的发送

        /// <summary>
        /// 上传数据
        /// </summary>
        private void PostVvlog()
        {
            IsShackSend = true;
            string Url = "http://iface.vvlog.example/api/vvlog.jsp";
            HttpWebRequest httpRequest = (HttpWebRequest)HttpWebRequest.Create(Url);
            httpRequest.ContentType = "application/x-www-form-urlencoded";
            httpRequest.Method = "POST";
            httpRequest.BeginGetRequestStream(new AsyncCallback(ReadCallback), httpRequest);
        }

        /// <summary>
        /// Builds and writes the POST body once the request stream is available. The current log
        /// line comes first, then any queued failed entries, then the log1 entry, which is deleted
        /// once taken. The per-video counters are reset so the next log starts clean. With no
        /// stream the body is queued instead of sent.
        /// </summary>
        private void ReadCallback(IAsyncResult asynchronousResult)
        {
            HttpWebRequest httpRequest = (HttpWebRequest)asynchronousResult.AsyncState;
            Stream postStream = null;
            try
            {
                postStream = httpRequest.EndGetRequestStream(asynchronousResult);
            }
            catch (WebException)
            {
            }

            App.VvData.PlayLog_Buffer_Cnt = Buffertimes.ToString();
            // Load times above 20 s are reported as "0": 25000 ms becomes "0", while 18000 ms is
            // kept.
            if(App.VvData.PlayLog_Load_Time.ToInt32() > 20000)
            {
                App.VvData.PlayLog_Load_Time = "0";
            }

            if (App.VvData.PlayLog_From_Type != "3")
            {
                App.VvData.PlayLog_Category_ID = "0";
            }
            if (App.VvData.PlayLog_From_Type == "15")
            {
                App.VvData.PlayLog_From_Sub_Type = "0";
            }
            if (App.VvData.PlayLog_Play_Duration == "0" || App.VvData.PlayLog_IsVV2 == "0")
            {
                App.VvData.PlayLog_IsVideo2 = "0";
            }

            LogData = MakeVvPostData(App.VvData);

            if (VvLogFileHelper.isLogExist())
            {
                String logdata = VvLogFileHelper.GetFailedLog();
                if (logdata != null)
                {
                    LogData = LogData+"\n"+logdata;
                }
            }

            String logdata1 = VvLogFileHelper.GetFailedLog1();
            if (logdata1 != null)
            {
                LogData = LogData + "\n" + logdata1;
                VvLogFileHelper.DeleteLog1();
            }

            // These resets happen before the write, so a later log starts from zero whether or not
            // this post succeeds.
            App.VvData.PlayLog_IsVideo3 = "0";
            App.VvData.PlayLog_From_Sub_Type = "0";

            Buffertimes = 0;
            App.VvData.PlayLog_IsVV2 = "0";
            App.VvData.PlayLog_IsVV1 = "0";
            App.VvData.PlayLog_Api_LoadTime = "0";
            App.VvData.PlayLog_Load_Time = "0";
            App.VvData.PlayLog_Play_Duration = "0";

            if (LogData != null)
            {
                // Without a request stream the body is queued as ResponseCallbackS queues a failed
                // post.
                if (postStream == null)
                {
                    VvLogFileHelper.FailedLogAdd(LogData.Substring(3));
                    return;
                }
                byte[] byteArray = Encoding.UTF8.GetBytes(LogData);
                postStream.Write(byteArray, 0, byteArray.Length);
                postStream.Close();

                // ResponseCallbackS decides from the reply whether the queued entries that went
                // with this body can be dropped.
                httpRequest.BeginGetResponse(new AsyncCallback(ResponseCallbackS), httpRequest);
            }
        }

        /// <summary>
        /// Reads the reply to a log post. The exact reply "OK" deletes the queued failed log,
        /// because its entries went out with this body. Any other reply, or any exception, queues
        /// the body without its first three characters, the "vv=" prefix, so it can be sent again
        /// with the next post.
        /// </summary>
        private void ResponseCallbackS(IAsyncResult result)
        {
            try
            {
                // Get the original HttpWebRequest object.  
                HttpWebRequest request = (HttpWebRequest)result.AsyncState;
                WebResponse response = request.EndGetResponse(result);
                using (Stream stream = response.GetResponseStream())
                {
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        string strReturn = reader.ReadToEnd();
                        if (strReturn == "OK")
                        {
                            if (VvLogFileHelper.isLogExist())
                            {
                                VvLogFileHelper.DeleteLog();
                            }
                        }
                        else
                        {
                            if (LogData != null)
                            {
                                LogData = LogData.Substring(3);
                                VvLogFileHelper.FailedLogAdd(LogData);
                            }
                        }
                    }
                }
            }
            catch
            {
                if (LogData != null)
                {
                    LogData = LogData.Substring(3);
                    VvLogFileHelper.FailedLogAdd(LogData);
                }
            }
        }

        /// <summary>
        /// Network code for the log: 0 when offline or of an unrecognised type, 1 WiFi, 2 GSM, 9
        /// CDMA, 8 Ethernet.
        /// </summary>
        private int GetNetWorkCode()
        {
            if (!App.CkeckNetWorkIsAvailable())
            {
                return 0;
            }
            else
            {
                string StringNetType = NetworkHelper.GetNetWorkType();
                switch (StringNetType)
                {
                    case "WiFi":
                        return 1;
                    case "GSM":
                        return 2;
                    case "CDMA":
                        return 9;
                    case "ETHERNET":
                        return 8;
                    default:
                        return 0;
                }
            }
        }
        #endregion

        #region 鼠标进入和离开事件
        /// <summary>
        /// While the slider thumb is dragged, the toolbar's auto-hide is cancelled.
        /// </summary>
        private void Thumb_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            isMouseAtGrid = true;
            this.MyTimerTools.Tick -= new EventHandler(MyTime_Tools);
            this.MyTimerTools.Stop();
        }

        /// <summary>
        /// After a drag, the 5-second auto-hide restarts if the toolbar is still visible.
        /// </summary>
        private void Thumb_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            isMouseAtGrid = false;
            if (this.ToolsGrid.Visibility == Visibility.Visible)
            {
                this.MyTimerTools.Interval = TimeSpan.FromSeconds(5);
                this.MyTimerTools.Tick += new EventHandler(MyTime_Tools);
                this.MyTimerTools.Start();
                this.IsTimerStartTools = true;
            }
        }

        /// <summary>
        /// A finger on the play button cancels the auto-hide, like the other controls.
        /// </summary>
        private void PlayOrPauseButton_MouseEnter(object sender, MouseEventArgs e)
        {
            isMouseAtGrid = true;
            this.MyTimerTools.Tick -= new EventHandler(MyTime_Tools);
            this.MyTimerTools.Stop();
        }

        /// <summary>
        /// Leaving the play button restarts the 5-second auto-hide while the toolbar shows.
        /// </summary>
        private void PlayOrPauseButton_MouseLeave(object sender, MouseEventArgs e)
        {
            isMouseAtGrid = false;
            if (this.ToolsGrid.Visibility == Visibility.Visible)
            {
                this.MyTimerTools.Interval = TimeSpan.FromSeconds(5);
                this.MyTimerTools.Tick += new EventHandler(MyTime_Tools);
                this.MyTimerTools.Start();
                this.IsTimerStartTools = true;
            }
        }

        /// <summary>
        /// Same auto-hide cancel for the fast-forward button.
        /// </summary>
        private void QuickGoButton_MouseEnter(object sender, MouseEventArgs e)
        {
            isMouseAtGrid = true;
            this.MyTimerTools.Tick -= new EventHandler(MyTime_Tools);
            this.MyTimerTools.Stop();
        }

        /// <summary>
        /// Same 5-second restart after leaving the fast-forward button.
        /// </summary>
        private void QuickGoButton_MouseLeave(object sender, MouseEventArgs e)
        {
            isMouseAtGrid = false;
            if (this.ToolsGrid.Visibility == Visibility.Visible)
            {
                this.MyTimerTools.Interval = TimeSpan.FromSeconds(5);
                this.MyTimerTools.Tick += new EventHandler(MyTime_Tools);
                this.MyTimerTools.Start();
                this.IsTimerStartTools = true;
            }
        }

        /// <summary>
        /// Same auto-hide cancel for the rewind button.
        /// </summary>
        private void QuickBackButton_MouseEnter(object sender, MouseEventArgs e)
        {
            isMouseAtGrid = true;
            this.MyTimerTools.Tick -= new EventHandler(MyTime_Tools);
            this.MyTimerTools.Stop();
        }

        /// <summary>
        /// Same 5-second restart after leaving the rewind button.
        /// </summary>
        private void QuickBackButton_MouseLeave(object sender, MouseEventArgs e)
        {
            isMouseAtGrid = false;
            if (this.ToolsGrid.Visibility == Visibility.Visible)
            {
                this.MyTimerTools.Interval = TimeSpan.FromSeconds(5);
                this.MyTimerTools.Tick += new EventHandler(MyTime_Tools);
                this.MyTimerTools.Start();
                this.IsTimerStartTools = true;
            }
        }
        #endregion

        #region 播放本地视频的的功能

        /// <summary>
        /// Plays the downloaded copy of App.TV_ID. The network poll is stopped because no stream is
        /// involved. The resume point is taken from local history as in PlayVedio, the title is
        /// marked as local, the settings are saved, and the file is opened and given to the player.
        /// Log type "1" and zero URL and API times mark a local play.
        /// </summary>
        private void PlayLocalVedio()
        {
            this.MyCheckNetwork.Tick -= new EventHandler(MyTime_CheckNetwork);
            this.MyCheckNetwork.Stop();

            if (LocalFileHelper.IsAlbumExists(App.TV_ID.ToInt32()))
            {
                XElement album = LocalFileHelper.GetAlbumInfo(App.TV_ID.ToInt32());

                if (App.TV_ID == album.Element("episodes").Element("episode").Element("tv_id").Value)
                {
                    App.PlayedTime = album.Element("episodes").Element("episode").Element("played_time").Value.ToDouble();
                    App.Start_Time = album.Element("episodes").Element("episode").Element("start_time").Value.ToInt32();
                    App.End_Time = album.Element("episodes").Element("episode").Element("end_time").Value.ToInt32(); if (album.Element("episodes").Element("episode").Element("desc").Value == PromtMessage.MsgHistoryDesc)
                    {
                        App.PlayedTime = 0;
                    }
                }
                else
                {
                    App.PlayedTime = 0;
                }
            }
            else
            {
                App.PlayedTime = 0;
            }

            // A title already prefixed has "[" at index 0 and the four characters after it at
            // 1..4. Checking them keeps the prefix from being added twice, and Length > 6 keeps
            // Substring(1, 4) in range.
            if (App.VedioTitle.Length > 6 && App.VedioTitle.Substring(1, 4) == "本地视频")
            {
                App.VedioTitle = App.VedioTitle;
            }
            else
            {
                App.VedioTitle = "[本地视频]" + App.VedioTitle;
            }

            TimeOrUrl = App.VedioTitle;
            IsolatedStorageSettings.ApplicationSettings[VedioNameSetting] = TimeOrUrl;
            IsolatedStorageSettings.ApplicationSettings.Save();
            IsolatedStorageSettings.ApplicationSettings[VedioStartTime] = App.Start_Time.ToString();
            IsolatedStorageSettings.ApplicationSettings.Save();
            IsolatedStorageSettings.ApplicationSettings[VedioEndTime] = App.End_Time.ToString();
            IsolatedStorageSettings.ApplicationSettings.Save();

            IsolatedStorageFile iso = IsolatedStorageFile.GetUserStoreForApplication();
            // Downloaded episodes are stored as velvenixs/{TV_ID}.mp4 in isolated storage.
            string FileName = System.String.Format("velvenixs/{0}.mp4", App.TV_ID);
            if (videoStream != null)
            {
                videoStream.Close();
            }
            // FileMode.Open requires the file to exist. Every caller checks through
            // BackgroundFileHelper before reaching here.
            videoStream = iso.OpenFile(FileName, FileMode.Open, FileAccess.ReadWrite);
            //setting autoplay true
            DordaTorPlayer.AutoPlay = true;

            App.VvData.PlayLog_Api_LoadTime = "0";
            App.VvData.PlayLog_Addr_LoadTime = "0";
            App.VvData.PlayLog_IsVV2 = "1";
            App.VvData.PlayLog_Type = "1";
            // StartLoadTime is reset so MediaOpened measures only the time to open this file.
            this.StartLoadTime = DateTime.Now;

            if (videoStream != null)
            {
                DordaTorPlayer.SetSource(videoStream);
            }
        }

        #endregion

        #region 触发重力加速计

        #region 第十二章、重力感应设置为非默认。

        /// <summary>
        /// Accelerometer 传感器 CurrentValueChanged事件处理程序。
        /// </summary>
        /// <param name="sender">事件的发送方对象。</param>
        /// <param name="e">Accelerometer 传感器 CurrentValueChanged事件处理程序参数实例。</param>
        private void accelerometer_CurrentValueChanged(object sender, Microsoft.Devices.Sensors.SensorReadingEventArgs<Microsoft.Devices.Sensors.AccelerometerReading> e)
        {
            // Dispatch the event to the UI thread.
            this.Dispatcher.BeginInvoke(() => this.UpdateUI(e.SensorReading));
        }

        /// <summary>
        /// 根据重力读数处理摇一摇操作。
        /// </summary>
        /// <param name="accelerometerReading">重力读数。</param>
        private void UpdateUI(Microsoft.Devices.Sensors.AccelerometerReading accelerometerReading)
        {
            // Shake detection on the UI thread. The sum of absolute changes on the three axes
            // since the last reading must exceed 2. A change of 1.2 on X and 0.9 on Y gives 2.1,
            // which counts as a shake. Shakes count only while the player is not paused and at
            // least 10 s in. They then either write history or advance to the next video, by rules
            // that match GetNextVideo.
            Microsoft.Xna.Framework.Vector3 acceleration = accelerometerReading.Acceleration;
            float ValueSum = 0;

            // The first reading after OnNavigatedTo only seeds lastX/Y/Z.
            if (!IsFirst)
            {
                if (DordaTorPlayer.CurrentState != MediaElementState.Paused)
                {
                    ValueSum = Math.Abs(acceleration.X - this.lastX)
                                        + Math.Abs(acceleration.Y - this.lastY)
                                        + Math.Abs(acceleration.Z - this.lastZ);
                    if (ValueSum > 2)
                    {
                        if (DordaTorPlayer.Position.TotalSeconds >= 10)
                        {
                            // First shake after a post: IsShackSend is false, so only history and
                            // the log are written. The post sets the flag, and the next shake
                            // advances.
                            if (!IsShackSend)
                            {
                                this.WriteHistory();
                            }

                            else
                            {
                                // Pausing and clearing the flag means one shake advances once.
                                // this.Stop() calls below stop further readings until InitPlay or
                                // a failure path starts them again.
                                DordaTorPlayer.Pause();
                                IsShackSend = false;
                                if (App.CategoryID != 6 && App.CategoryID != 102 && App.CategoryID != 14)
                                {
                                    if (App.CurrentAlbum.Element("TvSets").Value.ToInt32() > 1)
                                    {

                                        if (App.CurrentAlbum.Element("episodes").Element("episode").Element("order").Value.ToInt32() < App.CurrentAlbum.Element("episode_count").Value.ToInt32())
                                        {
                                            // IsShowMsg makes MediaOpened show the multi-part hint
                                            // for the new episode.
                                            IsShowMsg = true;

                                            focusProgressBar.Text = "正在请求数据...";
                                            progressBar.Visibility = Visibility.Visible;
                                            focusProgressBar.IsOnProgress = true;

                                            //从下载视频中读取数据。
                                            if (BackgroundFileHelper.IsNextVideoExists(App.CurrentAlbum.Element("album_id").Value, App.CurrentAlbum.Element("episodes").Element("episode").Element("order").Value))
                                            {
                                                XElement xelement = BackgroundFileHelper.GetNextAlbum(App.CurrentAlbum.Element("album_id").Value, (App.CurrentAlbum.Element("episodes").Element("episode").Element("order").Value.ToInt32() + 1));

                                                if (xelement != null)
                                                {
                                                    App.InitUrl = xelement.Element("episodes").Element("episode").Element("url").Value;
                                                    App.TV_ID = xelement.Element("episodes").Element("episode").Element("tv_id").Value;
                                                    App.VedioTitle = xelement.Element("episodes").Element("episode").Element("tv_name").Value;
                                                    App.Start_Time = xelement.Element("episodes").Element("episode").Element("start_time").Value.ToInt32();
                                                    App.End_Time = xelement.Element("episodes").Element("episode").Element("end_time").Value.ToInt32();
                                                    App.PlayedTime = 0;
                                                    App.CurrentAlbum = xelement;
                                                    App.FromPlay = true;
                                                    if (App.VedioTitle.Length > 32)
                                                    {
                                                        App.VedioTitle = App.VedioTitle.Substring(0, 30) + "...";
                                                    }

                                                    PlayLocalVedio();

                                                }
                                            }
                                            else
                                            {
                                                // The same order-as-index rule as GetNextVideo picks
                                                // the following episode from the fetched album.
                                                int neworder = App.CurrentAlbum.Element("episodes").Element("episode").Element("order").Value.ToInt32();
                                                DateTime tempTime = DateTime.Now;
                                                Uri uri = new Uri(UrlHelper.MakeSimpleRequestUrl("iface3", App.CurrentContext.Did) + "&album_id=" + App.AlbumID + "&version=" + App.Version, UriKind.Absolute);
                                                CommonDataService.GetAlbumInfo(uri, (album, smallAlbum, exception) =>
                                                {
                                                    if (album != null)
                                                    {
                                                        App.VvData.PlayLog_Api_LoadTime = (System.DateTime.Now - tempTime).TotalMilliseconds.ToString();
                                                        App.VvData.PlayLog_IsVV1 = "1";
                                                        App.InitUrl = album.EpisodeCollection[neworder].EpisodeUrl;
                                                        App.TV_ID = album.EpisodeCollection[neworder].Id.ToString();
                                                        App.VedioTitle = album.EpisodeCollection[neworder].Name;
                                                        App.Start_Time = album.EpisodeCollection[neworder].StartTime;
                                                        App.End_Time = album.EpisodeCollection[neworder].EndTime;
                                                        App.PlayedTime = 0;
                                                        App.CurrentAlbum = InitNextAlbum(album.EpisodeCollection[neworder], App.CurrentAlbum);
                                                        App.FromPlay = true;
                                                        if (App.VedioTitle.Length > 32)
                                                        {
                                                            App.VedioTitle = App.VedioTitle.Substring(0, 30) + "...";
                                                        }
                                                        StartTime = DateTime.Now;

                                                        // From type "13" marks an episode change inside the
                                                        // album, as in GetNextVideo.
                                                        App.VvData.PlayLog_From_Type = "13";
                                                        App.VvData.PlayLog_From_Sub_Type = "0";

                                                        PlayVedio();
                                                    }
                                                    else
                                                    {
                                                        NavigationService.GoBack();
                                                    }
                                                });
                                            }
                                        }
                                        else
                                        {
                                            // After the last episode, the first shake fetches the
                                            // 8-item "rec01" list and shows it. A failed fetch
                                            // sets IsGoBack, reports the error and resumes
                                            // playback with sensors on.
                                            if (!IsListExist)
                                            {
                                                DateTime tempTime = DateTime.Now;
                                                if (RecommendListVM.RecommendAlbums == null || RecommendListVM.RecommendAlbums.Count == 0)
                                                {
                                                    this.Stop();
                                                    RecommendListVM.OnGetRecommendAlbums(App.AlbumID.ToString(), App.CategoryID.ToString(), 8, "rec01", (exception) =>
                                                    {
                                                        if (exception == null)
                                                        {
                                                            App.VvData.PlayLog_From_Type = "14";
                                                            App.VvData.PlayLog_From_Sub_Type = "0";

                                                            App.VvData.PlayLog_Api_LoadTime = (System.DateTime.Now - tempTime).TotalMilliseconds.ToString();
                                                            App.VvData.PlayLog_IsVV1 = "1";
                                                            IsGoBack = false;
                                                            IsListExist = true;
                                                            LikeTitle.Text = "猜您喜欢";
                                                            VideoList.Visibility = Visibility.Visible;
                                                        }
                                                        else
                                                        {
                                                            IsGoBack = true; ;
                                                            MessageBox.Show(PromtMessage.MsgGetListError);
                                                            Start();
                                                            DordaTorPlayer.Play();
                                                        }
                                                    });
                                                }
                                            }
                                            else
                                            {
                                                // Later shakes step through the list, which is
                                                // cleared at index 7 as in GetNextVideo. From type
                                                // "7" marks a shake-started play.
                                                this.Stop();
                                                CurrentIndex++;
                                                IsShowMsg = true;
                                                SmallAlbum smallItem = RecommendListVM.RecommendAlbums[CurrentIndex];
                                                if (CurrentIndex == 7)
                                                {
                                                    IsListExist = false;
                                                    RecommendListVM.RecommendAlbums.Clear();
                                                }
                                                App.VvData.PlayLog_From_Type = "7";
                                                App.VvData.PlayLog_From_Sub_Type = "0";
                                                InitPlay(smallItem);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Single videos first use a shown recommended list, then
                                        // the 3-item LoveAlbum list, fetching it when it is empty.
                                        if (RecommendListVM.RecommendAlbums != null && RecommendListVM.RecommendAlbums.Count > 0)
                                        {
                                            this.Stop();
                                            CurrentIndex++;
                                            IsShowMsg = true;
                                            SmallAlbum smallItem = RecommendListVM.RecommendAlbums[CurrentIndex];
                                            if (CurrentIndex == 7)
                                            {
                                                IsListExist = false;
                                                RecommendListVM.RecommendAlbums.Clear();
                                            }
                                            //记录来播放方式：播放来自数据源和列表下标表示。
                                            App.VvData.PlayLog_From_Type = "7";
                                            App.VvData.PlayLog_From_Sub_Type = "0";
                                            InitPlay(smallItem);
                                        }
                                        else if (RecommendListVM.LoveAlbum == null || RecommendListVM.LoveAlbum.Count == 0)
                                        {
                                            this.Stop();
                                            IsShowMsg = true;
                                            DateTime tempTime = DateTime.Now;
                                            RecommendListVM.OnGetRecommendAlbums(App.AlbumID.ToString(), App.CategoryID.ToString(), 3, "rec01", (exception) =>
                                            {
                                                if (exception == null)
                                                {
                                                    App.VvData.PlayLog_Api_LoadTime = (System.DateTime.Now - tempTime).TotalMilliseconds.ToString();
                                                    App.VvData.PlayLog_IsVV1 = "1";
                                                    IsGoBack = false;
                                                    CurrentIndex = -1;
                                                    // ContinuousCount restarts at 1 with each fresh
                                                    // LoveAlbum list.
                                                    ContinuousCount = 1;
                                                    CurrentIndex++;
                                                    Album smallItem = RecommendListVM.LoveAlbum[CurrentIndex];
                                                    App.VvData.PlayLog_From_Type = "7";
                                                    App.VvData.PlayLog_From_Sub_Type = "0";

                                                    InitPlay(smallItem);
                                                }
                                                else
                                                {
                                                    IsGoBack = true;
                                                    MessageBox.Show(PromtMessage.MsgNoList);
                                                    Start();
                                                    DordaTorPlayer.Play();
                                                }
                                            });
                                        }

                                        else
                                        {
                                            // On the third LoveAlbum item, fewer than 3 in a row
                                            // refetches three more; otherwise the "rec03" list
                                            // panel is shown.
                                            if (App.TV_ID == RecommendListVM.LoveAlbum[2].EpisodeCollection[0].Id.ToString())
                                            {
                                                if (ContinuousCount < 3)
                                                {
                                                    this.Stop();
                                                    RecommendListVM.LoveAlbum.Clear();
                                                    IsShowMsg = true;
                                                    DateTime tempTime = DateTime.Now;
                                                    RecommendListVM.OnGetRecommendAlbums(App.AlbumID.ToString(), App.CategoryID.ToString(), 3, "rec01", (exception) =>
                                                    {
                                                        if (exception == null)
                                                        {
                                                            App.VvData.PlayLog_Api_LoadTime = (System.DateTime.Now - tempTime).TotalMilliseconds.ToString();
                                                            App.VvData.PlayLog_IsVV1 = "1";
                                                            IsGoBack = false;
                                                            CurrentIndex = -1;
                                                            ContinuousCount = 1;
                                                            CurrentIndex++;
                                                            Album smallItem = RecommendListVM.LoveAlbum[CurrentIndex];
                                                            App.VvData.PlayLog_From_Type = "7";
                                                            App.VvData.PlayLog_From_Sub_Type = "0";

                                                            InitPlay(smallItem);
                                                        }
                                                        else
                                                        {
                                                            IsGoBack = true;
                                                            MessageBox.Show(PromtMessage.MsgNoList);
                                                            Start();
                                                            DordaTorPlayer.Play();
                                                        }
                                                    });
                                                }
                                                else
                                                {
                                                    if (!IsListExist)
                                                    {
                                                        // At index 2 the LoveAlbum list is emptied, so a
                                                        // later shake fetches a new one.
                                                        if (CurrentIndex == 2)
                                                        {
                                                            RecommendListVM.LoveAlbum.Clear();
                                                        }
                                                        if (RecommendListVM.RecommendAlbums == null || RecommendListVM.RecommendAlbums.Count == 0)
                                                        {
                                                            this.Stop();
                                                            DateTime tempTime = DateTime.Now;
                                                            RecommendListVM.OnGetRecommendAlbums(App.AlbumID.ToString(), App.CategoryID.ToString(), 8, "rec03", (exception) =>
                                                             {
                                                                 if (exception == null)
                                                                 {
                                                                     App.VvData.PlayLog_Api_LoadTime = (System.DateTime.Now - tempTime).TotalMilliseconds.ToString();
                                                                     App.VvData.PlayLog_IsVV1 = "1";
                                                                     App.VvData.PlayLog_From_Type = "14";
                                                                     App.VvData.PlayLog_From_Sub_Type = "0";

                                                                     IsGoBack = false;
                                                                     IsListExist = true;
                                                                     LikeTitle.Text = "热门推荐";
                                                                     VideoList.Visibility = Visibility.Visible;
                                                                 }
                                                                 else
                                                                 {
                                                                     IsGoBack = true;
                                                                     MessageBox.Show(PromtMessage.MsgNoList);
                                                                     Start();
                                                                     DordaTorPlayer.Play();
                                                                 }
                                                             });
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                this.Stop();
                                                // Stepping within LoveAlbum counts towards
                                                // ContinuousCount; three steps make the next pass on
                                                // the last item open the rec03 list.
                                                ContinuousCount++;
                                                CurrentIndex++;
                                                IsShowMsg = true;
                                                Album smallItem = RecommendListVM.LoveAlbum[CurrentIndex];
                                                App.VvData.PlayLog_From_Type = "7";
                                                App.VvData.PlayLog_From_Sub_Type = "0";
                                                InitPlay(smallItem);
                                            }
                                        }
                                    }
                                }
                                //分类为6/102/14的借用旧接口
                                else
                                {
                                    // Categories 6, 102 and 14 advance through OnGetNextItem, as
                                    // in GetNextVideo. A failure sets IsGoBack and resumes
                                    // playback.
                                    nextItem++;
                                    DateTime tempTime = DateTime.Now;
                                    RecommendListVM.OnGetNextItem(App.AlbumID.ToString(), nextItem, App.CategoryID.ToString(), (exception) =>
                                    {
                                        if (exception == null)
                                        {
                                            App.VvData.PlayLog_Api_LoadTime = (System.DateTime.Now - tempTime).TotalMilliseconds.ToString();
                                            App.VvData.PlayLog_IsVV1 = "1";
                                            IsGoBack = false;
                                            this.Stop();
                                            IsShowMsg = true;
                                            Album smallItem = RecommendListVM.NextItemAlbum;
                                            App.VvData.PlayLog_From_Type = "13";
                                            App.VvData.PlayLog_From_Sub_Type = "0";
                                            InitPlay(smallItem);
                                        }
                                        else
                                        {
                                            IsGoBack = true;
                                            MessageBox.Show(PromtMessage.MsgGetListError);
                                            Start();
                                            DordaTorPlayer.Play();
                                        }
                                    });
                                }
                            }
                        }

                    }
                }
            }
            else
            {
                // Clearing IsFirst lets the next reading be compared against this one.
                IsFirst = false;
            }

            // Save the accelerometer input for the next frame.
            this.lastX = acceleration.X;
            this.lastY = acceleration.Y;
            this.lastZ = acceleration.Z;
        }

        /// <summary>
        /// WriteHistory
        /// </summary>
        private void WriteHistory()
        {
            if (App.CurrentAlbum != null)
            {
                string data = null;
                if (DordaTorPlayer.Position.TotalSeconds < 60)
                {
                    data = PromtMessage.MsgLessOneMinuters;
                }
                else if (DordaTorPlayer.Position.Hours > 0)
                {
                    data = string.Format(PromtMessage.MsgHourTime, DordaTorPlayer.Position.Hours, DordaTorPlayer.Position.Minutes);
                }
                else
                {
                    data = string.Format(PromtMessage.MsgNormalTime, (int)DordaTorPlayer.Position.TotalMinutes);
                }

                App.CurrentAlbum.Element("episodes").Element("episode").Element("desc").Value = data;
                App.CurrentAlbum.Element("episodes").Element("episode").Element("played_time").Value = DordaTorPlayer.Position.TotalSeconds.ToString();

                LocalFileHelper.HistoryAdd(App.CurrentAlbum);

                App.VvData.PlayLog_IsVideo3 = "1";
                App.VvData.PlayLog_Play_Duration = DordaTorPlayer.Position.TotalMilliseconds.ToString();

                if (App.VvData.PlayLog_IsVideo2 == "1")
                {
                    PostVvlog();
                }

            }

        }

        /// <summary>
        /// Stop函数。
        /// </summary>
        private void Stop()
        {
            this.accelerometer.Stop();
        }

        /// <summary>
        /// Start函数。
        /// </summary>
        private void Start()
        {
            try
            {
                this.accelerometer.Start();
            }
            catch
            {
            }
        }

        /// <summary>
        /// 参数取绝对值函数。
        /// </summary>
        /// <param name="value">参数值。</param>
        /// <returns>参数值的绝对值。</returns>
        private float AbsoluteValue(float value)
        {
            if (value >= 0)
            {
                return value;
            }
            else
            {
                return -value;
            }
        }

        #endregion

        #endregion

        #region 相关推荐列表

        /// <summary>
        /// Swaps the two page-indicator images so the focused one matches the selected pivot page.
        /// </summary>
        private void VideoListPivot_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (VideoListPivot.SelectedIndex == 1)
            {
                FocusImage.Source = new BitmapImage(new Uri("/VelveNix;component/Resources/Page_number_normal.png", UriKind.Relative));
                UnFocusImage.Source = new BitmapImage(new Uri("/VelveNix;component/Resources/Page_number_focus.png", UriKind.Relative));
            }
            else
            {
                FocusImage.Source = new BitmapImage(new Uri("/VelveNix;component/Resources/Page_number_focus.png", UriKind.Relative));
                UnFocusImage.Source = new BitmapImage(new Uri("/VelveNix;component/Resources/Page_number_normal.png", UriKind.Relative));
            }
        }

        /// <summary>
        /// Plays the tapped recommended item. CurrentIndex takes the item's index so later steps
        /// continue from it. Tapping index 7 clears both lists, so the next step fetches anew.
        /// Exceptions are swallowed.
        /// </summary>
        private void VideoImage_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            try
            {
                if (sender != null)
                {
                    Grid grid = sender as Grid;
                    if (grid.DataContext != null)
                    {
                        SmallAlbum vitem = grid.DataContext as SmallAlbum;
                        CurrentIndex = vitem.index;
                        if (CurrentIndex == 7)
                        {
                            IsListExist = false;
                            if (RecommendListVM.RecommendAlbums != null && RecommendListVM.RecommendAlbums.Count > 0)
                            {
                                RecommendListVM.RecommendAlbums.Clear();
                            }
                            if (RecommendListVM.LoveAlbum != null && RecommendListVM.LoveAlbum.Count > 0)
                            {
                                RecommendListVM.LoveAlbum.Clear();
                            }
                        }

                        if (vitem.TvSets == 1)
                        {
                            InitPlay(vitem);
                        }
                        else
                        {
                            InitPlay(vitem);
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Plays a recommended item. It looks up the full album with the same Id in App.AppAlbums
        /// and converts it to the play XML; if none matches, App.CurrentAlbum stays as it was. It
        /// then copies the first episode's fields into App state, closes the list panel, restarts
        /// sensors and calls PlayVedio. Exceptions are swallowed.
        /// </summary>
        private void InitPlay(SmallAlbum smallItem)
        {
            try
            {
                if (App.AppAlbums != null)
                {
                    foreach (Album sitem in App.AppAlbums)
                    {
                        if (sitem.Id == smallItem.Id)
                        {
                            App.CurrentAlbum = XmlDataPraser.GetPlayAlbumXml(sitem);
                            break;
                        }
                    }
                }

                App.InitUrl = App.CurrentAlbum.Element("episodes").Element("episode").Element("url").Value;
                App.TV_ID = App.CurrentAlbum.Element("episodes").Element("episode").Element("tv_id").Value;
                App.VedioTitle = App.CurrentAlbum.Element("episodes").Element("episode").Element("tv_name").Value;
                App.Start_Time = App.CurrentAlbum.Element("episodes").Element("episode").Element("start_time").Value.ToInt32();
                App.End_Time = App.CurrentAlbum.Element("episodes").Element("episode").Element("end_time").Value.ToInt32();
                App.AlbumID = smallItem.Id;
                App.CategoryID = smallItem.CategoryId;
                App.FromPlay = true;
                if (App.VedioTitle.Length > 32)
                {
                    App.VedioTitle = App.VedioTitle.Substring(0, 30) + "...";
                }

                VideoList.Visibility = Visibility.Collapsed;//之前可能页面不是正常结束的，所以推荐列表页需要关闭，不然会影响到下一个页面的正常显示。
                Start();
                focusProgressBar.Text = "正在请求数据...";
                progressBar.Visibility = Visibility.Visible;
                focusProgressBar.IsOnProgress = true;
                PlayVedio();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Plays a full album object: its play XML becomes App.CurrentAlbum and the first episode's
        /// fields are copied as in the SmallAlbum overload. A null album does nothing.
        /// </summary>
        private void InitPlay(Album AlbumItem)
        {
            if (AlbumItem != null)
            {
                App.CurrentAlbum = XmlDataPraser.GetPlayAlbumXml(AlbumItem);
                App.InitUrl = App.CurrentAlbum.Element("episodes").Element("episode").Element("url").Value;
                App.TV_ID = App.CurrentAlbum.Element("episodes").Element("episode").Element("tv_id").Value;
                App.VedioTitle = App.CurrentAlbum.Element("episodes").Element("episode").Element("tv_name").Value;
                App.Start_Time = App.CurrentAlbum.Element("episodes").Element("episode").Element("start_time").Value.ToInt32();
                App.End_Time = App.CurrentAlbum.Element("episodes").Element("episode").Element("end_time").Value.ToInt32();
                App.AlbumID = AlbumItem.Id;
                App.CategoryID = AlbumItem.CategoryId;
                App.FromPlay = true;
                if (App.VedioTitle.Length > 32)
                {
                    App.VedioTitle = App.VedioTitle.Substring(0, 30) + "...";
                }
                Start();
                focusProgressBar.Text = "正在请求数据...";
                progressBar.Visibility = Visibility.Visible;
                focusProgressBar.IsOnProgress = true;
                PlayVedio();
            }
        }
        #endregion

        #region 下载视频按钮

        /// <summary>
        /// Opens the offline download page from the error dialog.
        /// </summary>
        private void DataErrGrid_Offline_Click(object sender, RoutedEventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/View/OfflineDownloadPage.xaml", UriKind.Relative));
        }
        #endregion

        #region 日志发送
        /// <summary>
        /// Formats the play log as "vv=" followed by 28 tab-separated fields: device and OS data,
        /// network code, app version, TV_ID and the PlayLog values. The prefix is 3 characters,
        /// which is why queued entries drop the first 3. The time parts are not zero-padded, so 9
        /// hours 7 minutes 4 seconds prints as "9:7:4". A null log returns null.
        /// </summary>
        private string MakeVvPostData(VvLog vvLog)
        {
            if (vvLog != null)
            {
                // Also stores the creation time on the log object, so the same VvLog carries it
                // afterwards.
                vvLog.PlayLog_Create_Time = DateTime.Now.Year.ToString() + "-" + DateTime.Now.Month.ToString() + "-" + DateTime.Now.Day.ToString() + " " + DateTime.Now.Hour.ToString() + ":" + DateTime.Now.Minute.ToString() + ":" + DateTime.Now.Second.ToString();
                StringBuilder strContent = new StringBuilder("vv=").Append(vvLog.PlayLog_Type + "\t")
                                                                  .Append(vvLog.PlayLog_Create_Time + "\t")
                                                                  .Append(DeviceInfo.GetDeviceUniqueId().ToUTF8() + "\t")
                                                                  .Append("windowsphone" + "\t")
                                                                  .Append(DeviceInfo.GetOSVersion() + "\t")
                                                                  .Append("480*800" + "\t")
                                                                  .Append(DeviceInfo.GetDeviceManufacturer() + " " + DeviceInfo.GetDeviceName() + "\t")
                                                                  .Append(GetNetWorkCode().ToString() + "\t")
                                                                  .Append(vvLog.PlayLog_PassportID + "\t")
                                                                  .Append("YOUR_APP_KEY" + "\t")
                                                                  .Append(UrlHelper.VersionInit + "\t")
                                                                  .Append(App.TV_ID + "\t")
                                                                  .Append(vvLog.PlayLog_From_Type + "\t")
                                                                  .Append(vvLog.PlayLog_From_Sub_Type + "\t")
                                                                  .Append(vvLog.PlayLog_Category_ID + "\t")
                                                                  .Append(vvLog.PlayLog_Leaf_Category_Id + "\t")
                                                                  .Append(vvLog.PlayLog_IsVideo1 + "\t")
                                                                  .Append(vvLog.PlayLog_AD_Req_Time + "\t")
                                                                  .Append(vvLog.PlayLog_IsVV2 + "\t")
                                                                  .Append(vvLog.PlayLog_IsVideo2 + "\t")
                                                                  .Append(vvLog.PlayLog_Load_Time + "\t")
                                                                  .Append(vvLog.PlayLog_IsVideo3 + "\t")
                                                                  .Append(vvLog.PlayLog_Play_Duration + "\t")
                                                                  .Append(vvLog.PlayLog_ResType + "\t")
                                                                  .Append(vvLog.PlayLog_Buffer_Cnt + "\t")
                                                                  .Append(vvLog.PlayLog_IsVV1 + "\t")
                                                                  .Append(vvLog.PlayLog_Api_LoadTime + "\t")
                                                                  .Append(vvLog.PlayLog_Addr_LoadTime);
                return strContent.ToString();
            }
            return null;
        }

        #endregion
    }
}
