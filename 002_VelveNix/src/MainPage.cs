/*
 * Runs the main hub page. Navigation checks connectivity, then asks the server for app version
 * info. Depending on the update type returned, it either prompts for a store update or loads a
 * ranking feed and an index feed into shared view models. Once index data is in, it shows the
 * focus area, loops a three-storyboard animation and registers a periodic background agent. The
 * page also pins channel and rank tiles and keeps their pinned flags matched to live start-screen
 * tiles. It writes first-album images into the media hub's new list, persists state to page state
 * and isolated-storage settings, and opens or reuses a push notification channel whose URI is
 * saved to a file and posted to a server.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Windows.Shapes;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Notification;
using System.Xml.Linq;
using VelveNix.Library.Helper;
using VelveNix.Model;
using VelveNix.DataService;
using System.Net.NetworkInformation;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Phone.Tasks;
using VelveNix.ViewModel;
using System.Windows.Threading;
using Delay;
using System.IO.IsolatedStorage;
using System.IO;
using Microsoft.Phone.Scheduler;
using System.Collections.ObjectModel;
using Microsoft.Devices;
using System.Text;
using VelveNix.Library.Controls;
using Microsoft.Phone.Shell;
using VelveNix.Helper;

namespace VelveNix
{
    public partial class MainPage : PhoneApplicationPage
    {
        /// <summary>
        /// Main view model, fetched lazily from application resources in OnNavigatedTo; everything
        /// after that point in OnNavigatedTo and the data callbacks assumes it is non-null.
        /// </summary>
        VelveNix.ViewModel.MainPageViewModel _mainVM;

        /// <summary>
        /// Query-string key for history-item launches; its value is read in OnNavigatedTo as two
        /// six-character segments, album id first, then TV id.
        /// </summary>
        private const string _playKey = "recent";
        /// <summary>
        /// Used both as the query-string key on new-hub launches and as the PlayerContext key
        /// written by WriteToHubInNew, so a tapped new-hub item comes back to this page under the
        /// same key.
        /// </summary>
        private const string _newPlayKey = "newVideo";
        /// <summary>
        /// Push channel name passed to HttpNotificationChannel.Find and to its constructor; it must
        /// stay the same across launches or an existing channel will not be found again.
        /// </summary>
        private const string channelName = "VelveNixUpadatesChannel";
        /// <summary>
        /// Isolated-storage file holding a single line, the last channel URI saved by
        /// SaveChannelInfo and compared in TryFindChannel.
        /// </summary>
        private const string pushfileName = "VelveNixSettings.dat";
        private const int pushConnectTimeout = 30;

        /// <summary>
        /// Resolved from application resources in the constructor; Channel_Tap reads its
        /// CurrentChannelCategory to choose the target page.
        /// </summary>
        private VelveNix.ViewModel.AlbumCollectionViewModel AlbumCollectionVM = null;
        /// <summary>
        /// Resolved from application resources in the constructor alongside the album collection
        /// view model.
        /// </summary>
        private VelveNix.ViewModel.RankCollectionViewModel RankCollectionVM = null;
        /// <summary>
        /// Released on back navigation by clearing its current album, current episode and small
        /// album before the field itself is nulled.
        /// </summary>
        private VelveNix.ViewModel.AlbumViewModel _avm;

        /// <summary>
        /// Store content identifier used when the version response's DownLoadUrl starts with
        /// "http".
        /// </summary>
        private string testAppId = "YOUR_TEST_APP_ID";
        /// <summary>
        /// Store content identifier used for an optional update whose DownLoadUrl does not start
        /// with "http", and by the manual update menu item.
        /// </summary>
        private string rightAppId = "YOUR_APP_ID";

        /// <summary>
        /// One-shot connectivity timer: its Tick handler detaches itself and stops the timer, and
        /// LoadingMainPageData also detaches and stops it once a network type is known.
        /// </summary>
        DispatcherTimer _netChecker = new DispatcherTimer();
        /// <summary>
        /// One-second span.
        /// </summary>
        TimeSpan TIMESPAN = new TimeSpan(0, 0, 0, 1);

        /// <summary>
        /// Callback handed to NetworkHelper.GetNetWorkType in panIndexPage_Loaded; OnCheckNetwork
        /// copies the detected type into App.NetWorkType.
        /// </summary>
        private EventHandler _networkChecked;
        /// <summary>
        /// Hidden browser built once by GetUserAgent, used only to run script that reports the
        /// browser's user agent.
        /// </summary>
        private WebBrowser _wbFly;
        private DateTime _startTime;

        /// <summary>
        /// True once a version-check response has been handled, so later responses neither prompt
        /// again nor reload data; OnNavigatedTo resets it when the network or cached data is
        /// available.
        /// </summary>
        bool IsShower;
        /// <summary>
        /// Set when leaving the page so that, on return, MainPage_Loaded shows the application bar
        /// even during a first run.
        /// </summary>
        bool IsShowAppBar=false;
        /// <summary>
        /// Set by InitFirstRun when the first-run flag is on. It keeps the application bar hidden
        /// until the introduction is swiped away, suppresses the progress bar, and makes the
        /// animation timer offer to pin a tile.
        /// </summary>
        bool isFirstTime=false;
        /// <summary>
        /// Set after index data is loaded; leaving the page or confirming exit writes media-hub
        /// items once and then clears it.
        /// </summary>
        bool isDataDownloaded = false;

        /// <summary>
        /// Current push channel, assigned by TryFindChannel or DoConnect and read by every
        /// subscribe and save method.
        /// </summary>
        private HttpNotificationChannel httpChannel;
        /// <summary>
        /// Latest channel URI string from ChannelUriUpdated, sent to the server as the device_token
        /// form value.
        /// </summary>
        private string channleUrl = "";

        /// <summary>
        /// Fires once, 100 ms after the introduction is dismissed, to reveal the application bar.
        /// </summary>
        DispatcherTimer _animationTimer = new DispatcherTimer();

        /// <summary>
        /// Transient page state; OnNavigatedFrom writes each value here first and then copies it
        /// into the persistent settings below under the same key.
        /// </summary>
        PhoneApplicationService phoneAppServeice = PhoneApplicationService.Current;
        IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;

        /// <summary>
        /// Order matters. View models are resolved before any handler can use them, first-run
        /// checks may show the introduction, and only then is the push channel set up.
        /// TryFindChannel reuses a channel only when it matches the saved URI; any other case falls
        /// to DoConnect.
        /// </summary>
        public MainPage()
        {
            InitializeComponent();
            AlbumCollectionVM = Application.Current.Resources["AlbumCollectionViewModelDataSource"] as VelveNix.ViewModel.AlbumCollectionViewModel;
            RankCollectionVM = Application.Current.Resources["RankCollectionViewModelDataSource"] as VelveNix.ViewModel.RankCollectionViewModel;
            // Registers ContentControl with the tilt effect so tappable content controls on the
            // page give tilt feedback.
            TiltEffect.TiltableItems.Add(typeof(ContentControl));
            this.InitFirstRun();

            if (!TryFindChannel())
            {
                DoConnect();
            }

        }


        /// <summary>
        /// Builds a collapsed, script-enabled browser placed behind other content with z-index -100
        /// and adds it to LayoutRoot so it can load a page. OnNavigatedTo calls this only when the
        /// user agent is unknown and no browser exists yet.
        /// </summary>
        public void GetUserAgent()
        {
             _wbFly = new WebBrowser { IsScriptEnabled = true, Visibility = System.Windows.Visibility.Collapsed};
            _wbFly.ScriptNotify += new EventHandler<NotifyEventArgs>(wbFly_ScriptNotify);
            Canvas.SetZIndex(_wbFly, -100);     
            LayoutRoot.Children.Add(_wbFly);
        }

        /// <summary>
        /// Attached only in OnNavigatedTo. The bar is shown unless a first-run introduction is
        /// still pending: on a first launch isFirstTime is true and IsShowAppBar false, so the bar
        /// stays hidden until the introduction's timer shows it.
        /// </summary>
        public void MainPage_Loaded(Object sender, RoutedEventArgs e)
        {
            if (!isFirstTime || IsShowAppBar)
            {
                ApplicationBar.IsVisible = true;
            }
            // When the user agent is still unknown, _wbFly exists because OnNavigatedTo created it
            // under the same condition before attaching this handler. The page's onload calls
            // window.external.notify with navigator.userAgent, which raises ScriptNotify.
            if (string.IsNullOrEmpty(DeviceInfo.UserAgent))
            {
                var html = @"<!DOCTYPE HTML PUBLIC ""-//W3C//DTD HTML 4.01 Transitional//EN"">
                                <html>
                                <head>
                                <script language=""JavaScript"" type=""text/JavaScript"">
                                function printUA() {
	                                window.external.notify(navigator.userAgent);
                                }
                                </script>
                                </head>
                                <body onload=""printUA();""></body>
                                </html>";
                _wbFly.NavigateToString(html);
            }
        }

        /// <summary>
        /// Receives the string sent by the loaded script and stores it as the device user agent;
        /// OnNavigatedFrom later persists it.
        /// </summary>
        private void wbFly_ScriptNotify(object sender, NotifyEventArgs e)
        {
            
            DeviceInfo.UserAgent = e.Value;
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
        }

        /// <summary>
        /// Runs once. With no network and no cached XML, the app is marked for closing and the
        /// error overlay is shown, unless the launch flag _newHistoryItemLaunch3 is set.
        /// </summary>
        void _netChecker_Tick(object sender, EventArgs e)
        {
            _netChecker.Tick -= new EventHandler(_netChecker_Tick);
            _netChecker.Stop();
            if (App.CkeckNetWorkIsAvailable() == false && App.AppXmlData == null)
            {
                App.IsCloseApplication = true;
                if (!App._newHistoryItemLaunch3)
                {
                    ShowDataErrDialog();
                }
            }
        }
        /// <summary>
        /// Acts only once a network type has been recorded. It then stops the connectivity timer.
        /// With no network and no cached XML it shows a message and throws QuitException on OK;
        /// otherwise it starts the version check.
        /// </summary>
        private void LoadingMainPageData()
        {
            if (!string.IsNullOrEmpty(App.NetWorkType))
            {
                _netChecker.Tick -= new EventHandler(_netChecker_Tick);
                _netChecker.Stop();
                if (App.NetWorkType == NetworkHelper.NONET && App.AppXmlData == null)
                {
                    App.IsCloseApplication = true;
                    if (MessageBox.Show(PromtMessage.NetworkIsNotVilable) == MessageBoxResult.OK)
                        throw new QuitException();
                }
                else
                {
                    LoadingXmlData();
                }
            }
        }
        /// <summary>
        /// Callback from NetworkHelper; records the current network type for later checks.
        /// </summary>
        void OnCheckNetwork(object sender, EventArgs arg)
        {
            App.NetWorkType = NetworkHelper.GetNetWorkType();
        }
        /// <summary>
        /// Stops all three storyboards and detaches their Completed handlers so the animation chain
        /// cannot continue off-page, and so GoAnimation can reattach a single handler when the page
        /// returns.
        /// </summary>
        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            Next1.Stop();
            Next2.Stop();
            Next3.Stop();
            Next1.Completed -= new EventHandler(Next1_Completed);
            Next2.Completed -= new EventHandler(Next2_Completed);
            Next3.Completed -= new EventHandler(Next3_Completed);
            // Media-hub items are written at most once per data download; the flag is cleared
            // right after.
            if (isDataDownloaded)
            {
                AddNewHub();
                isDataDownloaded = false;
            }
            // Clears tile-launch markers so a later return to this page is not treated as a tile
            // launch.
            App.isFromShellTile = false;
            App.isFromListShellTile = false;
            ApplicationBar.IsVisible = false;
            this.IsShowAppBar = true;
            // Each value goes into page state and is then copied to the persistent settings under
            // the same key; the user agent is saved only once known, and the more-info object is
            // stored as its string form.
            if (!string.IsNullOrEmpty(DeviceInfo.UserAgent))
            {
                phoneAppServeice.State["useragent"] = DeviceInfo.UserAgent;
                settings["useragent"] = phoneAppServeice.State["useragent"];
            }
            phoneAppServeice.State["isreminded"] = App.IsReminded;
            settings["isreminded"] = phoneAppServeice.State["isreminded"];
            phoneAppServeice.State["isskip"] = App.isSkip;
            settings["isskip"] = phoneAppServeice.State["isskip"];
            if (App.DORDATORMoreInfo != null)
            {
                phoneAppServeice.State["moreinfo"] = App.DORDATORMoreInfo.ToString();
                settings["moreinfo"] = phoneAppServeice.State["moreinfo"];
            }
            // App-level state is saved after the per-key copies above.
            App.SaveState();
            App.isFromStone = false;
        }
        /// <summary>
        /// With no network and no cached data, a fresh navigation shows the error overlay and
        /// nothing else runs. Otherwise it handles a pending forced update, deep links from history
        /// items and the new hub, then loads data on a fresh navigation or restores the view on a
        /// back navigation.
        /// </summary>
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {             
            if (_mainVM == null)
            {
                _mainVM = Application.Current.Resources["MainPageViewModelDataSource"] as VelveNix.ViewModel.MainPageViewModel;
            }
            // Channels are initialized only when the list is missing or empty, so repeated
            // navigations keep the existing list.
            if (this._mainVM.IndexChannels == null || this._mainVM.IndexChannels.Count == 0)
            {
                this._mainVM.InitChannels();
            }

            // When there is no network and no cached XML and the navigation is not New, the method
            // ends without doing anything.
            if (App.CkeckNetWorkIsAvailable() == false && App.AppXmlData == null)
            {
                if (e.NavigationMode == NavigationMode.New)
                {
                    App.IsCloseApplication = true;
                    ShowDataErrDialog();
                    return;
                }
            }
            else
            {
                IsShower = false;
                panIndexPage.IsHitTestVisible = true;
                string value = "";
                // An UpdateType of "2" left by an earlier version check means a forced update; the
                // value is cleared and the app quits as soon as the page is shown again.
                if (App.UpdateType != null && App.UpdateType == "2")
                {
                    App.UpdateType = null;
                    throw new QuitException();
                }

                // Only fresh launches are handled. The value must be at least 12 characters or
                // Substring throws: characters 0–5 become AlbumID and characters 6–11 become
                // TV_ID, which is passed through Utility.ToInt32 and back to a string.
                if (this.NavigationContext.QueryString.ContainsKey(_playKey) && e.NavigationMode == NavigationMode.New)
                {
                    App.LoadState();
                    string value1 = this.NavigationContext.QueryString[_playKey];
                    App.AlbumID = Utility.ToInt32(value1.Substring(0, 6));
                    App.TV_ID = Utility.ToInt32(value1.Substring(6, 6)).ToString();
                    App._historyItemLaunch = true;
                    App.VvData.PlayLog_From_Type = "15";
                    App.VvData.PlayLog_From_Sub_Type = "0";

                    // Playback starts only when the album is saved locally. The first episode's
                    // url, id, name and start and end times come from the saved XML, and the page
                    // then goes straight to the player.
                    if (LocalFileHelper.IsAlbumExists(Utility.ToInt32(App.TV_ID)))
                    {
                        XElement album = LocalFileHelper.GetAlbumInfo(Utility.ToInt32(App.TV_ID));
                        App.InitUrl = album.Element("episodes").Element("episode").Element("url").Value;
                        App.TV_ID = album.Element("episodes").Element("episode").Element("tv_id").Value;
                        App.VedioTitle = album.Element("episodes").Element("episode").Element("tv_name").Value;
                        App.Start_Time = Utility.ToInt32(album.Element("episodes").Element("episode").Element("start_time").Value);
                        App.End_Time = Utility.ToInt32(album.Element("episodes").Element("episode").Element("end_time").Value);
                        App.CurrentAlbum = album;
                        App.FromPlay = true;
                        App.VvData.PlayLog_Api_LoadTime = "0";
                        App.VvData.PlayLog_IsVV1 = "0";
                        // Long titles are cut to 30 characters plus "..."; a 40-character title
                        // becomes 33 characters, while a 32-character title is left whole.
                        if (App.VedioTitle.Length > 32)
                        {
                            App.VedioTitle=App.VedioTitle.Substring(0, 30) + "...";
                        }
                        // The key stays in the query string with a null value, but the
                        // NavigationMode.New check above stops a back navigation from replaying
                        // it.
                        this.NavigationContext.QueryString[_playKey] = null;
                        this.NavigationService.Navigate(new Uri("/View/Player.xaml", UriKind.RelativeOrAbsolute));
                    }
                }
                // Skipped when _newHistoryItemLaunch2 is set. The value, written by
                // WriteToHubInNew as "id_cateId", is appended straight after "NewHub"; for example
                // "123_4" gives "?FromNewHub=NewHub123_4".
                if (this.NavigationContext.QueryString.ContainsKey(_newPlayKey) == true && !App._newHistoryItemLaunch2)
                {
                    App.LoadState();
                    value = this.NavigationContext.QueryString[_newPlayKey];
                    App._newHistoryItemLaunch = true;
                    this.NavigationContext.QueryString[_newPlayKey] = null;
                    this.NavigationService.Navigate(new Uri("/View/DetailPage.xaml?FromNewHub=NewHub" + value, UriKind.RelativeOrAbsolute));
                }
                    // Removing before adding keeps exactly one Loaded subscription however many
                    // times the page is navigated to.
                    this.Loaded -= new RoutedEventHandler(MainPage_Loaded);
                    this.Loaded += new RoutedEventHandler(MainPage_Loaded);
                    _startTime = DateTime.Now;
                    if (string.IsNullOrEmpty(DeviceInfo.UserAgent) && _wbFly == null)
                    {
                        GetUserAgent();
                    }
                    try
                    {
                        // Placeholder panels and the real focus list are toggled against each
                        // other so only one of them is visible.
                        if (App.CkeckNetWorkIsAvailable())
                        {
                            if (e.NavigationMode == NavigationMode.New)
                            {

                                if (DefaultFocusStack.Visibility == Visibility.Visible || defaultPanel.Visibility == Visibility.Visible)
                                {
                                    lbIndexFocus.Visibility = Visibility.Collapsed;
                                    FocusImg.Visibility = Visibility.Collapsed;
                                }
                                // The progress bar is skipped on a first run, leaving the
                                // introduction overlay uncovered.
                                if (!isFirstTime)
                                {
                                    this.Loading();
                                }
                                // Starts the version check, whose callback decides whether rank
                                // and index data are fetched.
                                this.LoadingXmlData();
                            }
                            else if (e.NavigationMode == NavigationMode.Back)
                            {
                                // A back navigation reuses data already loaded; it reloads only
                                // when categories are missing.
                                panIndexPage.Focus();
                                if (lbIndexFocus.Visibility == Visibility.Visible || FocusImg.Visibility == Visibility.Visible)
                                {
                                    DefaultFocusStack.Visibility = Visibility.Collapsed;
                                    defaultPanel.Visibility = Visibility.Collapsed;
                                }

                                if (this._mainVM == null || this._mainVM.IndexCategories == null)
                                {
                                    if (!isFirstTime)
                                    {
                                        this.Loading();
                                    }
                                    this.LoadingXmlData();
                                }

                                // Reattaches Next1's Completed handler that OnNavigatedFrom
                                // removed, restarting the focus animation loop.
                                if (_mainVM != null)
                                {
                                    GoAnimation();
                                }
                                // Play records and the download count are refreshed on every back
                                // navigation, since other pages may have changed them.
                                _mainVM.OnGetFirstRecords();
                                _mainVM.OnGetDownloadVideoCount();

                                // Pin flags are recomputed because tiles may have been pinned or
                                // unpinned while the user was on other pages.
                                if (this._mainVM.IndexChannels != null)
                                {
                                    CheckPintoStart();
                                }
                                if (this._mainVM.EasyRanks != null)
                                {
                                    CheckRankPintoStart();
                                }

                                // Drops the references held by the album view model so its album
                                // and episode can be collected.
                                if (_avm != null)
                                {
                                    if (_avm.CurrentAlbum != null)
                                    {
                                        if (_avm.CurrentAlbum.CurrentPlayEpisode != null)
                                        {
                                            _avm.CurrentAlbum.CurrentPlayEpisode = null;
                                        }
                                        _avm.CurrentAlbum = null;
                                    }
                                    _avm.SmallCurrentAlbum = null;
                                    _avm = null;
                                }
                            }
                        }
                        else
                        {
                            // Reached with no network but cached XML: the page only hides
                            // placeholders and resyncs pin flags, without any server calls.
                            if (lbIndexFocus.Visibility == Visibility.Visible || FocusImg.Visibility == Visibility.Visible)
                            {
                                DefaultFocusStack.Visibility = Visibility.Collapsed;
                                defaultPanel.Visibility = Visibility.Collapsed;
                            }

                            if (this._mainVM.IndexChannels != null)
                            {
                                CheckPintoStart();
                            }
                            if (this._mainVM.EasyRanks != null)
                            {
                                CheckRankPintoStart();
                            }

                        }
                        // Forces a collection after large view-model references may have been
                        // released.
                        GC.Collect();
                    }
                    catch
                    {
                        // Any exception in the loading path just hides the progress bar; the page
                        // stays as it is.
                        this.CloseLoading();
                    }
                    // Clears the deactivation marker once the page has been shown again.
                    if (App.IsDeactivated)
                    {
                        App.IsDeactivated = false;
                    }  
                
            }
        }

        /// <summary>
        /// Reached from GetIface5Data after the index XML is stored in App.AppXmlData. It fills
        /// categories only when missing, refreshes records and counts, and loads more-info data
        /// once. It then swaps placeholders for the focus view and registers the background agent.
        /// Any exception only hides the progress bar.
        /// </summary>
        private void GetIndexDataSource()
        {
            try
            {
                DORDATORMoreViewModel dordatorMoreVM = Application.Current.Resources["DORDATORMoreViewModelDataSource"] as DORDATORMoreViewModel;
                if (_mainVM.Focus == null || _mainVM.IndexCategories == null)
                {
                    this._mainVM.GetIndexCategories.Execute(null);
                }

                _mainVM.OnGetFirstRecords();
                _mainVM.OnGetDownloadVideoCount();

                // More-info data is requested only if it has not been loaded yet.
                if (dordatorMoreVM.DORDATORMoreInfo == null)
                {
                    dordatorMoreVM.OnGetDORDATORMoreInfo(null);
                }

                CloseLoading();
                DefaultFocusStack.Visibility = Visibility.Collapsed;
                defaultPanel.Visibility = Visibility.Collapsed;
                if (DefaultFocusStack.Visibility == Visibility.Collapsed)
                {
                    DefualtImag2.Visibility = Visibility.Visible;
                    DefualtBlack.Visibility = Visibility.Visible;
                    focusGrid.Visibility = Visibility.Visible;

                }
                else
                {
                    DefualtImag2.Visibility = Visibility.Collapsed;
                    focusGrid.Visibility = Visibility.Visible;
                    
                }
                lbIndexFocus.Visibility = Visibility.Visible;
                FocusImg.Visibility = Visibility.Visible;
                // Marks that there is fresh data worth writing to the media hub when the page is
                // left.
                isDataDownloaded = true;
                CheckPintoStart();
                GoAnimation();
                // Registered after each successful index load.
                ScheduleBackgroundTasks();
            }
            catch
            {
                CloseLoading();
            }
        }

        /// <summary>
        /// Starts the chain only when all three focus images have URLs. Each Completed handler
        /// detaches itself before attaching the next storyboard's, so Next1 → Next2 → Next3 →
        /// GoAnimation loops with only one handler attached at a time.
        /// </summary>
        private void GoAnimation()
        {
            if (_mainVM.Focus.ImgUrl != null && _mainVM.Focus1.ImgUrl != null && _mainVM.Focus2.ImgUrl != null)
            {
                Next1.Completed += new EventHandler(Next1_Completed);
                Next1.Begin();
            }
        }

        /// <summary>
        /// Second step of the loop: stops and unhooks the first storyboard, then starts the second.
        /// </summary>
        private void Next1_Completed(object sender, EventArgs e)
        {
            Next1.Stop();
            Next1.Completed -= new EventHandler(Next1_Completed);
            Next2.Completed += new EventHandler(Next2_Completed);
            Next2.Begin();
        }

        /// <summary>
        /// Third step: hands over from the second storyboard to the third.
        /// </summary>
        private void Next2_Completed(object sender, EventArgs e)
        {
            Next2.Stop();
            Next2.Completed -= new EventHandler(Next2_Completed);
            Next3.Completed += new EventHandler(Next3_Completed);
            Next3.Begin();
        }

        /// <summary>
        /// Closes the loop by calling GoAnimation again, which re-checks the three image URLs
        /// before restarting.
        /// </summary>
        private void Next3_Completed(object sender, EventArgs e)
        {
            Next3.Stop();
            Next3.Completed -= new EventHandler(Next3_Completed);
            GoAnimation();
        }

        /// <summary>
        /// Restores saved state first when the app resumed from tombstoning. It then refreshes the
        /// network type, builds the version URL from it and requests version info asynchronously.
        /// Exceptions thrown while setting up the request are swallowed.
        /// </summary>
        private void LoadingXmlData()
        {
            try
            {   
                if(App.isFromStone)
                {
                    App.LoadState();
                }      
                //检查版本更新
                App.NetWorkType = NetworkHelper.GetNetWorkType();
                Uri appVersionUri = new Uri(UrlHelper.MakeInitAppUrl(App.NetWorkType));
                // "1" is an optional update, "2" a forced one, and any other value loads data
                // directly. IsShower lets only the first handled response act, so a repeated
                // callback cannot prompt twice.
                Action<AppVersion, Exception> result = (appVersion, exception) =>
                {
                    if (exception == null)
                    {
                        MarketplaceDetailTask marketplaceDetailTask = new MarketplaceDetailTask();
                        App.UpdateType = appVersion.UpdateType;
                        App.LatestVersion = appVersion.Version;
                        if (!IsShower)
                        {
                            switch (appVersion.UpdateType)
                            {
                                case "1":
                                    // The optional prompt appears only when IsFirstStartApp is
                                    // set. OK opens the store page; Cancel, or no prompt at all,
                                    // goes on to fetch rank and index data.
                                    if (App.IsFirstStartApp)
                                    {
                                        var result1 = MessageBox.Show(appVersion.Changes, PromtMessage.MsgLatestVersionHint, MessageBoxButton.OKCancel);
                                        if (result1 == MessageBoxResult.OK)
                                        {

                                            marketplaceDetailTask = new MarketplaceDetailTask();
                                            // DownLoadUrl must be at least four characters for
                                            // Substring. A value starting with "http" selects
                                            // testAppId; anything else selects rightAppId.
                                            if (appVersion.DownLoadUrl.Substring(0, 4) != "http")
                                            {
                                                marketplaceDetailTask.ContentIdentifier = rightAppId;
                                            }
                                            else
                                            {
                                                marketplaceDetailTask.ContentIdentifier = testAppId;
                                            }
                                            marketplaceDetailTask.Show();

                                        }
                                        else
                                        {
                                                this.GetEasyRankData();
                                                this.GetIface5Data();
                                        }
                                    }
                                    else
                                    {
                                            this.GetEasyRankData();
                                            this.GetIface5Data();
                                    }
                                    break;
                                case "2":
                                    // For a forced update the message only has OK, and the store
                                    // opens right after; a non-http DownLoadUrl is itself used as
                                    // the content id. No data is loaded, and the stored UpdateType
                                    // "2" makes OnNavigatedTo quit on the next visit.
                                    if (App.IsFirstStartApp)
                                    {
                                        var result1 = MessageBox.Show(appVersion.Changes, PromtMessage.MsgLatestVersionHint, MessageBoxButton.OK);
                                        marketplaceDetailTask = new MarketplaceDetailTask();
                                        if (appVersion.DownLoadUrl.Substring(0, 4) != "http")
                                        {
                                            marketplaceDetailTask.ContentIdentifier = appVersion.DownLoadUrl;
                                        }
                                        else
                                        {
                                            marketplaceDetailTask.ContentIdentifier = testAppId;
                                        }
                                        marketplaceDetailTask.Show();
                                    }
                                    break;
                                default:
                                        this.GetEasyRankData();
                                        this.GetIface5Data();
                                    break;
                            }
                        }
                        IsShower = true;
                    }
                    else
                    {
                        // A paused-service error shows the server's message from the exception's
                        // Data and quits on OK; other errors are ignored.
                        if (exception.Message == PromtMessage.PauseService)
                        {
                            App.IsCloseApplication = true;
                            if (MessageBox.Show(exception.Data["message"].ToString()) == MessageBoxResult.OK)
                                throw new QuitException();
                            MessageBox.Show(PromtMessage.NetworkDataError);
                        }
                    }
                };
                CommonDataService.GetApplicationVersionInfo(appVersionUri, result);
            }
            catch
            {         
                
            }            
        }

        /// <summary>
        /// The request carries the device id, app version, manufacturer and device name joined by
        /// one space, and all_episode=-1. On success the document is cached in App.AppXmlData,
        /// IsFirstStartApp is cleared and the index view is filled; failures are ignored.
        /// </summary>
        private void GetIface5Data()
        {
            string uri = UrlHelper.MakeSimpleRequestUrl("iface5", App.CurrentContext.Did) +
            "&version=" + App.Version + "&ua=" + DeviceInfo.GetDeviceManufacturer() + ' ' + DeviceInfo.GetDeviceName() + "&all_episode=-1";
            Uri IndexDataUri = new Uri(uri);
            CommonDataService.GetXmlData(IndexDataUri, (xDoc, except) =>
            {
                if (except == null)
                {
                    App.AppXmlData = xDoc;
                    App.IsFirstStartApp = false;
                    GetIndexDataSource();
                }
            });
        }

        /// <summary>
        /// Fetches only when no ranks are loaded, so a second call adds nothing. Each category
        /// becomes one EasyRankModel added straight to _mainVM.EasyRanks, which is then bound to
        /// lbRanks before pin flags are synced.
        /// </summary>
        private void GetEasyRankData()
        {
            if (this._mainVM.EasyRanks == null || this._mainVM.EasyRanks.Count == 0)
            {
                String url = UrlHelper.MakeIface31Url();
                Uri rankUri = new Uri(url);
                CommonDataService.GetXmlData(rankUri, (xDoc, except) =>
                {
                    if (except == null)
                    {
                        // Results are used only when the header's respcode equals
                        // ResponseCode.Success.
                        if (XmlDataPraser.GetHeaderNode(xDoc).Element("respcode").Value == ResponseCode.Success)
                        {
                            ObservableCollection<EasyRankModel> easyRanks = new ObservableCollection<EasyRankModel>();
                            IEnumerable<XElement> items = XmlDataPraser.GetResultNode(xDoc).Elements("category");
                            int tempi = 0;
                            items.ToList().ForEach(item =>
                            {
                                EasyRankModel easyRankModel = new EasyRankModel();
                                easyRankModel.Category_title = item.Element("title").Value;
                                easyRankModel.Category_id = item.Element("id").Value;
                                if (easyRankModel.SmallRankAlbum == null)
                                {
                                    easyRankModel.SmallRankAlbum = new ObservableCollection<SmallAlbum>();
                                }
                                // Numbering restarts at 1 for each category.
                                tempi = 0;
                                item.Element("albums").Elements("album").ToList().ForEach(smallitem =>
                                {
                                    tempi++;
                                    SmallAlbum sa = new SmallAlbum();
                                    // Titles longer than 10 characters keep their first 10 plus
                                    // "..."; the 3rd album titled "ABCDEFGHIJKL" becomes
                                    // "3.ABCDEFGHIJ...".
                                    if (smallitem.Element("title").Value.Length > 10)
                                    {
                                        sa.Title = tempi.ToString() + "." + smallitem.Element("title").Value.Substring(0, 10) + "...";
                                    }
                                    else
                                    {
                                        sa.Title = tempi.ToString() + "." + smallitem.Element("title").Value;
                                    }
                                    sa.ImgUrl = smallitem.Element("img").Value;
                                    easyRankModel.SmallRankAlbum.Add(sa);
                                });
                                if (this._mainVM.EasyRanks == null)
                                {
                                    this._mainVM.EasyRanks = new ObservableCollection<EasyRankModel>();
                                }
                                this._mainVM.EasyRanks.Add(easyRankModel);

                            });
                            if (this._mainVM.EasyRanks != null)
                            {
                                lbRanks.ItemsSource = this._mainVM.EasyRanks;
                            }
                            CheckRankPintoStart();
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Shows the main progress bar with its text and sets it running.
        /// </summary>
        private void Loading()
        {
            mainProgressBar.IsShowText = Visibility.Visible;
            mainProgressBar.Visibility = Visibility.Visible;
            mainProgressBar.IsOnProgress = true;
        }

        /// <summary>
        /// Hides the bar; its text setting is left visible for the next Loading call.
        /// </summary>
        private void CloseLoading()
        {
            mainProgressBar.Visibility = Visibility.Collapsed;
            mainProgressBar.IsShowText = Visibility.Visible;
        }

        /// <summary>
        /// Hides the error overlay, then asks for confirmation. On OK it writes pending media-hub
        /// items and either drops the newest back entry or throws QuitException. That exception is
        /// caught below and leaves Cancel false, so the back press goes through; Cancel or any
        /// other exception keeps the page.
        /// </summary>
        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                HideDataErrDialog();
                if (MessageBox.Show(PromtMessage.ExitAppMsg, PromtMessage.ExitAppTitle, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                {
                    e.Cancel = false;
                    if (isDataDownloaded)
                    {
                        AddNewHub();
                        isDataDownloaded = false;
                    }
                    // When pages lie behind this one, the newest back entry is removed instead of
                    // quitting. Media-hub launches leave none behind, so they quit as well.
                    if (this.NavigationService.BackStack.Count() > 0)
                    {
                        this.NavigationService.RemoveBackEntry();
                    }
                    else
                    {
                        if (App._newHistoryItemLaunch)
                        {
                            throw new QuitException();
                        }
                        else if (App._historyItemLaunch)
                        {
                            throw new QuitException();
                        }
                        else
                        {
                            throw new QuitException();
                        }
                    }

                }
                else
                {
                    e.Cancel = true;
                }
            }
            catch (QuitException ex)
            {
                e.Cancel = false;
            }
            catch (Exception exc)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// The ranking channel's id is 4999 and it opens the ranking list; every other channel
        /// opens the list page. SelectedId is set to -1 first, and any exception is ignored.
        /// </summary>
        private void Channel_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            try
            {
                App.SelectedId = -1;
                if (AlbumCollectionVM.CurrentChannelCategory.Id == 4999)
                {
                    this.NavigationService.Navigate(new System.Uri("/View/RankingList.xaml", UriKind.Relative));
                }
                else
                {
                    this.NavigationService.Navigate(new System.Uri("/View/ListTest.xaml", UriKind.Relative)); ;
                }
            }
            catch
            { }
        }
        /// <summary>
        /// Maps the tapped panel's data item to its container and then to its index in lbRanks,
        /// which becomes the pivot index on the ranking page; tapping the third rank passes 2.
        /// </summary>
        private void EasyRankList_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            ListBoxItem item = this.lbRanks.ItemContainerGenerator.ContainerFromItem((sender as StackPanel).DataContext) as ListBoxItem;
            int index = this.lbRanks.Items.IndexOf(item.Content as EasyRankModel);
            this.NavigationService.Navigate(new System.Uri("/View/RankingList.xaml?pivotselectedindex=" + index.ToString(), UriKind.Relative));
        }

        /// <summary>
        /// Starts asynchronous network detection, whose result arrives through OnCheckNetwork. If
        /// detection throws and the app is already marked for closing, a data error message is
        /// shown.
        /// </summary>
        private void panIndexPage_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                _networkChecked += new EventHandler(OnCheckNetwork);
                NetworkHelper.GetNetWorkType(this, _networkChecked);
            }
            catch
            {
                if (App.IsCloseApplication == true)
                {
                    MessageBox.Show(PromtMessage.NetworkDataError);
                     
                }
            }
        }

        /// <summary>
        /// The focus block opens the second-level page with SelectedId 0, named by the focus title
        /// text.
        /// </summary>
        private void FocusStackPanel_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            try
            {
                _mainVM.IndexSecondCurrentCategory = _mainVM.Focus;
                App.SelectedId = 0;
                this.NavigationService.Navigate(new System.Uri("/View/IndexSecondPage.xaml?Channel=" + this.txtFocusName.Text, UriKind.Relative));
            }
            catch
            { }
        }

        /// <summary>
        /// SelectedId is the 1-based position of the first category with the same Name, leaving 0
        /// for the focus block; tapping the third category gives 3. If no name matches, SelectedId
        /// keeps its earlier value.
        /// </summary>
        private void CategoryStackPanel_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            try
            {
                if (sender != null)
                {
                    if (sender is StackPanel)
                    {
                        Category category = (sender as StackPanel).DataContext as Category;
                        if (category != null)
                        {
                            this._mainVM.IndexSecondCurrentCategory = category;
                            for (int i = 0; i < _mainVM.IndexCategories.Count; i++)
                            {
                                if (_mainVM.IndexCategories[i].Name == category.Name)
                                {
                                    App.SelectedId = i + 1;
                                    break;
                                }
                            }
                            this.NavigationService.Navigate(new System.Uri("/View/IndexSecondPage.xaml?Channel=" + category.Name, UriKind.RelativeOrAbsolute));
                            
                        }
                    }
                }
            }
            catch
            {}
        }

        private void ApplicationBarMenuItem_Click_NetSetting(object sender, EventArgs e)
        {

            this.NavigationService.Navigate(new Uri("/View/NetworkSetting.xaml", UriKind.RelativeOrAbsolute));
        }

        private void Search_Click(object sender, EventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/View/Search.xaml", UriKind.RelativeOrAbsolute));
        }

        /// <summary>
        /// Depth-first search that checks each child before descending into it and returns the
        /// first element of type T. It returns null when the parent is null or nothing matches.
        /// </summary>
        private T FindFirstElementInVisualTree<T>(DependencyObject parentElement) where T : DependencyObject
        {
            if (parentElement != null)
            {
                int childCount = VisualTreeHelper.GetChildrenCount(parentElement);
                if (childCount == 0)
                {
                    return null;
                }

                for (int i = 0; i < childCount; i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(parentElement, i);

                    if (child != null && child is T)
                    {
                        return (T)child;
                    }
                    else
                    {
                        T result = FindFirstElementInVisualTree<T>(child);

                        if (result != null)
                        {
                            return result;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Enables hit testing only on the panorama item that is selected among the four; any other
        /// index leaves the current settings unchanged.
        /// </summary>
        private void panIndexPage_selectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (panIndexPage.SelectedIndex == 0)
            {
                HomePage.IsHitTestVisible = true;
                ChannelPage.IsHitTestVisible = false;
                EasyRankingListPage.IsHitTestVisible = false;
                MyDordatorPage.IsHitTestVisible = false;
            }
            if (panIndexPage.SelectedIndex == 1)
            {
                HomePage.IsHitTestVisible = false;
                ChannelPage.IsHitTestVisible = true;
                EasyRankingListPage.IsHitTestVisible = false;
                MyDordatorPage.IsHitTestVisible = false;
            }

            if (panIndexPage.SelectedIndex == 2)
            {
                HomePage.IsHitTestVisible = false;
                ChannelPage.IsHitTestVisible = false;
                EasyRankingListPage.IsHitTestVisible = true;
                MyDordatorPage.IsHitTestVisible = false;
            }

            if (panIndexPage.SelectedIndex == 3)
            {
                HomePage.IsHitTestVisible = false;
                ChannelPage.IsHitTestVisible = false;
                EasyRankingListPage.IsHitTestVisible = false;
                MyDordatorPage.IsHitTestVisible = true;
            }
        }

        /// <summary>
        /// Maps the stored remind-type text to the matching NetworkHelper constant, and
        /// unrecognized text changes nothing. When the first-shell-tile flag is set, the page is
        /// marked as a first run and the introduction is shown.
        /// </summary>
        private void InitFirstRun()
        {
            string remindType = NetworkCheck.GetRemindType();
            if (remindType == "Once")
            {
                NetworkCheck.UpdateNotifyRemindType3(NetworkHelper.Remind_Once);
            }
            else if (remindType == "EveryTime")
            {
                NetworkCheck.UpdateNotifyRemindType3(NetworkHelper.Remind_EveryTime);
            }
            else if (remindType == "Never")
            {
                NetworkCheck.UpdateNotifyRemindType3(NetworkHelper.Remind_Never);
            }

            if (NetworkCheck.GetFirstShellTile())
            {
                isFirstTime = true;
                InitIntroduction();
            }
        }

        /// <summary>
        /// A tile counts as present when any active tile's navigation URI contains "MainPage". If
        /// none does, the user is asked, and OK creates one that opens /MainPage.xaml with the
        /// background image and a zero count.
        /// </summary>
        private void ShowAddTilesDialog()
        {
            var primaryTile = ShellTile.ActiveTiles.First();
            var tile = ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString().Contains("MainPage"));
            if (tile == null)
            {
                var Imagedata = new StandardTileData
                {
                    Title = PromtMessage.AppName,
                    BackgroundImage = new Uri("/Resources/Background.png", UriKind.Relative),
                    Count = 0
                };
                var result = MessageBox.Show("将星光影视添加到“开始”屏幕", PromtMessage.AppName, MessageBoxButton.OKCancel);
                if (result == MessageBoxResult.OK)
                {
                    ShellTile.Create(new Uri("/MainPage.xaml", UriKind.Relative), Imagedata);
                }
            }
            
        }
        private void ApplicationBarMenuItem_Click_Update(object sender, EventArgs e)
        {
            string currentVersion = App.Version;
            string latestVersion = App.LatestVersion;
            // Compared part by part as numbers, so 1.10 is later than 1.9.
            Version current, latest;
            // If either string fails to parse, such as LatestVersion before any version check,
            // plain string comparison is used instead. Equal versions like "2.0" and "2.0" give 0
            // and only show the current version.
            var comparison = Version.TryParse(currentVersion, out current) && Version.TryParse(latestVersion, out latest) ? current.CompareTo(latest) : string.Compare(currentVersion, latestVersion);
            if (comparison == -1)
            {
                var result = MessageBox.Show(PromtMessage.MsgLatestVersion, PromtMessage.MsgLatestVersionHint, MessageBoxButton.OKCancel);
                if (result == MessageBoxResult.OK)
                {
                    MarketplaceDetailTask marketplaceDetailTask = new MarketplaceDetailTask();
                    marketplaceDetailTask.ContentType = MarketplaceContentType.Applications;
                    marketplaceDetailTask.ContentIdentifier = rightAppId;
                    marketplaceDetailTask.Show();
                }
            }
            else
            {
                MessageBox.Show(PromtMessage.MsgCurrentVersion + App.Version);
            }
        }
        /// <summary>
        /// Opens the store review page for this app.
        /// </summary>
        private void ApplicationBarMenuItem_Click_Rate(object sender, EventArgs e)
        {
            MarketplaceReviewTask marketplaceReviewTask = new MarketplaceReviewTask();
            marketplaceReviewTask.Show();
        }

        /// <summary>
        /// Index -1 stands for the focus block, so its first album goes first using FocusImgUrl,
        /// followed by the first album of each index category using ImgUrl. Every collection used
        /// must hold at least one album.
        /// </summary>
        private void AddNewHub()
        {
            string id, cateId, imgUrl, title;
            for (int i = -1; i < _mainVM.IndexCategories.Count; i++)
            {
                if (i == -1)
                {
                    id = _mainVM.Focus.SmallAlbumCollection[0].Id.ToString();
                    cateId = _mainVM.Focus.SmallAlbumCollection[0].CategoryId.ToString();
                    imgUrl = _mainVM.Focus.SmallAlbumCollection[0].FocusImgUrl;
                    title = _mainVM.Focus.SmallAlbumCollection[0].Title;
                    WriteToHubInNew(id, cateId, imgUrl, title);
                }

                else
                {
                    id = _mainVM.IndexCategories[i].SmallAlbumCollection[0].Id.ToString();
                    cateId = _mainVM.IndexCategories[i].SmallAlbumCollection[0].CategoryId.ToString();
                    imgUrl = _mainVM.IndexCategories[i].SmallAlbumCollection[0].ImgUrl;
                    title = _mainVM.IndexCategories[i].SmallAlbumCollection[0].Title;
                    WriteToHubInNew(id, cateId, imgUrl, title);
                }
                
            }
            
        }

        /// <summary>
        /// Skips images already recorded. An item is written only when the image is in the local
        /// cache and its stream is under 76800 bytes. The player context is "id_cateId", for
        /// example id 123 and category 4 give "123_4". Once written, the image is recorded so it is
        /// not written twice.
        /// </summary>
        private void WriteToHubInNew(string id,string cateId,string imgUrl,string title)
        {
            if (!isExistInNewHub(imgUrl))
            {
                DownloadImage(new Uri(imgUrl));
                if (App.imgStr != null && App.imgStr.Length < 76800)
                {
                    string value = id + "_" + cateId;

                    MediaHistoryItem item = new MediaHistoryItem();

                    // Source is set to a single space and the stream is rewound before the item is
                    // handed to the media history.
                    item.Source = " ";
                    item.ImageStream = App.imgStr;
                    item.ImageStream.Position = 0;
                    item.Title = title;
                    item.PlayerContext.Add(_newPlayKey, value);
                    MediaHistory.Instance.WriteAcquiredItem(item);

                    UriNewHubAdd(imgUrl);

                }
                // Any stream loaded for this image is closed and cleared whether or not it was
                // written, so the next call starts with no stream.
                if (App.imgStr != null)
                {
                    App.imgStr.Close();
                    App.imgStr = null;
                }
            }
        }

        /// <summary>
        /// Does not fetch anything; it only loads an image that the low-profile loader already
        /// cached. For an uncached URI App.imgStr is left unchanged.
        /// </summary>
        private void DownloadImage(Uri uri)
        {
            if (LowProfileImageLoader.IsImageCached(uri))
            {
                App.imgStr = LowProfileImageLoader.LoadCachedImage(uri);
            }
            
        }

        /// <summary>
        /// 根据图片url的保存位置判断是否新图片
        /// </summary>
        bool isExistInNewHub(string uri)
        {
            // Each written image is marked by a directory under ImagesInNewHub named from the
            // loader's cache path; the directory's existence means the image was already added.
            string Cache_uri = System.IO.Path.Combine("ImagesInNewHub", LowProfileImageLoader.GetParsePath(uri));
            using (IsolatedStorageFile _myIsoStore = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (_myIsoStore.DirectoryExists(Cache_uri))
                {
                    return true;
                }
            }
            return false;

        }

        void UriNewHubAdd(string uri)
        {
            // Creates the marker directory checked by isExistInNewHub; any storage error is
            // rethrown to the caller.
            string CachedImageName = System.IO.Path.Combine("ImagesInNewHub", LowProfileImageLoader.GetParsePath(uri));
            using (IsolatedStorageFile _myIsoStore = IsolatedStorageFile.GetUserStoreForApplication())
            {
                try
                {
                    if (!_myIsoStore.DirectoryExists(CachedImageName))
                    {
                        _myIsoStore.CreateDirectory(CachedImageName);
                    }
                }

                catch (Exception e)
                {
                    throw;
                }
            }

        }

        private void ApplicationBarMenuItem_Click_HelpAndFeedback(object sender, EventArgs e)
        {
            // Help opens only once more-info data has been loaded.
            if (App.DORDATORMoreInfo != null)
            {
                this.NavigationService.Navigate(new Uri("/View/HelpAndFeedback.xaml", UriKind.Relative));
            }
        }

        /// <summary>
        /// A tile is matched by a URI ending in "FromChannel=Channel" plus the channel id, so each
        /// channel can be pinned once. The local channelName here is the channel's display name and
        /// also picks the "/Resources/&lt;name&gt;173.png" background. The flag is set before the
        /// tile is created.
        /// </summary>
        private void ChannelPintoStart_Click(object sender, RoutedEventArgs e)
        {
            string backgroundImage = "";
            ListBoxItem item = this.lbChannels.ItemContainerGenerator.ContainerFromItem((sender as MenuItem).DataContext) as ListBoxItem;
            int index = this._mainVM.IndexChannels.IndexOf(item.Content as Channel);
            string channelName = (item.Content as Channel).Name;
            string channelId = (item.Content as Channel).Id.ToString();
            string containerString = "FromChannel=Channel" + channelId;
            ShellTile tile = ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString().EndsWith(containerString));
            if (tile == null)
            {
                backgroundImage = "/Resources/" + channelName + "173.png";
                var Imagedata = new StandardTileData
                {
                    BackgroundImage = new Uri(backgroundImage, UriKind.Relative),
                    Title = "",
                    Count = 0,
                    BackTitle = "",
                    BackContent = "",
                    BackBackgroundImage = new Uri("/Resources/pin_icon_173.png", UriKind.RelativeOrAbsolute)
                };

                this._mainVM.IndexChannels[index].IsChannelpintostart = true;

                // Only the ranking channel, id 4999 with that name, opens the ranking page; other
                // channels open the list page.
                if (channelId == "4999" && channelName == "排行榜")
                {
                    ShellTile.Create(new Uri("/View/RankingList.xaml?" + "FromChannel=Channel" + channelId, UriKind.Relative), Imagedata);

                }
                else
                {
                    ShellTile.Create(new Uri("/View/ListTest.xaml?" + "FromChannel=Channel" + channelId, UriKind.Relative), Imagedata);
                }
            }
        }

        /// <summary>
        /// A tile is matched by a URI ending in "FromRank=Rank" plus the category id. New tiles
        /// show the category title followed by the ranking suffix, use the shared ranking image and
        /// open the ranking page for that category.
        /// </summary>
        private void RankPintoStart_Click(object sender, RoutedEventArgs e)
        {
            string backgroundImage = "";
            ListBoxItem item = this.lbRanks.ItemContainerGenerator.ContainerFromItem((sender as MenuItem).DataContext) as ListBoxItem;
            int index = this._mainVM.EasyRanks.IndexOf(item.Content as EasyRankModel);
            string ModelName = (item.Content as EasyRankModel).Category_title;
            string ModelId = (item.Content as EasyRankModel).Category_id;
            string containerString = "FromRank=Rank" + ModelId;
            ShellTile tile = ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString().EndsWith(containerString));
            if (tile == null)
            {
                backgroundImage = "/Resources/排行榜173.png";
                var Imagedata = new StandardTileData
                {
                    BackgroundImage = new Uri(backgroundImage, UriKind.Relative),
                    Title = ModelName + "排行榜",
                    Count = 0,
                    BackTitle = "",
                    BackContent = "",
                    BackBackgroundImage = new Uri("/Resources/pin_icon_173.png", UriKind.RelativeOrAbsolute)
                };
                this._mainVM.EasyRanks[index].IsRankpintostart = true;
                ShellTile.Create(new Uri("/View/RankingList.xaml?FromRank=Rank" + ModelId, UriKind.Relative), Imagedata);
            }
        }

        /// <summary>
        /// Recomputes each channel's pinned flag from the live start-screen tiles, so a tile the
        /// user removed clears its flag. IndexChannels must not be null.
        /// </summary>
        private void CheckPintoStart()
        {
            int count = this._mainVM.IndexChannels.Count;
            for (int i = 0; i < count; i++)
            {
                string channelId = this._mainVM.IndexChannels[i].Id.ToString();
                string containerString = "FromChannel=Channel" + channelId;
                ShellTile tile = ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString().EndsWith(containerString));

                if (tile == null)
                {
                    this._mainVM.IndexChannels[i].IsChannelpintostart = false;
                }
                else
                {
                    this._mainVM.IndexChannels[i].IsChannelpintostart = true;
                }
            }

        }

        /// <summary>
        /// Same as CheckPintoStart, for rank categories, matched on "FromRank=Rank" plus the
        /// category id; EasyRanks must not be null.
        /// </summary>
        private void CheckRankPintoStart()
        {
            int count = this._mainVM.EasyRanks.Count;
            for (int i = 0; i < count; i++)
            {
                string channelId = this._mainVM.EasyRanks[i].Category_id;
                string containerString = "FromRank=Rank" + channelId;
                ShellTile tile = ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString().EndsWith(containerString));

                if (tile == null)
                {
                    this._mainVM.EasyRanks[i].IsRankpintostart = false;
                }
                else
                {
                    this._mainVM.EasyRanks[i].IsRankpintostart = true;
                }
            }

        }

        private void DownloadGrid_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/View/OfflineDownloadPage.xaml", UriKind.RelativeOrAbsolute));
        }

        private void RecordsGrid_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/View/PlayRecordsPage.xaml", UriKind.RelativeOrAbsolute));
        }

        /// <summary>
        /// An existing channel is reused: events are reattached, its URI is registered with the
        /// service and it is bound to notifications. Otherwise a new channel is created under the
        /// "TempWindowsService" service name and opened, and its URI arrives later in
        /// httpChannel_ChannelUriUpdated. Errors are ignored.
        /// </summary>
        public void DoConnect()
        {
            try
            {
                httpChannel = HttpNotificationChannel.Find(channelName);
                if (httpChannel != null)
                {
                    SubscribeToChannelEvents();
                    SubscribeToService();
                    SubscribeToNotifications();
                }
                else
                {
                    httpChannel = new HttpNotificationChannel(channelName, "TempWindowsService");
                    SubscribeToChannelEvents();
                    httpChannel.Open();
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// NUL characters are turned into spaces before parsing. Each output is taken from the
        /// first WeatherUpdate element and is null when there is none.
        /// </summary>
        private void ParseRAWPayload(Stream e, out string weather, out string location, out string temperature)
        {
            XDocument result;
            using (var doc = new StreamReader(e))
            {
                string s = doc.ReadToEnd().Replace('\0', ' ');
                result = XDocument.Parse(s);
            }
            location = result.Descendants("WeatherUpdate")
                            .Select(c => c.Element("Location").Value).FirstOrDefault();
            temperature = result.Descendants("WeatherUpdate")
                            .Select(c => c.Element("Temperature").Value).FirstOrDefault();
            weather = result.Descendants("WeatherUpdate")
                          .Select(c => c.Element("WeatherType").Value).FirstOrDefault();

        }


        /// <summary>
        /// Attaches the four channel handlers and then binds toast and tile notifications.
        /// </summary>
        private void SubscribeToChannelEvents()
        {
            httpChannel.ChannelUriUpdated += new EventHandler<NotificationChannelUriEventArgs>(httpChannel_ChannelUriUpdated);
            httpChannel.HttpNotificationReceived += new EventHandler<HttpNotificationEventArgs>(httpChannel_HttpNotificationReceived);
            httpChannel.ErrorOccurred += new EventHandler<NotificationChannelErrorEventArgs>(httpChannel_ExceptionOccurred);
            httpChannel.ShellToastNotificationReceived += new EventHandler<NotificationEventArgs>(httpChannel_ShellToastNotificationReceived);
            SubscribeToNotifications();
        }

        private void SubscribeToService()
        {
            //Build the URI
            string uri = "http://localhost:8000/RegirstatorService/Register?uri={0}";
            // Needs a channel that already has a URI; the URI is formatted into the registration
            // address and a GET is started whose response is not used.
            string serviceUri = string.Format(uri, httpChannel.ChannelUri.ToString());
            WebClient proxy = new WebClient();
            proxy.DownloadStringCompleted += delegate(object s, DownloadStringCompletedEventArgs e)
            {
            };
            //Set up the ServiceUri
            proxy.DownloadStringAsync(new Uri(serviceUri));
        }

        private void SubscribeToNotifications()
        {
            try
            {
                // Toast and tile binding are tried separately so a failure in one does not skip
                // the other; both failures are ignored.
                if (!httpChannel.IsShellToastBound) { httpChannel.BindToShellToast(); }
            }
            catch
            {

            }
            try
            {
                //Applications should only bind to tile notifications if
                // they have an active tile to support the functionality
                if (!httpChannel.IsShellTileBound)
                {
                    Collection<Uri> uris = new Collection<Uri>();
                    // The collection lists the remote image domain allowed for tile updates.
                    uris.Add(new Uri("http://203.0.113.10"));
                    httpChannel.BindToShellTile(uris);
                }
            }
            catch
            {

            }
        }

        //Event Handlers for Push Notifications
        //Description: Event handler for when the Uri for the notification channel
        //        has been obtained or changed. 
        //Parameters: sender - Object who raised the event.
        //            e - Event data for this event.
        private void httpChannel_ChannelUriUpdated(object sender, NotificationChannelUriEventArgs e)
        {
            // The device token goes to the server first. Saving the URI is marshalled to the UI
            // thread through the Dispatcher, since the event may be raised on another thread;
            // registration and binding follow.
            channleUrl = e.ChannelUri.ToString();
            //向服务器发送设备标识码
            if (channleUrl != "")
            {
                SendCollectDeviceToken();
            }
            this.Dispatcher.BeginInvoke(() =>
            {
                //Save new URI
                SaveChannelInfo();
            });

            SubscribeToService();
            SubscribeToNotifications();
        }

        //Event Handlers for Push Notifications
        //Description: Event handler for when the push channel
        //  raises an exceptin
        //Parameters: sender - Object who raised the event.
        //            e - Event data for this event.
        private void httpChannel_ExceptionOccurred
    (object sender, NotificationChannelErrorEventArgs e)
        {

        }

        //Event Handlers for Push Notifications
        //Description: Event handler for when a raw notification arrives.
        //Parameters: sender - Object who raised the event.
        //            e - Event data for this event.
        private void httpChannel_HttpNotificationReceived
            (object sender, HttpNotificationEventArgs e)
        {
        }

        //Event Handlers for Push Notifications
        //Description: Event handler for when a toast arrives.
        //Parameters: sender - Object who raised the event.
        //            e - Event data for this event.
        private void httpChannel_ShellToastNotificationReceived
            (object sender, NotificationEventArgs e)
        {
        }

        //Name:        TryFindChannel
        //Description: Utility method for tracking if a channel already exists
        private bool TryFindChannel()
        {
            // Returns true only when the saved file exists, a channel with this name is found and
            // its URI equals the saved first line; in that case events and service registration
            // are set up here. httpChannel can be assigned even when false is returned.
            bool _channelExists = false;

            //Need isolated storage
            using (IsolatedStorageFile temp =
              IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (temp.FileExists(pushfileName))
                {
                    using (IsolatedStorageFileStream settingsFile =
            new IsolatedStorageFileStream(pushfileName,
                      FileMode.Open, temp))
                    {
                        using (var reader = new StreamReader(settingsFile))
                        {
                            string retrValue = reader.ReadLine();

                            //Trying to find the channel is expensive, so cache the call
                            httpChannel = HttpNotificationChannel.Find(channelName);

                            if (httpChannel != null)
                            {
                                if (httpChannel.ChannelUri.ToString() == retrValue)
                                {
                                    SubscribeToChannelEvents();
                                    SubscribeToService();
                                    _channelExists = true;
                                }

                                reader.Close();
                            }
                        }
                    }
                }
                return _channelExists;
            }
        }

        //Name:        SaveChannelInfo
        //Description: Utility method that saves the URI since the application
        //         cannot cache a new notification connection until the old one is closed.
        //         Writing to isolated storage ensures that when the application is relaunched
        //         it can check if one already exists.
        private void SaveChannelInfo()
        {
            //Need isolated storage
            using (IsolatedStorageFile temp =
              IsolatedStorageFile.GetUserStoreForApplication())
            {
                // FileMode.Create replaces any earlier file, so it always holds just the newest
                // URI line.
                using (IsolatedStorageFileStream settingsFile =
            new IsolatedStorageFileStream(pushfileName,
                      FileMode.Create, temp))
                {
                    using (StreamWriter writer = new StreamWriter(settingsFile))
                    {
                        writer.WriteLine(httpChannel.ChannelUri.ToString());
                        writer.Close();
                    }
                }
            }
        }

        //向服务器发送设备标识码
        private void SendCollectDeviceToken()
        {
            // First step of an asynchronous form POST: the request stream is requested, and
            // ResponseCallbackSendDeviceToken1 writes the body.
            string url = UrlHelper.MakeCollectDeviceTokenUrl();
            //生成请求
            HttpWebRequest req = (HttpWebRequest)HttpWebRequest.Create(url);

            //设置上下文类型与请求方式
            req.ContentType = "application/x-www-form-urlencoded";
            req.Method = "POST";

            req.BeginGetRequestStream(new AsyncCallback(ResponseCallbackSendDeviceToken1), req);

        }
        /// <summary>
        /// A WebException while getting the request stream abandons the send. Otherwise the body
        /// "device_token=" plus the channel URI is written as UTF-8 and the response is requested.
        /// </summary>
        void ResponseCallbackSendDeviceToken1(IAsyncResult asynchronousResult)
        {
            HttpWebRequest request = (HttpWebRequest)asynchronousResult.AsyncState;

            //读取数据并人将其发送到服务器
            System.IO.Stream postStream;
            try
            {
                postStream = request.EndGetRequestStream(asynchronousResult);
            }
            catch (WebException)
            {
                return;
            }



            // Convert the string into a byte array.
            string strResult = "device_token=" + channleUrl;
            byte[] byteArray = System.Text.Encoding.UTF8.GetBytes(strResult);

            // Write to the request stream.
            postStream.Write(byteArray, 0, strResult.Length);
            postStream.Close();

            //开始线程异步发送
            request.BeginGetResponse(new AsyncCallback(ResponseCallbackSendDeviceToken2), request);

        }

        /// <summary>
        /// Completion callback for the response; the result is not read.
        /// </summary>
        void ResponseCallbackSendDeviceToken2(IAsyncResult asynchronousResult)
        {

        }

        /// <summary>
        /// Removes any agent already scheduled under the same name before adding, since adding a
        /// name that is already scheduled throws; this also renews the schedule on each index load.
        /// </summary>
        private void ScheduleBackgroundTasks()
        {
            PeriodicTask backgroundJob = new PeriodicTask("DORDATORAgent");
            backgroundJob.Description = PromtMessage.BackgroundAgentDes;
            if (ScheduledActionService.Find(backgroundJob.Name) != null)
                ScheduledActionService.Remove(backgroundJob.Name);
            ScheduledActionService.Add(backgroundJob);
        }

        private void InitIntroduction()
        {
            IntroductionGrid.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Runs once: detaches itself, stops the timer, shows the application bar and, on a first
        /// run, offers to pin the main tile.
        /// </summary>
        void _animationTimer_Tick(object sender, EventArgs e)
        {
            _animationTimer.Tick -= new EventHandler(_animationTimer_Tick);
            _animationTimer.Stop();
            ApplicationBar.IsVisible = true;
            if (isFirstTime)
            {
                ShowAddTilesDialog();
            }
        }

        /// <summary>
        /// Shows the error overlay and disables the panorama and application bar so only the
        /// overlay's buttons respond.
        /// </summary>
        private void ShowDataErrDialog()
        {
            DataErrGrid.Visibility = Visibility.Visible;
            panIndexPage.IsHitTestVisible = false;
            ApplicationBar.IsVisible = false;
        }
        /// <summary>
        /// Undoes ShowDataErrDialog, re-enabling the panorama and application bar.
        /// </summary>
        private void HideDataErrDialog()
        {
            DataErrGrid.Visibility = Visibility.Collapsed;
            panIndexPage.IsHitTestVisible = true;
            ApplicationBar.IsVisible = true;
        }

        /// <summary>
        /// Hides the overlay and throws QuitException, the same signal used elsewhere on this page
        /// to end the app.
        /// </summary>
        private void DataErrGrid_Quit_Click(object sender, RoutedEventArgs e)
        {
            HideDataErrDialog();
            throw new QuitException();
        }

        /// <summary>
        /// Hides the overlay and opens offline downloads, which work without network data.
        /// </summary>
        private void DataErrGrid_Offline_Click(object sender, RoutedEventArgs e)
        {
            HideDataErrDialog();
            this.NavigationService.Navigate(new Uri("/View/OfflineDownloadPage.xaml", UriKind.RelativeOrAbsolute));
        }

        /// <summary>
        /// Leftward swipes (negative X velocity) are left unhandled so they bubble up; every other
        /// completion is marked handled.
        /// </summary>
        private void PivotItem_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            if (e.FinalVelocities.LinearVelocity.X < 0)
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Marks every drag step as handled so parent controls do not process it.
        /// </summary>
        private void PivotItem_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Marks the start of a manipulation as handled, like the delta handler.
        /// </summary>
        private void PivotItem_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            e.Handled = true;
        }

        private void PivotItem_ManipulationCompleted_1(object sender, ManipulationCompletedEventArgs e)
        {
            // A leftward swipe on the introduction hides it and starts the 100 ms one-shot timer
            // that reveals the application bar.
            if (e.FinalVelocities.LinearVelocity.X < 0)
            {
                this.IntroductionGrid.Visibility = Visibility.Collapsed;
                _animationTimer.Interval = TimeSpan.FromMilliseconds(100);
                _animationTimer.Tick += new EventHandler(_animationTimer_Tick);
                _animationTimer.Start();
            }
        }

    }
}
