/*
 * Code-behind for the album detail page. It picks the album to show from one of three launch
 * routes: a pinned Start tile whose query carries FromDetail, a hub entry carrying FromNewHub, or
 * ordinary in-app navigation. Tile and hub launches fetch the album through
 * CommonDataService.GetAlbumInfo and hand it to InitCurrentAlbum, which fills the shared
 * AlbumViewModel, builds the short episode list and trims the pivot; ordinary navigation uses the
 * album the view model already holds. Play requests go through RecordPlayItem, which loads
 * playback settings into App static fields, lets a local history record override them, and opens
 * Player.xaml, possibly after a mobile-network prompt. The pin and download buttons are kept in
 * fields and set up again from Start tiles and download records, sharing by Weibo, SMS or email
 * runs from the bar, and the album is saved to page state and IsolatedStorageSettings on leaving
 * and read back after an App.isFromStone return.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Threading;
using System.Xml.Linq;
using Microsoft.Phone.BackgroundTransfer;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;

using VelveNix.DataService;
using VelveNix.Library.Controls;
using VelveNix.Library.Helper;
using VelveNix.ViewModel;

using Delay;
using VelveNix.Helper;
using WeiboSdk;
using System.Net;
using VelveNix.Model;
using System.Xml;
using Coding4Fun.Phone.Controls;

namespace VelveNix.View
{
    /// <summary>
    /// 专辑详细页面
    /// </summary>
    public partial class DetailPage : PhoneApplicationPage
    {
        //独立存储中保存微博授权信息所用的键名
        private const string AppKey = "App_Key";
        private const string AppSecret = "App_Secret";
        private const string AccessToken = "Access_Token";
        private const string uID = "User_ID";

        /// <summary>
        /// phoneAppServeice.State and settings both receive the album under the same keys in
        /// OnNavigatedFrom, but only settings is read back in OnNavigatedTo.
        /// </summary>
        PhoneApplicationService phoneAppServeice = PhoneApplicationService.Current;  //是否会保存
        IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;  //对调启动 穿进去Alubm参数

        /// <summary>
        /// Shared view model taken from application resources, so any page reading the same
        /// resource sees the CurrentAlbum and SmallCurrentAlbum set here; if the constructor lookup
        /// failed it is null, and OnNavigatedTo looks it up again.
        /// </summary>
        private AlbumViewModel avm;  //专辑视图模型
        private MainPageViewModel mainVM;  //主页视图模型
        /// <summary>
        /// Both buttons are created once per page and added to ApplicationBar.Buttons only when
        /// absent, so repeated set-ups change their icon, text and enabled state instead of adding
        /// copies.
        /// </summary>
        private ApplicationBarIconButton downloadButton = new ApplicationBarIconButton();  //下载栏按钮
        private ApplicationBarIconButton pinButton = new ApplicationBarIconButton();  //固定到主屏幕栏按钮
        private ObservableCollection<SmallEpisode> _currentSmallEpisode;
        private ObservableCollection<Episode> _currentEpisode;

        private string networkType;  //默认网络
        /// <summary>
        /// Cleared on every navigation to or from the page, so the mobile-network prompt of
        /// RecordPlayItem can appear again on the next visit.
        /// </summary>
        private bool isEverShow3GDialog = false;//是否显示过联网提醒对话框
        /// <summary>
        /// Set by PlayEpisode_Tap so RecordPlayItem plays the tapped episode instead of resuming
        /// from the local history record; RecordPlayItem clears it after each attempt, so the play
        /// button checks history again.
        /// </summary>
        private bool IsPlayDirect = false;  //是否跳过直接播放

        private bool _IsPintoStart = false;//按钮状态
        private bool _isNomalbackWay = false;//是否常规返回
        private bool _isNomalnewWay = false;//是否常规新通道

        /// <summary>
        /// Created on the first download and reused for later ones.
        /// </summary>
        private GetVideoUrl getVideoUrl;

        public DetailPage()
        {
            // The device id and App.FromPlay are set before the page is built; the view models
            // then come from application resources.
            App.DeviceID = VelveNix.Library.Helper.DeviceInfo.GetDeviceUniqueId();
            App.FromPlay = true;
            try
            {
                this.InitializeComponent();

                avm = Application.Current.Resources["AlbumViewModelDataSource"] as AlbumViewModel;
                mainVM = Application.Current.Resources["MainPageViewModelDataSource"] as MainPageViewModel;
            }
            catch
            {
                // The page has no NavigationService yet, so the frame navigates.
                (Application.Current as App).RootFrame.Navigate(new Uri("/../MainPage.xaml", UriKind.RelativeOrAbsolute));
            }
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
        }
        //保存Album到isolate
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // Both flags are cleared so a later visit starts without the remembered prompt or the
            // hub launch marker set in OnNavigatedTo.
            isEverShow3GDialog = false;
            App._newHistoryItemLaunch3 = false;

            // The album and small album each go to page state and to persistent settings; the
            // settings copies are what OnNavigatedTo reads after an App.isFromStone return, and
            // App.SaveState runs only after both keys are written.
            if (avm.CurrentAlbum != null)
            {
                phoneAppServeice.State["detail"] = avm.CurrentAlbum;
                settings["detail"] = phoneAppServeice.State["detail"];
            }

            if (avm.SmallCurrentAlbum != null)
            {
                phoneAppServeice.State["smallalbum"] = avm.SmallCurrentAlbum;
                settings["smallalbum"] = phoneAppServeice.State["smallalbum"];
            }
            App.SaveState();

            // Leaving by Back discards the page, so the view model's DetailAlbums list is emptied;
            // forward navigation, such as to the player, keeps it.
            if (e.NavigationMode == NavigationMode.Back)
            {
                if (avm.DetailAlbums != null)
                {
                    avm.DetailAlbums.Clear();
                }
            }
        }

        // Executes when the user navigates to this page.
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // The mask and disabled pivot left by a play tap are undone, so a page returned to
            // from the player responds to touch again.
            DetailMask.Visibility = Visibility.Collapsed;//暂时使用
            LayoutRoot.Visibility = System.Windows.Visibility.Visible;
            isEverShow3GDialog = false;
            pivotAlbum.IsHitTestVisible = true;

            if (avm == null)
            {
                avm = Application.Current.Resources["AlbumViewModelDataSource"] as AlbumViewModel;
            }

            // After an App.isFromStone return by Back, the copies saved by OnNavigatedFrom are
            // read from settings once App.LoadState has run; a null stored value leaves the view
            // model's current album unchanged.
            if (e.NavigationMode == NavigationMode.Back && App.isFromStone)
            {
                App.LoadState();

                if (settings.Contains("detail"))
                {
                    Album a = new Album();
                    settings.TryGetValue("detail", out a);
                    if (a != null)
                    {
                        avm.CurrentAlbum = a;
                    }
                }
                if (settings.Contains("smallalbum"))
                {
                    SmallAlbum b = new SmallAlbum();
                    settings.TryGetValue("smallalbum", out b);
                    if (b != null)
                    {
                        avm.SmallCurrentAlbum = b;
                    }
                }
            }

            if (NavigationContext.QueryString.ContainsKey("FromDetail") && e.NavigationMode == NavigationMode.New)
            {
                // Without a network only the no-network grid is shown and nothing is loaded.
                if (!App.CkeckNetWorkIsAvailable())
                {
                    NoNetGrid.Visibility = Visibility.Visible;
                }
                else
                {
                    try
                    {
                        if (avm == null)
                        {
                            avm = Application.Current.Resources["AlbumViewModelDataSource"] as AlbumViewModel;
                        }
                        // The version request is sent with an empty callback; its result is not
                        // used on this page.
                        CommonDataService.GetApplicationVersionInfo(new Uri(UrlHelper.MakeInitAppUrl(App.NetWorkType)),
                            (appVersion, exception) =>
                            {
                            });

                        App.LoadState();
                        string tileValue, albumId, categoryId;
                        // The value has the form built by pinButton_Click, e.g. DetailPage123_2:
                        // Substring(10) drops the ten characters of DetailPage, leaving 123_2,
                        // whose first part is the album id and last part the category id.
                        tileValue = NavigationContext.QueryString["FromDetail"];
                        tileValue = tileValue.Substring(10);

                        // Split takes only the first and last parts, so a value with more than one
                        // '_' keeps just the two ends.
                        albumId = tileValue.Split('_').First();
                        categoryId = tileValue.Split('_').Last();
                        App.albumIdFromShellTile = albumId;
                        App.cateIdFromShellTile = categoryId;

                        // Tile launches tag the play log source as 16/1; PlayEpisode_Tap keeps
                        // this tag instead of overwriting it.
                        App.VvData.PlayLog_From_Type = "16";
                        App.VvData.PlayLog_From_Sub_Type = "1";
                        // GotoPageFromShellTile loads the album asynchronously, so the pin icon
                        // and the tile count are set from the query ids rather than from the
                        // album.
                        GotoPageFromShellTile();
                        SetPinIconGray();
                        SetTilesCountZero(App.cateIdFromShellTile, App.albumIdFromShellTile);
                    }
                    catch
                    {

                    }
                }
            }
            else if (NavigationContext.QueryString.ContainsKey("FromNewHub") && e.NavigationMode == NavigationMode.New)
            {
                if (!App.CkeckNetWorkIsAvailable())
                {
                    NoNetGrid.Visibility = Visibility.Visible;
                }
                else
                {
                    try
                    {
                        // Hub launch flags kept on App; OnNavigatedFrom clears
                        // _newHistoryItemLaunch3 again when the page is left.
                        App._newHistoryItemLaunch2 = true;
                        App._newHistoryItemLaunch3 = true;
                        if (avm == null)
                        {
                            avm = Application.Current.Resources["AlbumViewModelDataSource"] as AlbumViewModel;
                        }
                        CommonDataService.GetApplicationVersionInfo(new Uri(UrlHelper.MakeInitAppUrl(App.NetWorkType)),
                            (appVersion, exception) =>
                            {
                            });


                        // Hub launches tag the play log source as 15/0, which PlayEpisode_Tap also
                        // keeps.
                        App.VvData.PlayLog_From_Type = "15";
                        App.VvData.PlayLog_From_Sub_Type = "0";

                        string hubValue, albumId, categoryId;

                        hubValue = NavigationContext.QueryString["FromNewHub"];
                        // The first six characters are dropped and the rest is split on '_' into
                        // album id (first part) and category id (last part), the same id_category
                        // order as tile values.
                        hubValue = hubValue.Substring(6);

                        albumId = hubValue.Split('_').First();
                        categoryId = hubValue.Split('_').Last();
                        App.albumIdFromNewHub = albumId;
                        App.cateIdFromNewHub = categoryId;

                        // Pin state is checked from the hub ids because avm.CurrentAlbum is only
                        // filled later by the asynchronous GotoPageFromNewHub.
                        CheckPintoStart2();

                        GotoPageFromNewHub();
                    }
                    catch
                    {
                    }
                }
            }
            else
            {
                // A new visit starts with no current episode, so InitCurrentAlbum picks the first
                // one; a Back return keeps the episode chosen before.
                if (e.NavigationMode == NavigationMode.New)
                {
                    _isNomalnewWay = true;
                    if (avm.CurrentAlbum != null)
                    {
                        avm.CurrentAlbum.CurrentPlayEpisode = null;//清空当前集
                    }
                }
                else//redirecting
                {
                    _isNomalbackWay = true;
                }

                try
                {
                    // SmallCurrentAlbum must have been set by the page that navigated here;
                    // without it the main page is opened.
                    if (avm.SmallCurrentAlbum != null)
                    {
                        if (_currentSmallEpisode == null)
                            _currentSmallEpisode = new ObservableCollection<SmallEpisode>();
                        if (_currentEpisode == null)
                            _currentEpisode = new ObservableCollection<Episode>();

                        // With App.AppAlbums loaded, the full album whose Id matches
                        // SmallCurrentAlbum.Id goes to InitCurrentAlbum; when no id matches, the
                        // album already in avm.CurrentAlbum stays as is.
                        if (App.AppAlbums != null)//手机TILE
                        {
                            foreach (var item in App.AppAlbums)
                            {
                                if (item.Id == avm.SmallCurrentAlbum.Id)
                                {
                                    InitCurrentAlbum(item);
                                    break;
                                }
                            }
                        }
                        else//浏览器打开
                        {
                            // Without App.AppAlbums only the pivot is trimmed: the second item
                            // goes for categories 2 and 4 when Tv_sets is 1, and for other
                            // categories when there is exactly one episode.
                            if (avm.CurrentAlbum.CategoryId == 2 || avm.CurrentAlbum.CategoryId == 4)
                            {
                                if (avm.CurrentAlbum.Tv_sets == 1 && pivotAlbum.Items.Count > 1)
                                {
                                    pivotAlbum.Items.RemoveAt(1);
                                }
                            }
                            else
                            {
                                if (avm.CurrentAlbum.EpisodeCollection.Count == 1)
                                {
                                    if (pivotAlbum.Items.Count > 1)
                                    {
                                        pivotAlbum.Items.RemoveAt(1);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        this.NavigationService.Navigate(new Uri("/../MainPage.xaml", UriKind.RelativeOrAbsolute));
                    }

                    // The flag is set by the download page before returning and cleared here, so
                    // the success toast appears once.
                    if (App.isBackFromDownloadPage)
                    {
                        App.isBackFromDownloadPage = false;
                        new ToastPrompt()
                        {
                            Title = PromtMessage.SuccessDownloadMsg,
                            ImageSource = new BitmapImage(new Uri("..\\ApplicationIcon.png", UriKind.RelativeOrAbsolute))
                        }.Show();
                    }
                }
                catch
                {

                }

                // These steps run after the try block for every ordinary navigation: history text,
                // the episode list as DetailData, a fetch through FetchMoreDataCommandAlbums, then
                // the pin button state.
                GoAndCheckAlbumExist(avm.CurrentAlbum.Id, avm.CurrentAlbum.CategoryId);//移动至gotoPage
                avm.DetailData = avm.CurrentAlbum.SmallEpisodeCollection;
                avm.FetchMoreDataCommandAlbums.Execute(null);

                App.HubImage = imgImg;
                CheckPintoStart();
            }
        }

        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            // A tile-launched page has no main page behind it, so Back opens the main page instead
            // of closing the app.
            if (App.isFromShellTile)
            {
                e.Cancel = true;
                this.NavigationService.Navigate(new Uri("/../MainPage.xaml", UriKind.RelativeOrAbsolute));
            }
        }


        //初始化CurrentAlbum
        private void InitCurrentAlbum(Album album)
        {
            // The given album becomes avm.CurrentAlbum first; every later step, CheckDownload
            // included, reads the view model's copy.
            avm.CurrentAlbum = album;

            //离线download
            CheckDownload(album);

            string title;
            // Categories 1, 2 and 4 keep 8 characters plus '...' once the title exceeds 9, so a
            // 10-character title shows 8 characters and an ellipsis while a 9-character one shows
            // whole; other categories keep 17 once it exceeds 18.
            if (avm.CurrentAlbum.CategoryId == 2 || avm.CurrentAlbum.CategoryId == 4 || avm.CurrentAlbum.CategoryId == 1)
            {
                title = avm.CurrentAlbum.Title;
                if (title.Length > 9)
                {
                    avm.CurrentAlbum.CutTitle = title.Substring(0, 8) + "...";
                }
                else
                {
                    avm.CurrentAlbum.CutTitle = avm.CurrentAlbum.Title;
                }

                //评分为0时给出默认评分
                if (avm.CurrentAlbum.Score == 0)
                {
                    avm.CurrentAlbum.Score = 8.6;
                }

            }
            else
            {
                title = avm.CurrentAlbum.Title;
                if (title.Length > 18)
                {
                    avm.CurrentAlbum.CutTitle = title.Substring(0, 17) + "...";
                }
                else
                {
                    avm.CurrentAlbum.CutTitle = avm.CurrentAlbum.Title;
                }
            }
            string titleFlag = string.Empty;
            int titleWidth = 0;
            // Categories 2 and 4 label episodes by order through the 第{0}集 pattern in a 138-wide
            // slot; others use the marker "-1", which the loop below reads as "label by name", in
            // a 333-wide slot.
            if (avm.CurrentAlbum.CategoryId == 2 || avm.CurrentAlbum.CategoryId == 4)
            {
                titleFlag = "第{0}集";
                titleWidth = 138;
            }
            else
            {
                titleFlag = "-1";
                titleWidth = 333;
            }
            // For categories 2, 4 and 9, when the announced set count exceeds the available
            // episodes both are shown, e.g. TvSets 40 and EpisodeCount 12 give 40集(更新至第12集); an
            // equal or smaller count gives just 40集. Other categories show the bare TvSets number.
            if (avm.CurrentAlbum.CategoryId == 2 || avm.CurrentAlbum.CategoryId == 4 || avm.CurrentAlbum.CategoryId == 9)
            {
                if (avm.SmallCurrentAlbum != null)
                {
                    if (avm.SmallCurrentAlbum.TvSets> avm.CurrentAlbum.EpisodeCount)
                    {
                        avm.CurrentAlbum.ComTERsult = avm.SmallCurrentAlbum.TvSets + "集(更新至第" + avm.CurrentAlbum.EpisodeCount + "集)";
                    }
                    else if (avm.SmallCurrentAlbum.TvSets <= avm.CurrentAlbum.EpisodeCount)
                    {
                        avm.CurrentAlbum.ComTERsult = avm.SmallCurrentAlbum.TvSets + "集";
                    }
                }
            }
            else
            {
                avm.CurrentAlbum.ComTERsult = avm.SmallCurrentAlbum.TvSets.ToString();
            }

            // An episode already current is kept; otherwise the first episode becomes current,
            // which RecordPlayItem and the share handlers then read.
            if (avm.CurrentAlbum.CurrentPlayEpisode != null)
            {
                album.CurrentPlayEpisode = avm.CurrentAlbum.CurrentPlayEpisode;
            }
            else if (avm.CurrentAlbum.EpisodeCollection != null)
            {
                avm.CurrentAlbum.CurrentPlayEpisode = avm.CurrentAlbum.EpisodeCollection[0];
            }

            // An existing small episode list is emptied in place rather than replaced, so whatever
            // is bound to that collection through DetailData sees the new items.
            if (avm.CurrentAlbum.SmallEpisodeCollection == null)
            {
                avm.CurrentAlbum.SmallEpisodeCollection = new ObservableCollection<SmallEpisode>();
            }
            else if (avm.CurrentAlbum.SmallEpisodeCollection.Count > 0)
            {
                avm.CurrentAlbum.SmallEpisodeCollection.Clear();
            }

            if (avm.CurrentAlbum.EpisodeCollection != null)
            {
                foreach (var item in avm.CurrentAlbum.EpisodeCollection)
                {
                    var sm = new SmallEpisode
                    {
                        Id = item.Id,
                        Name = item.Name,
                        Order = item.Order,
                        EpisodeUrl = item.EpisodeUrl,
                        StartTime = item.StartTime,
                        EndTime = item.EndTime
                    };

                    // Name labels longer than 18 characters keep their first 18 plus '...', e.g. a
                    // 20-character name loses its last two; order labels read e.g. 第3集 for Order
                    // 3.
                    if (titleFlag == "-1")
                    {
                        sm.Title = item.Name.Length > 18 ? item.Name.Substring(0, 18) + "..." : item.Name;
                    }
                    else
                    {
                        sm.Title = string.Format(titleFlag, sm.Order);
                    }

                    sm.TitleWidth = titleWidth;
                    avm.CurrentAlbum.SmallEpisodeCollection.Add(sm);

                }

                // The second pivot item is removed for categories 2 and 4 when Tv_sets is 1, and
                // for other categories with exactly one episode; the Count check keeps a repeated
                // initialization from removing a further item.
                if (avm.CurrentAlbum.CategoryId == 2 || avm.CurrentAlbum.CategoryId == 4)
                {
                    if (avm.CurrentAlbum.Tv_sets == 1 && pivotAlbum.Items.Count > 1)
                    {
                        pivotAlbum.Items.RemoveAt(1);
                    }
                }
                else if (avm.CurrentAlbum.EpisodeCollection.Count == 1)
                {
                    if (pivotAlbum.Items.Count > 1)
                    {
                        pivotAlbum.Items.RemoveAt(1);
                    }
                }
            }
            else
            {
                // An album without an episode collection loses the second pivot item as well.
                if (pivotAlbum.Items.Count > 1)
                {
                    pivotAlbum.Items.RemoveAt(1);
                }
            }
        }

        /// <summary>
        /// 检查本地播放记录，设置播放按钮图标和观看进度文字
        /// </summary>
        private void GoAndCheckAlbumExist(int albumid, int categoryid)
        {
            // Without a local record the play icon and progress text keep whatever they already
            // show.
            if (!LocalFileHelper.IsAlbumExists2(albumid))
            {
                return;
            }

            // Only the first episode element of the record is read; played_time is divided by 60
            // into whole minutes, e.g. 150 gives 2 and 59 gives 0, and 0 selects the "less than
            // one minute" text.
            var xe = LocalFileHelper.GetAlbumInfo2(albumid);
            var episodeNode = xe.Element("episodes").Element("episode");

            int order = Utility.ToInt32(episodeNode.Element("order").Value);
            int playedMinutes = (int)Utility.ToDouble(episodeNode.Element("played_time").Value) / 60;
            string tvName = episodeNode.Element("tv_name").Value;
            // Names longer than 6 characters are cut to 5 plus '...'.
            if (tvName.Length > 6)
            {
                tvName = tvName.Substring(0, 5) + "...";
            }

            string resumeIcon = "/VelveNix;component/Resources/续播.png";
            string replayIcon = "/VelveNix;component/Resources/重播.png";
            string playIcon = "/VelveNix;component/Resources/播放.png";

            //电影等单集类
            if (categoryid == 1 || categoryid == 5 || categoryid == 7 || categoryid == 10 || categoryid == 102 || categoryid == 14 || categoryid == 13)
            {
                if (playedMinutes == 0 && episodeNode.Element("desc").Value != PromtMessage.MsgHistoryDesc)
                {
                    PlayImage.Source = new BitmapImage(new Uri(resumeIcon, UriKind.RelativeOrAbsolute));
                    ShowPlayTime.Text = "\n观看少于1分钟";
                }
                else if (episodeNode.Element("desc").Value == PromtMessage.MsgHistoryDesc)
                {
                    PlayImage.Source = new BitmapImage(new Uri(replayIcon, UriKind.RelativeOrAbsolute));
                    ShowPlayTime.Text = "";
                }
                else
                {
                    PlayImage.Source = new BitmapImage(new Uri(resumeIcon, UriKind.RelativeOrAbsolute));
                    ShowPlayTime.Text = string.Format("\n观看至{0}分钟", playedMinutes);
                }
            }

            //电视剧、动漫
            if (categoryid == 2 || categoryid == 4)
            {
                if (playedMinutes == 0)
                {
                    PlayImage.Source = new BitmapImage(new Uri(resumeIcon, UriKind.RelativeOrAbsolute));
                    ShowPlayTime.Text = string.Format("第{0}集\n观看少于1分钟", order);
                }
                else if (episodeNode.Element("desc").Value == PromtMessage.MsgHistoryDesc)
                {
                    if (order != avm.CurrentAlbum.EpisodeCount)
                    {
                        PlayImage.Source = new BitmapImage(new Uri(resumeIcon, UriKind.RelativeOrAbsolute));
                        ShowPlayTime.Text = string.Format("第{0}集\n已看完", order);
                    }
                    else
                    {
                        PlayImage.Source = new BitmapImage(new Uri(playIcon, UriKind.RelativeOrAbsolute));
                        ShowPlayTime.Text = "";
                    }
                }
                else
                {
                    PlayImage.Source = new BitmapImage(new Uri(resumeIcon, UriKind.RelativeOrAbsolute));
                    ShowPlayTime.Text = string.Format("第{0}集\n观看至{1}分钟", order, playedMinutes);
                }
            }

            //综艺等按期显示
            if (categoryid == 3 || categoryid == 6 || categoryid == 9 || categoryid == 11)
            {
                // The episode name is shown always for category 3 and for 6, 9 and 11 unless
                // EpisodeCount is 1; the three-way choice then matches the one for categories 2
                // and 4.
                bool showName = categoryid == 3 || avm.CurrentAlbum.EpisodeCount != 1;
                if (playedMinutes == 0)
                {
                    PlayImage.Source = new BitmapImage(new Uri(resumeIcon, UriKind.RelativeOrAbsolute));
                    if (showName)
                    {
                        ShowPlayTime.Text = string.Format("{0}\n观看少于1分钟", tvName);
                    }
                    else
                    {
                        ShowPlayTime.Text = "\n观看少于1分钟";
                    }
                }
                else if (episodeNode.Element("desc").Value == PromtMessage.MsgHistoryDesc)
                {
                    if (order != avm.CurrentAlbum.EpisodeCount)
                    {
                        PlayImage.Source = new BitmapImage(new Uri(resumeIcon, UriKind.RelativeOrAbsolute));
                        if (showName)
                        {
                            ShowPlayTime.Text = string.Format("{0}\n已看完", tvName);
                        }
                        else
                        {
                            ShowPlayTime.Text = "\n已看完";
                        }
                    }
                    else
                    {
                        PlayImage.Source = new BitmapImage(new Uri(playIcon, UriKind.RelativeOrAbsolute));
                        ShowPlayTime.Text = "";
                    }
                }
                else
                {
                    PlayImage.Source = new BitmapImage(new Uri(resumeIcon, UriKind.RelativeOrAbsolute));
                    ShowPlayTime.Text = string.Format("{0}\n观看至{1}分钟", showName ? tvName : "", playedMinutes);
                }
            }
        }

        /// <summary>
        /// 播放
        /// 本地：
        /// </summary>
        /// 网络：
        ///注：当切换到另一专辑时IsPlayDirect值会被重置
        /// 3G播放对话框弹出时机：
        /// 1、未弹出过并且在播放当前专辑是否弹窗
        /// 2、已弹出过并且在播放其他专辑时是否弹窗。（令已有弹窗标记isEverShow3GDialog=false）

        private void Play_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // The play button takes the same path as an episode tap but leaves IsPlayDirect false,
            // so a local history record may replace the current episode.
            RecordPlayItem(0);//在线
        }

        #region 记录播放
        private void RecordPlayItem(int kindWay)//0:detail 1:list
        {
            // Without a network a message is shown and the mask from PlayEpisode_Tap is removed;
            // no App field is changed.
            if (!App.CkeckNetWorkIsAvailable())
            {
                MessageBox.Show(PromtMessage.NetworkIsNotVilable);
                DetailMask.Visibility = Visibility.Collapsed;
            }
            else
            {
                // Playback settings reach the player through App static fields, first taken from
                // the current episode.
                networkType = NetworkHelper.GetNetWorkType();

                //恒布相应
                App.CurrentContext.ResType = avm.CurrentAlbum.CurrentPlayEpisode.RReslist.Res_type;

                //平时
                App.InitUrl = avm.CurrentAlbum.CurrentPlayEpisode.EpisodeUrl;

                // Titles over 32 characters are cut to 30 plus '...', e.g. 33 characters become 30
                // and an ellipsis, while 31 or 32 stay whole.
                if (avm.CurrentAlbum.CurrentPlayEpisode.Name.Length > 32)
                {
                    App.VedioTitle = avm.CurrentAlbum.CurrentPlayEpisode.Name.Substring(0, 30) + "...";
                }
                else
                {
                    App.VedioTitle = avm.CurrentAlbum.CurrentPlayEpisode.Name;
                }

                App.TV_ID = avm.CurrentAlbum.CurrentPlayEpisode.Id.ToString();
                App.AlbumID = avm.CurrentAlbum.Id;
                App.CategoryID = avm.CurrentAlbum.CategoryId;

                // Start and end times of 0 or -1 both become 0; any other value is passed on
                // unchanged.
                App.Start_Time = (avm.CurrentAlbum.CurrentPlayEpisode.StartTime != 0 && avm.CurrentAlbum.CurrentPlayEpisode.StartTime != -1) ? avm.CurrentAlbum.CurrentPlayEpisode.StartTime : 0;
                App.End_Time = (avm.CurrentAlbum.CurrentPlayEpisode.EndTime != 0 && avm.CurrentAlbum.CurrentPlayEpisode.EndTime != -1) ? avm.CurrentAlbum.CurrentPlayEpisode.EndTime : 0;
                avm.CurrentPosition = null;
                App.CurrentAlbum = XmlDataPraser.GetAlbumXml(avm.CurrentAlbum);

                // With a local history record and no direct episode tap, the recorded episode
                // overrides the fields just set: url, title, id, start and end time come from the
                // record, and App.CurrentAlbum becomes the record itself.
                if (LocalFileHelper.IsAlbumExists2(avm.CurrentAlbum.Id) && !IsPlayDirect)
                {
                    var xe = LocalFileHelper.GetAlbumInfo2(avm.CurrentAlbum.Id);

                    var indext = Utility.ToInt32(xe.Element("episodes").Element("episode").Element("order").Value);

                    App.InitUrl = xe.Element("episodes").Element("episode").Element("url").Value;
                    App.VedioTitle = xe.Element("episodes").Element("episode").Element("tv_name").Value;
                    App.TV_ID = xe.Element("episodes").Element("episode").Element("tv_id").Value;
                    App.Start_Time = Utility.ToInt32(xe.Element("episodes").Element("episode").Element("start_time").Value);
                    App.End_Time = Utility.ToInt32(xe.Element("episodes").Element("episode").Element("end_time").Value);

                    App.CurrentAlbum = xe;
                    // For categories 2, 3 and 4 a record whose desc equals MsgHistoryDesc counts
                    // as finished; if it was the last episode (order equals EpisodeCount) the
                    // album's current episode is played instead of the record.
                    if (avm.CurrentAlbum.CategoryId == 2 || avm.CurrentAlbum.CategoryId == 3 || avm.CurrentAlbum.CategoryId == 4)
                    {
                        if (xe.Element("episodes").Element("episode").Element("desc").Value == PromtMessage.MsgHistoryDesc
                            && indext == avm.CurrentAlbum.EpisodeCount)
                        {
                            App.InitUrl = avm.CurrentAlbum.CurrentPlayEpisode.EpisodeUrl;
                            if (avm.CurrentAlbum.CurrentPlayEpisode.Name.Length > 32)
                            {
                                App.VedioTitle = avm.CurrentAlbum.CurrentPlayEpisode.Name.Substring(0, 30) + "...";
                            }
                            else
                            {
                                App.VedioTitle = avm.CurrentAlbum.CurrentPlayEpisode.Name;
                            }
                            App.TV_ID = avm.CurrentAlbum.CurrentPlayEpisode.Id.ToString();
                            App.AlbumID = avm.CurrentAlbum.Id;
                            App.CurrentAlbum = XmlDataPraser.GetAlbumXml(avm.CurrentAlbum);
                        }

                        // If the finished episode was not the last, EpisodeCollection is indexed
                        // by the recorded order; with orders counted from 1, as the 第{0}集 labels
                        // show them, finished order 5 selects index 5, the sixth entry.
                        if (xe.Element("episodes").Element("episode").Element("desc").Value == PromtMessage.MsgHistoryDesc
                           && indext != avm.CurrentAlbum.EpisodeCount)
                        {
                            var episode = avm.CurrentAlbum.EpisodeCollection[indext];
                            avm.CurrentAlbum.CurrentPlayEpisode = episode;

                            App.InitUrl = avm.CurrentAlbum.CurrentPlayEpisode.EpisodeUrl;
                            if (avm.CurrentAlbum.CurrentPlayEpisode.Name.Length > 32)
                            {
                                App.VedioTitle = avm.CurrentAlbum.CurrentPlayEpisode.Name.Substring(0, 30) + "...";
                            }
                            else
                            {
                                App.VedioTitle = avm.CurrentAlbum.CurrentPlayEpisode.Name;
                            }
                            App.TV_ID = avm.CurrentAlbum.CurrentPlayEpisode.Id.ToString();
                            App.AlbumID = avm.CurrentAlbum.Id;
                            App.CurrentAlbum = XmlDataPraser.GetAlbumXml(avm.CurrentAlbum);
                        }
                    }
                }

                // Cleared after every play attempt, so the next play button tap consults history
                // again.
                IsPlayDirect = false;

                // Only the two mobile network types lead to a prompt; any other type goes straight
                // to the player.
                if (networkType == "CDMA" || networkType == "GSM")//开关打开--得到通知类型ONE EVER OFT--ONE时检查GSM是否记住
                {
                    string remindType = NetworkCheck.GetRemindType();
                    bool isRemindGSM = NetworkCheck.IsRemindGSM(networkType);

                    // Once and not yet remembered: the question is asked on the first play of this
                    // visit; afterwards later taps go straight to the player even if it was
                    // cancelled, because isEverShow3GDialog stays true.
                    if (remindType == "Once" && !isRemindGSM)
                    {
                        if (isEverShow3GDialog)
                        {
                            this.NavigationService.Navigate(new Uri("/View/Player.xaml", UriKind.RelativeOrAbsolute));
                        }
                        else
                        {
                            if (MessageBox.Show(PromtMessage.GSMCDMA, PromtMessage.GSMCDMAHint, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                            {
                                this.NavigationService.Navigate(new Uri("/View/Player.xaml", UriKind.RelativeOrAbsolute));
                            }
                            DetailMask.Visibility = Visibility.Collapsed;
                            isEverShow3GDialog = true;
                        }
                        App.IsReminded = true;
                    }
                    else if (remindType == "Once")
                    {
                        if (isRemindGSM)
                        {
                            this.NavigationService.Navigate(new Uri("/View/Player.xaml", UriKind.RelativeOrAbsolute));
                        }
                    }
                    else if (remindType == "Never")
                    {
                        this.NavigationService.Navigate(new Uri("/View/Player.xaml", UriKind.RelativeOrAbsolute));
                    }
                    else if (remindType == "EveryTime")
                    {
                        // EveryTime: a confirmed question is not asked again during this visit and
                        // the pivot stays disabled until OnNavigatedTo enables it; a cancel clears
                        // the flag so the next tap asks again.
                        if (isEverShow3GDialog)
                        {
                            this.NavigationService.Navigate(new Uri("/View/Player.xaml", UriKind.RelativeOrAbsolute));
                        }
                        else if (MessageBox.Show(PromtMessage.GSMCDMA, PromtMessage.GSMCDMAHint, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                        {
                            isEverShow3GDialog = true;
                            pivotAlbum.IsHitTestVisible = false;
                            this.NavigationService.Navigate(new Uri("/View/Player.xaml", UriKind.RelativeOrAbsolute));
                        }
                        else
                        {
                            DetailMask.Visibility = Visibility.Collapsed;
                            isEverShow3GDialog = false;
                        }
                    }
                }
                else
                {
                    this.NavigationService.Navigate(new Uri("/View/Player.xaml", UriKind.RelativeOrAbsolute));
                }
            }
        }
        #endregion

        /// <summary>
        /// 播放分集
        /// </summary>
        private void PlayEpisode_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // The mask covers the page while the play request runs; RecordPlayItem removes it on
            // no network or a declined prompt, and OnNavigatedTo removes it on return.
            DetailMask.Visibility = Visibility.Visible;
            try
            {
                // A direct tap plays the tapped episode rather than the one in the history record.
                IsPlayDirect = true;
                if (lbEpisodeList.SelectedItem != null)
                {
                    // Launch tags 15 and 16 set by OnNavigatedTo are kept; every other launch is
                    // tagged 6/0.
                    if (App.VvData.PlayLog_From_Type != "15" && App.VvData.PlayLog_From_Type != "16")
                    {
                        App.VvData.PlayLog_From_Type = "6";
                        App.VvData.PlayLog_From_Sub_Type = "0";
                    }
                    var episode = lbEpisodeList.SelectedItem as SmallEpisode;
                    // The list holds SmallEpisode items, so the full Episode is found by Id;
                    // SingleOrDefault throws on duplicate ids, and the empty catch then ends the
                    // tap.
                    var smallepisode = avm.CurrentAlbum.EpisodeCollection.Where(item => item.Id == episode.Id).SingleOrDefault();
                    avm.CurrentAlbum.CurrentPlayEpisode = smallepisode;

                    RecordPlayItem(1);
                }
                // Clearing the selection lets the next tap on the same episode set SelectedItem
                // afresh.
                lbEpisodeList.SelectedIndex = -1;
            }
            catch
            {

            }
        }

        #region Pin uri methods
        String CreateBackground(String imgurl, String title)
        {

            // Only an image already in the LowProfileImageLoader cache is copied: it is decoded
            // into a 120x160 bitmap, saved as a JPEG at quality 100 under
            // Shared/ShellContent/tiles, the folder tiles may read from isolated storage, and its
            // isostore URI is returned; an uncached image leaves the remote URL as the tile
            // background.
            System.IO.Stream output;
            if (LowProfileImageLoader.IsImageCached(new Uri(imgurl)))
            {
                output = LowProfileImageLoader.LoadCachedImage(new Uri(imgurl));
                WriteableBitmap wb = new WriteableBitmap(120, 160);
                wb.SetSource(output);
                String isoDirectoryPath = "Shared/ShellContent/tiles";
                // The file is named by the album title, so two albums with the same title write to
                // the same file.
                string strFilename = isoDirectoryPath + "/" + title + ".jpg";
                using (IsolatedStorageFile isoFile = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // Create directory if not exist
                    if (!isoFile.DirectoryExists(isoDirectoryPath))
                    {
                        isoFile.CreateDirectory(isoDirectoryPath);
                    }
                    // Open stream
                    using (IsolatedStorageFileStream stream = isoFile.OpenFile(strFilename, System.IO.FileMode.OpenOrCreate))
                    {
                        // Save the image into isostore
                        wb.SaveJpeg(stream, 120, 160, 0, 100);
                    }
                }
                return "IsoStore:/" + strFilename;
            }
            return imgurl;
        }

        private void pinButton_Click(object sender, EventArgs e)
        {
            // Only categories 2 and 4 can be pinned, and only while _IsPintoStart is false.
            if (avm.CurrentAlbum.CategoryId == 2 || avm.CurrentAlbum.CategoryId == 4)
            {
                if (!_IsPintoStart)
                {
                    var title = avm.CurrentAlbum.Title;

                    // The full title names the cached image file; the tile itself shows at most 7
                    // characters plus '...'.
                    var title2 = avm.CurrentAlbum.Title;
                    if (title2.Length > 7)
                    {
                        title2 = title2.Substring(0, 7) + "...";
                    }

                    var albumID = avm.CurrentAlbum.Id.ToString();
                    var imgurl = avm.CurrentAlbum.ImgUrl;
                    var cateID = avm.CurrentAlbum.CategoryId.ToString();

                    // Tiles are found by the end of their navigation URI, e.g. album 123 in
                    // category 2 gives FromDetail=DetailPage123_2, the value OnNavigatedTo later
                    // splits; the leading FromDetail= keeps album 23 from matching a tile for
                    // album 123.
                    string containerDetailString = "FromDetail=DetailPage" + albumID + "_" + cateID;

                    ShellTile PinnedToStart = ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString().EndsWith(containerDetailString));
                    if (PinnedToStart == null)
                    {
                        // A new tile starts with count 0 and a fixed back image; ShellTile.Create
                        // then shows the Start screen with the new tile.
                        StandardTileData TileData = new StandardTileData
                        {
                            BackgroundImage = new Uri(CreateBackground(imgurl, title)),
                            Title = title2,
                            Count = 0,
                            BackTitle = "",
                            BackContent = "",
                            BackBackgroundImage = new Uri("/Resources/pin_icon_173.png", UriKind.Relative)
                        };

                        ShellTile.Create(new Uri("/View/DetailPage.xaml?FromDetail=DetailPage" + albumID + "_" + cateID, UriKind.Relative), TileData);
                    }
                }
            }
        }

        private void CheckPintoStart()
        {
            // The pin button is added enabled when no matching tile exists and disabled when one
            // does; other categories only clear the flag, so they get no pin button from here.
            if (avm.CurrentAlbum.CategoryId == 2 || avm.CurrentAlbum.CategoryId == 4)
            {
                var title = avm.CurrentAlbum.Title;
                var albumID = avm.CurrentAlbum.Id.ToString();
                var imgurl = avm.CurrentAlbum.ImgUrl;
                var cateID = avm.CurrentAlbum.CategoryId.ToString();

                string containerDetailString = "FromDetail=DetailPage" + albumID + "_" + cateID;

                ShellTile PinnedToStart = ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString().EndsWith(containerDetailString));

                if (PinnedToStart == null)//不存
                {
                    SetPinIconOk();
                    _IsPintoStart = false;
                }
                else
                {
                    SetPinIconGray();//已存
                }
            }
            else
            {
                _IsPintoStart = false;
            }
        }
        private void CheckPintoStart2()
        {
            // Same check as CheckPintoStart, but the ids are App.albumIdFromNewHub and
            // App.cateIdFromNewHub compared as strings, since the hub album is still loading.
            if (App.cateIdFromNewHub == "2" || App.cateIdFromNewHub == "4")
            {
                var albumID = App.albumIdFromNewHub;
                var cateID = App.cateIdFromNewHub;

                string containerDetailString = "FromDetail=DetailPage" + albumID + "_" + cateID;

                ShellTile PinnedToStart = ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString().EndsWith(containerDetailString));

                if (PinnedToStart == null)//不存
                {
                    SetPinIconOk();
                    _IsPintoStart = false;
                }
                else
                {
                    SetPinIconGray();//已存
                }
            }
            else
            {
                _IsPintoStart = false;
            }
        }

        /// <summary>
        /// 当app tile 推入时，设置动态磁贴的数字为0
        /// </summary>
        /// <param name="categoryid"></param>
        /// <param name="albumid"></param>
        private void SetTilesCountZero(String categoryid, String albumid)
        {
            // Only categories 2 and 4 can have tiles, so only those are looked up; an update whose
            // StandardTileData sets only Count leaves the tile's other fields as they are.
            if (categoryid == "2" || categoryid == "4")
            {
                string containerDetailString = "FromDetail=DetailPage" + albumid + "_" + categoryid;

                ShellTile PinnedToStart = ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString().EndsWith(containerDetailString));

                if (PinnedToStart != null)
                {
                    StandardTileData NewTileData = new StandardTileData
                    {
                        Count = 0
                    };

                    PinnedToStart.Update(NewTileData);

                }
            }
        }

        private void SetPinIconGray()
        {
            // Inserting at position 0 puts the pin button before the download button, which
            // SetDownButton appends; _IsPintoStart true then makes pinButton_Click do nothing.
            pinButton.IconUri = new Uri("/icons/dordator.nopintostart.png", UriKind.Relative);
            pinButton.Text = "固定到桌面";
            pinButton.IsEnabled = false;
            if (!(ApplicationBar.Buttons.Contains(pinButton)))
            {
                ApplicationBar.Buttons.Insert(0, pinButton);
            }
            _IsPintoStart = true;
        }
        private void SetPinIconOk()
        {
            pinButton.IconUri = new Uri("/icons/dordator.pintostart.png", UriKind.Relative);
            pinButton.Text = "固定到桌面";
            if (!(ApplicationBar.Buttons.Contains(pinButton)))
            {
                ApplicationBar.Buttons.Insert(0, pinButton);
            }
            pinButton.IsEnabled = true;

            // The handler is removed before it is added, so repeated calls leave exactly one Click
            // subscription and one tap creates one tile.
            pinButton.Click -= new EventHandler(pinButton_Click);
            pinButton.Click += new EventHandler(pinButton_Click);
            _IsPintoStart = false;
        }
        #endregion

        #region Download
        private bool IsAlbumInDownload()
        {
            return false;
        }
        /// <summary>
        /// 离线显示问题
        /// </summary>
        ///         
        private void CheckDownload(Album album)
        {
            // Only categories 1, 2, 4 and 6 get a download button from this method; both record
            // lists for the album are handed on together.
            string cateId = album.CategoryId.ToString();
            if (cateId == "1" || cateId == "2" || cateId == "4" || cateId == "6")
            {
                var temp = BackgroundFileHelper.GetAlbumsFromAlbumid(avm.CurrentAlbum.Id);//在线
                var temp2 = BackgroundFileHelper.GetAlbumsFromAlbumid2(avm.CurrentAlbum.Id);//离线

                SetDownButton(album, temp, temp2);
            }
        }
        private void SetDownButton(Album album, IEnumerable<XElement> temp, IEnumerable<XElement> temp2)
        {
            // If either record list exists their counts are added; reaching the album's episode
            // count, e.g. 6 plus 4 records for 10 episodes, shows the button disabled as 已离线,
            // while fewer records leave it enabled.
            if (temp != null || temp2 != null)
            {
                int downlodCount = 0;
                if (temp != null)
                {
                    downlodCount = temp.Count();
                }
                if (temp2 != null)
                {
                    downlodCount += temp2.Count();
                }
                if (downlodCount == album.EpisodeCollection.Count() || downlodCount > album.EpisodeCollection.Count())
                {
                    //已下完
                    downloadButton.IconUri = new Uri("/icons/dordator.nodownload.png", UriKind.Relative);
                    downloadButton.Text = "已离线";
                    if (!(ApplicationBar.Buttons.Contains(downloadButton)))
                    {
                        ApplicationBar.Buttons.Add(downloadButton);
                    }
                    downloadButton.IsEnabled = false;
                }
                else
                {
                    downloadButton.IconUri = new Uri("/icons/dordator.download.png", UriKind.Relative);
                    downloadButton.Text = "离线";
                    if (!(ApplicationBar.Buttons.Contains(downloadButton)))
                    {
                        ApplicationBar.Buttons.Add(downloadButton);
                    }
                    downloadButton.IsEnabled = true;

                    // Remove-then-add keeps a single Click handler however often the button is set
                    // up.
                    downloadButton.Click -= new EventHandler(downloadButton_Click);
                    downloadButton.Click += new EventHandler(downloadButton_Click);
                }
            }
            //检查是否付费无法下载\是否在下载队列\本地无法下载s
            else if (album.Download == 0 || IsAlbumInDownload())
            {
                // With no records at all, album.Download equal to 0 gives a disabled 无法离线 button;
                // other values fall to the enabled case below.
                downloadButton.IconUri = new Uri("/icons/dordator.nodownload.png", UriKind.Relative);
                downloadButton.Text = "无法离线";
                if (!(ApplicationBar.Buttons.Contains(downloadButton)))
                {
                    ApplicationBar.Buttons.Add(downloadButton);
                }
                downloadButton.IsEnabled = false;

            }
            else//应能下载
            {
                downloadButton.IconUri = new Uri("/icons/dordator.download.png", UriKind.Relative);
                downloadButton.Text = "离线";
                if (!(ApplicationBar.Buttons.Contains(downloadButton)))
                {
                    ApplicationBar.Buttons.Add(downloadButton);
                }
                downloadButton.IsEnabled = true;
                downloadButton.Click -= new EventHandler(downloadButton_Click);
                downloadButton.Click += new EventHandler(downloadButton_Click);
            }
        }
        /// <summary>
        /// 下载当前集
        /// </summary>
        private void downloadButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Two pivot items means the episode list was kept, so there is more than one
                // episode and they are chosen on PrepareDownloadPage; with one item the current
                // episode is downloaded here.
                if (pivotAlbum.Items.Count == 2)
                {
                    if (BackgroundFileHelper.CheckBeforeDownload())
                    {
                        this.NavigationService.Navigate(new Uri("/View/PrepareDownloadPage.xaml", UriKind.RelativeOrAbsolute));
                    }
                }
                else
                {
                    if (BackgroundFileHelper.CheckBeforeDownload2(1))
                    {
                        // The new request is refused with a toast when five or more transfer
                        // requests already exist, so this path never adds a sixth.
                        if (BackgroundTransferService.Requests.Count() >= 5)
                        {
                            new ToastPrompt()
                            {
                                Title = PromtMessage.tooManyTask,
                                ImageSource = new BitmapImage(new Uri("..\\ApplicationIcon.png", UriKind.RelativeOrAbsolute))
                            }.Show();
                        }
                        else
                        {
                            // The button is disabled before the URL lookup starts, so a second tap
                            // cannot queue the episode twice; both failure paths of DownloadVideo
                            // call CheckDownload to set it up again.
                            downloadButton.IsEnabled = false;
                            downloadButton.IconUri = new Uri("/icons/dordator.nodownload.png", UriKind.Relative);
                            downloadButton.Text = "已经离线";

                            DownloadVideo(avm.CurrentAlbum.CurrentPlayEpisode);//离线当前当前集

                        }
                    }
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// 下载视频
        /// </summary>
        /// <param name="dm"></param>
        private void DownloadVideo(Episode dm)
        {
            // A download record is written before the transfer exists; both failure paths remove
            // it through DeleteBeforeDownload with the episode id.
            App.CurrentAlbum = XmlDataPraser.GetAlbumXml(avm.CurrentAlbum);
            //1.向文件写下载记录   
            BackgroundFileHelper.DownloadAdd(App.CurrentAlbum);

            //2.创建目录（如果不存在需要）  
            IsolatedStorageFile fileStorage = IsolatedStorageFile.GetUserStoreForApplication();
            // Background transfers save under /shared/transfers, so the folder is created if
            // absent; the store is disposed in finally even when the check throws.
            try
            {
                if (!fileStorage.DirectoryExists("/shared/transfers"))
                {
                    fileStorage.CreateDirectory("/shared/transfers");
                }
            }
            finally
            {
                if (fileStorage != null)
                {
                    fileStorage.Dispose();
                }
            }

            //3.后台下载
            if (getVideoUrl == null)
            {
                getVideoUrl = new GetVideoUrl();
            }
            // The episode URL is resolved asynchronously into the address to fetch; the transfer
            // is built in the callback.
            getVideoUrl.GetUrl(dm.EpisodeUrl, (url, cdnInfo, isOversea, exception) =>
            {
                if (exception != null)
                {
                    // The lookup failed: the record written above is dropped, the button set
                    // again from the records, and the user told.
                    BackgroundFileHelper.DeleteBeforeDownload(dm.Id);
                    CheckDownload(avm.CurrentAlbum);
                    MessageBox.Show(PromtMessage.NetworkDataError);
                    return;
                }
                Uri transferUri = new Uri(Uri.EscapeUriString(url), UriKind.RelativeOrAbsolute);
                BackgroundTransferRequest transferRequest = new BackgroundTransferRequest(transferUri);
                transferRequest.Method = "GET";
                // The file is named by episode id with the extension of the resolved URL, e.g.
                // .../a/video.mp4?k=1 gives video.mp4, then mp4, so episode 42 saves to
                // shared/transfers/42.mp4.
                var name2 = url.Substring(url.LastIndexOf("/") + 1).Split('?').First();
                var extendsName = name2.Split('.').Last();

                string name = dm.Id + "." + extendsName;
                Uri transferLocation = new Uri("shared/transfers/" + name, UriKind.RelativeOrAbsolute);

                transferRequest.DownloadLocation = transferLocation;
                transferRequest.Tag = dm.Name.ToString() + "_" + avm.CurrentAlbum.ImgUrl;
                // TransferPreferences.None lets the platform run the transfer only over Wi-Fi
                // while on external power.
                transferRequest.TransferPreferences = TransferPreferences.None;
                try
                {
                    BackgroundTransferService.Add(transferRequest);
                    BackgroundFileHelper.WriteDownloadTimes();
                    new ToastPrompt()
                    {
                        Title = PromtMessage.SuccessDownloadMsg,
                        ImageSource = new BitmapImage(new Uri("..\\ApplicationIcon.png", UriKind.RelativeOrAbsolute))
                    }.Show();

                }
                catch (InvalidOperationException ex)
                {
                    // Only InvalidOperationException from Add is reported; the success toast
                    // appears only after a successful add. The record of the refused download is
                    // dropped and the button set again from the records.
                    BackgroundFileHelper.DeleteBeforeDownload(dm.Id);
                    CheckDownload(avm.CurrentAlbum);
                    MessageBox.Show(ex.Message);
                }
            });
        }

        #endregion

        private void pivotAlbum_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void GotoPageFromShellTile()
        {
            // Setting App.isFromShellTile makes OnBackKeyPress send Back to the main page.
            App.isFromShellTile = true;
            if (App.CkeckNetWorkIsAvailable())
            {
                Loading();
                // The request appends album_id and version to the iface3 base built by UrlHelper
                // with the device id.
                var albumInfoUri = new Uri(UrlHelper.MakeSimpleRequestUrl("iface3", App.CurrentContext.Did) + "&album_id=" + App.albumIdFromShellTile + "&version=" + App.Version, UriKind.Absolute);
                CommonDataService.GetAlbumInfo(albumInfoUri,
                    (album, smallAlbum, exception) =>
                    {
                        // A returned album goes through the same steps as ordinary navigation,
                        // then the loading state ends; a null album opens the main page.
                        if (album != null)
                        {
                            avm.SmallCurrentAlbum = smallAlbum;
                            InitCurrentAlbum(album);
                            avm.DetailData = album.SmallEpisodeCollection;
                            avm.FetchMoreDataCommandAlbums.Execute(null);
                            GoAndCheckAlbumExist(Utility.ToInt32(App.albumIdFromShellTile), Utility.ToInt32(App.cateIdFromShellTile));//移动至gotoPage
                            // Category 4 albums whose EpisodeCount is not 1 show the episode-count
                            // panel.
                            if (smallAlbum.CategoryId == 4 && smallAlbum.EpisodeCount != 1)
                            {
                                EpisodeCountPanle.Visibility = Visibility.Visible;
                            }
                            CloseLoading();
                        }
                        else
                        {
                            this.NavigationService.Navigate(new Uri("/../MainPage.xaml", UriKind.RelativeOrAbsolute));
                        }
                    });

            }
            else
            {
                // Without a network the error grid offers going back, retrying and opening offline
                // videos.
                ShowDataErrDialog();
            }
        }

        private void GotoPageFromNewHub()
        {
            // Unlike the tile route, this one leaves App.isFromShellTile unchanged, so Back
            // behaves normally.
            if (App.CkeckNetWorkIsAvailable())
            {
                Loading();
                var albumInfoUri = new Uri(UrlHelper.MakeSimpleRequestUrl("iface3", App.CurrentContext.Did) + "&album_id=" + App.albumIdFromNewHub + "&version=" + App.Version, UriKind.Absolute);
                CommonDataService.GetAlbumInfo(albumInfoUri,
                    (album, smallAlbum, exception) =>
                    {
                        if (album != null)
                        {
                            avm.SmallCurrentAlbum = smallAlbum;
                            InitCurrentAlbum(album);
                            avm.DetailData = album.SmallEpisodeCollection;
                            avm.FetchMoreDataCommandAlbums.Execute(null);
                            GoAndCheckAlbumExist(Utility.ToInt32(App.albumIdFromNewHub), Utility.ToInt32(App.cateIdFromNewHub));//移动至gotoPage
                            // Panels are shown by category: episode count for 3, 4 and 9 when
                            // EpisodeCount is not 1, guests for 6 and cast for 7 when MainActors
                            // is not empty, director for 7 when Director is not empty.
                            if (smallAlbum.CategoryId == 4 && smallAlbum.EpisodeCount != 1)
                            {
                                EpisodeCountPanle.Visibility = Visibility.Visible;
                            }
                            if (smallAlbum.CategoryId == 3 && smallAlbum.EpisodeCount != 1)
                            {
                                EpisodeCountPanle.Visibility = Visibility.Visible;
                            }
                            if (smallAlbum.CategoryId == 9 && smallAlbum.EpisodeCount != 1)
                            {
                                EpisodeCountPanle.Visibility = Visibility.Visible;
                            }
                            if (smallAlbum.CategoryId == 6 && album.MainActors != "")
                            {
                                GuestPanel.Visibility = Visibility.Visible;
                            }
                            if (smallAlbum.CategoryId == 7 && album.MainActors != "")
                            {
                                mMainActorsPanel.Visibility = Visibility.Visible;
                            }

                            if (smallAlbum.CategoryId == 7 && album.Director != "")
                            {
                                zDirectorPanel.Visibility = Visibility.Visible;
                            }

                            CloseLoading();
                        }
                        else if (this.NavigationService.CanGoBack)
                        {
                            // A failed load returns to the previous page when there is one.
                            this.NavigationService.GoBack();
                        }
                        else
                        {
                            // A hub launch has no page behind it: the main page opens instead.
                            this.NavigationService.Navigate(new Uri("/../MainPage.xaml", UriKind.RelativeOrAbsolute));
                        }
                    });
            }
            else
            {
                ShowDataErrDialog();
            }
        }
        private void ShowDataErrDialog()
        {
            DataErrGrid.Visibility = Visibility.Visible;
        }

        private void HideDataErrDialog()
        {
            DataErrGrid.Visibility = Visibility.Collapsed;
        }

        private void DataErrGrid_OK_Click(object sender, RoutedEventArgs e)
        {
            // With a back stack the page goes back and removes the newest back entry; without one
            // the main page opens.
            if (NavigationService.BackStack.Count() > 0)
            {
                this.NavigationService.GoBack();
                NavigationService.RemoveBackEntry(); //移除返回栈
            }
            else
            {
                this.NavigationService.Navigate(new Uri("/../MainPage.xaml", UriKind.RelativeOrAbsolute));
            }
        }
        private void DataErrGrid_Refresh_Click(object sender, RoutedEventArgs e)
        {
            HideDataErrDialog();
            // Refresh retries the request the page was launched with: the hub album or the tile album.
            if (NavigationContext.QueryString.ContainsKey("FromNewHub"))
            {
                GotoPageFromNewHub();
            }
            else
            {
                GotoPageFromShellTile();
            }
        }

        private void Loading()
        {
            // The application bar is hidden while the album loads, so its pin, download and share
            // buttons cannot act on a half-filled view model.
            loadProgressBar.IsShowText = Visibility.Visible;
            loadProgressBar.IsOnProgress = true;
            ApplicationBar.IsVisible = false;
        }

        private void CloseLoading()
        {
            // Reverses Loading and also collapses the progress bar itself.
            loadProgressBar.IsShowText = Visibility.Collapsed;
            loadProgressBar.IsOnProgress = false;
            loadProgressBar.Visibility = Visibility.Collapsed;
            ApplicationBar.IsVisible = true;
        }

        #region 分享页面

        private void WeiBoFX_Click(object sender, EventArgs e)
        {
            // Sharing needs a network; the current episode id is kept in App.tvIdForShare for the
            // share page.
            App.NetWorkType = NetworkHelper.GetNetWorkType();
            if (App.NetWorkType != "NONET")
            {
                App.tvIdForShare = avm.CurrentAlbum.CurrentPlayEpisode.Id.ToString();
                // A stored token and user id plus a stored app key and secret open Share.xaml
                // directly, with key, secret and title in the query; without a token the key and
                // secret are first fetched from the share configuration service.
                if (IsolatedStorageSettings.ApplicationSettings.Contains(AccessToken) && IsolatedStorageSettings.ApplicationSettings.Contains(uID))
                {
                    if (IsolatedStorageSettings.ApplicationSettings.Contains(AppKey) && IsolatedStorageSettings.ApplicationSettings.Contains(AppSecret))
                    {
                        App.AccessToken = IsolatedStorageSettings.ApplicationSettings[AccessToken] as string;
                        App.uID = IsolatedStorageSettings.ApplicationSettings[uID] as string;
                        SdkData.AppKey = IsolatedStorageSettings.ApplicationSettings[AppKey] as string;
                        SdkData.AppSecret = IsolatedStorageSettings.ApplicationSettings[AppSecret] as string;
                        this.NavigationService.Navigate(new Uri("/View/Share.xaml?AppKey=" + SdkData.AppKey + "&AppSecret=" + SdkData.AppSecret + "&Title=" + avm.CurrentAlbum.Title, UriKind.RelativeOrAbsolute));
                    }
                }
                else
                {
                    #region 取weiboappkey

                    var requestUri = UrlHelper.MakeShareConfigUrl(App.CurrentContext.Did);

                    HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(requestUri);
                    request.ContentType = "application/x-www-form-urlencoded";
                    request.Method = "POST";
                    // The response arrives off the UI thread in ResponseCallbackForAppkey.
                    request.BeginGetResponse(new AsyncCallback(ResponseCallbackForAppkey), request);
                    #endregion
                }
            }
            else
            {
                MessageBox.Show(PromtMessage.NetworkIsNotVilable);
            }
        }

        private void ResponseCallbackForAppkey(IAsyncResult result)
        {
            try
            {
                // Non-empty app_key and sercret values replace the stored ones, and settings are
                // saved only in the secret branch; the SDK callbacks are set before the
                // authorization page opens so VerifyBack and cancleEvent receive its outcome. Any
                // failure, an absent element included, ends silently.
                HttpWebRequest request = (HttpWebRequest)result.AsyncState;
                WebResponse response = request.EndGetResponse(result);
                using (Stream streamResult = response.GetResponseStream())
                {
                    XmlReader reader = XmlReader.Create(streamResult);
                    XDocument xdoc = XDocument.Load(reader);
                    if (XmlDataPraser.GetHeaderNode(xdoc).Element("respcode").Value == ResponseCode.Success)
                    {
                        if (XmlDataPraser.GetResultNode(xdoc).Element("sina").Element("app_key").Value != "")
                        {
                            SdkData.AppKey = XmlDataPraser.GetResultNode(xdoc).Element("sina").Element("app_key").Value;
                            IsolatedStorageSettings.ApplicationSettings[AppKey] = SdkData.AppKey;
                        }                       

                        if (XmlDataPraser.GetResultNode(xdoc).Element("sina").Element("sercret").Value != "")
                        {
                            SdkData.AppSecret = XmlDataPraser.GetResultNode(xdoc).Element("sina").Element("sercret").Value;
                            IsolatedStorageSettings.ApplicationSettings[AppSecret] = SdkData.AppSecret;
                            IsolatedStorageSettings.ApplicationSettings.Save();
                        }

                        SdkData.RedirectUri = "http://app.videoservice.example/";
                        PageViews.AuthenticationView.OAuth2VerifyCompleted = new OAuth2LoginBack((isSucess, errCode, response2) => { VerifyBack(isSucess, errCode, response2); });
                        PageViews.AuthenticationView.OBrowserCancelled = new EventHandler(cancleEvent);
                        Deployment.Current.Dispatcher.BeginInvoke(() => { this.NavigationService.Navigate(new Uri("/WeiboSdk;component/PageViews/AuthenticationView.xaml", UriKind.Relative)); });
                    }
                }
            }
            catch
            {
            }
        }

        private void MessageFX_Click(object sender, EventArgs e)
        {
            // SMS sharing needs no network check; the body is PromtMessage.FXMessage filled with
            // the album title.
            SmsComposeTask smsTask = new SmsComposeTask();
            smsTask.Body = string.Format(PromtMessage.FXMessage, avm.CurrentAlbum.Title);
            smsTask.Show();
        }

        private void EmailFX_Click(object sender, EventArgs e)
        {
            App.NetWorkType = NetworkHelper.GetNetWorkType();
            if (App.NetWorkType != "NONET")
            {
                // The request for the album's web link is sent as POST and answered in
                // ResponseCallbackS; the hub and tile ids serve as alternatives to the current
                // album id.
                string requestUri = "";
                if (avm.CurrentAlbum.Id.ToString() != "")
                {
                    requestUri = UrlHelper.MakeIface17Url(App.CurrentContext.Did, avm.CurrentAlbum.Id.ToString(), App.NetWorkType);
                }
                else if (App.albumIdFromNewHub != "")
                {
                    requestUri = UrlHelper.MakeIface17Url(App.CurrentContext.Did, App.albumIdFromNewHub, App.NetWorkType);
                }
                else if (App.albumIdFromShellTile != "")
                {
                    requestUri = UrlHelper.MakeIface17Url(App.CurrentContext.Did, App.albumIdFromShellTile, App.NetWorkType);
                }

                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(requestUri);
                request.ContentType = "application/x-www-form-urlencoded";
                request.Method = "POST";
                request.BeginGetResponse(new AsyncCallback(ResponseCallbackS), request);
            }
            else
            {
                MessageBox.Show(PromtMessage.NetworkIsNotVilable);
            }
        }

        private void ResponseCallbackS(IAsyncResult result)
        {
            try
            {
                // A success code with web_url fills the link; any other parsed response still
                // opens a mail with an empty link. The compose task is shown through the
                // dispatcher because the callback runs off the UI thread, and a parse failure
                // shows nothing.
                HttpWebRequest request = (HttpWebRequest)result.AsyncState;
                WebResponse response = request.EndGetResponse(result);
                using (Stream streamResult = response.GetResponseStream())
                {
                    XmlReader reader = XmlReader.Create(streamResult);
                    XDocument xdoc = XDocument.Load(reader);
                    if (XmlDataPraser.GetHeaderNode(xdoc).Element("respcode").Value == ResponseCode.Success)
                    {
                        if (XmlDataPraser.GetResultNode(xdoc).Element("video").Element("web_url").Value != null)
                        {
                            string aWeb_url = XmlDataPraser.GetResultNode(xdoc).Element("video").Element("web_url").Value;
                            EmailComposeTask emailComposeTask = new EmailComposeTask();
                            emailComposeTask.Subject = "分享";
                            emailComposeTask.Body = string.Format(PromtMessage.FXEmail, avm.CurrentAlbum.Title, aWeb_url);//相关&url;
                            Deployment.Current.Dispatcher.BeginInvoke(() => emailComposeTask.Show());
                        }
                        else
                        {
                            EmailComposeTask emailComposeTask = new EmailComposeTask();
                            emailComposeTask.Subject = "分享";
                            emailComposeTask.Body = string.Format(PromtMessage.FXEmail, avm.CurrentAlbum.Title, "");//相关&url;
                            Deployment.Current.Dispatcher.BeginInvoke(() => emailComposeTask.Show());
                        }
                    }
                    else
                    {
                        EmailComposeTask emailComposeTask = new EmailComposeTask();
                        emailComposeTask.Subject = "分享";
                        emailComposeTask.Body = string.Format(PromtMessage.FXEmail, avm.CurrentAlbum.Title, "");//相关&url;
                        Deployment.Current.Dispatcher.BeginInvoke(() => emailComposeTask.Show());
                    }
                }
            }
            catch
            {
            }
        }

        private void VerifyBack(bool isSucess, SdkAuthError errCode, SdkAuth2Res response)
        {
            // Called by the authorization page. On success the returned token and user id are
            // saved and copied to App, then Share.xaml opens with the same query as WeiBoFX_Click;
            // other outcomes show a message by error kind, always through the dispatcher.
            if (errCode.errCode == SdkErrCode.Success)
            {
                App.isRemove = true;
                if (response != null)
                {
                    IsolatedStorageSettings.ApplicationSettings[AccessToken] = response.accesssToken;
                    IsolatedStorageSettings.ApplicationSettings[uID] = response.uID;
                    IsolatedStorageSettings.ApplicationSettings.Save();
                    App.AccessToken = response.accesssToken;
                    App.uID = response.uID;
                }
                Deployment.Current.Dispatcher.BeginInvoke(() => { this.NavigationService.Navigate(new Uri("/View/Share.xaml?AppKey=" + SdkData.AppKey + "&AppSecret=" + SdkData.AppSecret + "&Title=" + avm.CurrentAlbum.Title, UriKind.RelativeOrAbsolute)); });
            }
            else if (errCode.errCode == SdkErrCode.AuthFail)
            {
                Deployment.Current.Dispatcher.BeginInvoke(() => { MessageBox.Show("检查网络"); });
            }
            else if (errCode.errCode == SdkErrCode.ServerError)
            {
                Deployment.Current.Dispatcher.BeginInvoke(() => { MessageBox.Show("服务器返回错误，错误代码:" + errCode.specificCode); });
            }
            else
            {
                Deployment.Current.Dispatcher.BeginInvoke(() => { MessageBox.Show("Other Err!"); });
            }
        }
        private void cancleEvent(object sender, EventArgs e)
        {
            // Cancelling the authorization browser returns from its page.
            this.NavigationService.GoBack();
        }

        #endregion

        private void DataErrGrid_Offline_Click(object sender, RoutedEventArgs e)
        {
            // The error grid's offline choice opens OfflineDownloadPage.
            this.NavigationService.Navigate(new Uri("/View/OfflineDownloadPage.xaml", UriKind.RelativeOrAbsolute));
        }

        private void HideNoNetGridDialog()
        {
            NoNetGrid.Visibility = Visibility.Collapsed;
        }

        private void NoNetGrid_Quit_Click(object sender, RoutedEventArgs e)
        {
            // The grid is hidden before QuitException is thrown out of the handler.
            HideNoNetGridDialog();
            throw new QuitException();
        }

        private void NoNetGrid_Offline_Click(object sender, RoutedEventArgs e)
        {
            HideNoNetGridDialog();
            this.NavigationService.Navigate(new Uri("/View/OfflineDownloadPage.xaml", UriKind.RelativeOrAbsolute));
        }
    }
}
