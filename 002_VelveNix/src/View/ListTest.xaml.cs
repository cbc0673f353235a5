/*
 * Shows one channel's albums in a three-tab Pivot whose lists are New, Hot and Good, all backed by
 * the AlbumCollectionViewModel kept in application resources. OnNavigatedTo takes one of three
 * paths: it restores the saved channel and tab on a back navigation when App.isFromStone is set,
 * it builds the channel from a pinned tile's FromChannel query value, or it clears the lists on a
 * fresh visit. OnNavigatedFrom writes the channel and tab index to both
 * PhoneApplicationService.State and IsolatedStorageSettings for that restore. A tab change passes
 * a per-tab code to CheckPintoStart and, when the tab's list is empty, loads its first page online
 * or shows the error panel offline. For channels 2 and 4, long-pressing an album can pin it to
 * Start as a tile whose image is saved to isolated storage.
 */
using System;
using System.IO.IsolatedStorage;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using VelveNix.ViewModel;
using VelveNix.DataService;
using VelveNix.Model;
using Microsoft.Phone.Shell;
using System.Windows.Resources;
using System.IO;
using Microsoft.Phone.Tasks;
using Newtonsoft.Json;
using VelveNix.Library.Helper;
using System.Security.Cryptography;
using System.Windows.Media.Imaging;
using VelveNix.Library.Controls;
using Microsoft.Phone.Info;



namespace VelveNix.View
{
    public partial class ListTest : PhoneApplicationPage
    {
        /// <summary>
        /// Every page that reads the same resource key gets this same instance, so clearing its
        /// lists here also empties what other pages bound to it show.
        /// </summary>
        private AlbumCollectionViewModel _albumCollectionVM; 
        /// <summary>
        /// One of two stores for page state. OnNavigatedFrom writes each value here and then copies
        /// it into the settings below.
        /// </summary>
        Microsoft.Phone.Shell.PhoneApplicationService phoneAppServeice = Microsoft.Phone.Shell.PhoneApplicationService.Current;
        /// <summary>
        /// Keys "currentchannel" and "selectedListid" are written in OnNavigatedFrom and read back
        /// in OnNavigatedTo. These settings last after the app closes, unlike the service State.
        /// </summary>
        private IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
        public ListTest()
        {
            InitializeComponent();
            LayoutRoot.Visibility = Visibility.Visible;
            // The view model is looked up only when App.AppXmlData exists; otherwise OnNavigatedTo
            // looks it up again before first use.
            if (App.AppXmlData != null)
            {
                _albumCollectionVM = Application.Current.Resources["AlbumCollectionViewModelDataSource"] as AlbumCollectionViewModel;
            }
        }
        /// <summary>
        /// 获取键盘焦点
        /// </summary>
        /// <param name="e"></param>
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
        }
        /// <summary>
        /// 页面之间点击切换
        /// </summary>
        /// <param name="e"></param>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Stays -1 unless the saved pivot index is restored below. It is later used as the
            // fallback tab when App.SelectedId is not set, and only if it was restored.
            int pageId = -1;
            if (_albumCollectionVM == null)
            {
                _albumCollectionVM = Application.Current.Resources["AlbumCollectionViewModelDataSource"] as AlbumCollectionViewModel;
            }
            //页面按钮返回
            if (e.NavigationMode == NavigationMode.Back && App.isFromStone)
            {
                //先恢复数据：1、请求下来的数据对象下 2、Pivot切换的状态
                App.LoadState();
                // The Channel saved by OnNavigatedFrom is read back. If TryGetValue yields null,
                // the current channel is left in place.
                if (settings.Contains("currentchannel"))
                {
                    Channel tem = new Channel();
                    settings.TryGetValue<Channel>("currentchannel", out tem);
                    if (tem != null)
                    {
                        _albumCollectionVM.CurrentChannelCategory = tem;
                    }
                }
                //作用：当是栈底返回的时候，重新返回PivotIndex之前的索引
                if (settings.Contains("selectedListid"))
                {
                    // The saved tab is applied at once and also kept in pageId, so the later
                    // SelectedIndex step can fall back to it.
                    settings.TryGetValue<int>("selectedListid", out pageId);
                    pivotSortTypes.SelectedIndex = pageId;
                }
            }
            //磁贴 当不为空，说明是从磁贴 用户加载的页面
            if (NavigationContext.QueryString.ContainsKey("FromChannel"))
            {
                //记录
                if (App.CkeckNetWorkIsAvailable())
                {
                    App.isFromListShellTile = true;
                    string fromChannelValue = NavigationContext.QueryString["FromChannel"];
                    // Everything after the first seven characters is parsed as the channel id. For
                    // example, "Channel4" gives Substring(7) = "4", so the id is 4.
                    App.channelIdFromShellTile = Utility.ToInt32(fromChannelValue.Substring(7));
                    // The callback is empty, so the version result and any error are dropped; only
                    // the request itself is made.
                    CommonDataService.GetApplicationVersionInfo(new Uri(UrlHelper.MakeInitAppUrl(App.NetWorkType)),
              (appVersion, exception) =>
              {
              }

              );
                    // The default tab when App.SelectedId has not been set, 0 being the New list.
                    int selectSource = 0;
                    if (_albumCollectionVM == null)
                    {
                        _albumCollectionVM = Application.Current.Resources["AlbumCollectionViewModelDataSource"] as AlbumCollectionViewModel;
                    }

                    App.LoadState();
                    //播放日志
                    App.VvData.PlayLog_From_Type = "16";
                    App.VvData.PlayLog_From_Sub_Type = "2";
                    // A Channel is built only when nothing was restored. ChannelIdConvertName
                    // gives its name, and an id it does not know gets an empty name.
                    if (_albumCollectionVM.CurrentChannelCategory == null)
                    {
                        Channel channel = new Channel();
                        channel.Id = Utility.ToInt32(fromChannelValue.Substring(7));
                        channel.Name = ChannelIdConvertName(channel.Id);
                        _albumCollectionVM.CurrentChannelCategory = channel;
                    }
                    // Checking for three items keeps the removal to once per Pivot, even when the
                    // page is shown again.
                    if (_albumCollectionVM.CurrentChannelCategory.Id == 7 && pivotSortTypes.Items.Count == 3)
                    {
                        //娱乐暂时没接口，所以磁贴进来的时候，先删掉Pivot的第三项
                        pivotSortTypes.Items.RemoveAt(2);
                    }
                    if (_albumCollectionVM.CurrentChannelCategory != null)
                    {
                        // App.SelectedId is set by ToDetailPage_Tap, so returning from a detail
                        // page reopens the tab the album came from.
                        if (App.SelectedId > -1)
                        {
                            pivotSortTypes.SelectedIndex = App.SelectedId;
                        }
                        else
                        {
                            pivotSortTypes.SelectedIndex = selectSource;
                        }
                    }
                }

                else
                {
                    // The no-network panel appears only on a fresh navigation, not when coming
                    // back to the page.
                    if (e.NavigationMode == NavigationMode.New)
                    {
                        NoNetGrid.Visibility = Visibility.Visible;
                    }
                }
            }
            else
            {
                //加载页面生成的时候，先清除页面所有的值
                if (e.NavigationMode == NavigationMode.New)
                {

                    // Each list is null-checked because it may not have been created yet; clearing
                    // empties the shared view model's lists.
                    if (_albumCollectionVM.AlbumsHot != null)
                        _albumCollectionVM.AlbumsHot.Clear();

                    if (_albumCollectionVM.AlbumsGood != null)
                        _albumCollectionVM.AlbumsGood.Clear();

                    if (_albumCollectionVM.AlbumsNew != null)
                        _albumCollectionVM.AlbumsNew.Clear();
                }
                try
                {
                    //播放日志
                    if (App.VvData.PlayLog_From_Type != "15")
                    {
                        App.VvData.PlayLog_From_Type = "3";   //未知1,搜索17,历史20,为下载21 ，消息中心12 ，8即时聊天，磁贴16
                        App.VvData.PlayLog_From_Sub_Type = "0";
                        // The category id in the play log is the current channel's id. This is
                        // skipped when the source type is already "15".
                        App.VvData.PlayLog_Category_ID = _albumCollectionVM.CurrentChannelCategory.Id.ToString();
                    }
                    //页面返回时直接加载
                    if (e.NavigationMode == NavigationMode.Back)
                    {
                        // On a back navigation the visible tab has not changed, so this repeats
                        // the tab-to-code mapping of pivotSortTypes_SelectionChanged for the tab
                        // already showing.
                        int currentIndex = -1;
                        currentIndex = pivotSortTypes.SelectedIndex;
                        if (currentIndex == 0)
                        {
                            _albumCollectionVM.CheckPintoStart(5);
                        }
                        else if (currentIndex == 1)
                        {
                            _albumCollectionVM.CheckPintoStart(0);
                        }
                        else if (currentIndex == 2)
                        {
                            _albumCollectionVM.CheckPintoStart(4);
                        }
                    }
                    //频道为娱乐时，删除作品资讯
                    if (_albumCollectionVM.CurrentChannelCategory.Id == 7 && pivotSortTypes.Items.Count == 3)
                    {
                        // The same removal as on the tile path, for when the page is opened
                        // normally on channel 7.
                        pivotSortTypes.Items.RemoveAt(2);
                    }

                    if (_albumCollectionVM.CurrentChannelCategory != null)
                    {
                        // App.SelectedId comes first. pageId is used only when it was restored
                        // from settings earlier in this call.
                        if (App.SelectedId > -1)
                        {
                            pivotSortTypes.SelectedIndex = App.SelectedId;
                        }
                        else if (pageId > -1)
                        {
                            pivotSortTypes.SelectedIndex = pageId;
                        }
                        // The shared AlbumViewModel's current album, its playing episode and the
                        // small album are cleared, so no earlier selection is left in it when the
                        // list shows again.
                        AlbumViewModel albumViewModel = Application.Current.Resources["AlbumViewModelDataSource"] as AlbumViewModel;
                        if (albumViewModel.CurrentAlbum != null)
                        {
                            if (albumViewModel.CurrentAlbum.CurrentPlayEpisode != null)
                            {
                                albumViewModel.CurrentAlbum.CurrentPlayEpisode = null;
                            }
                            albumViewModel.CurrentAlbum = null;
                        }
                        albumViewModel.SmallCurrentAlbum = null;
                        albumViewModel = null;
                    }

                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// 页面离开前的数据存储
        /// </summary>
        /// <param name="e"></param>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // Each value is written to the service State first and then copied into settings under
            // the same key, the key OnNavigatedTo reads.
            if (_albumCollectionVM.CurrentChannelCategory != null)
            {
                phoneAppServeice.State["currentchannel"] = _albumCollectionVM.CurrentChannelCategory;
                settings["currentchannel"] = phoneAppServeice.State["currentchannel"];
            }
            // An index of -1 means no tab is selected; it is not saved, so the last saved index
            // stays.
            if (pivotSortTypes.SelectedIndex != -1)
            {
                phoneAppServeice.State["selectedListid"] = pivotSortTypes.SelectedIndex;
                settings["selectedListid"] = phoneAppServeice.State["selectedListid"];
            }
            // App.SaveState runs after both keys are written.
            App.SaveState();
            //让回退键从此处的回退按钮失效
            App.isFromStone = false;
        }

        /// <summary>
        /// 返回键处理
        /// </summary>
        /// <param name="e"></param>
        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            // Only when the page was opened from a tile does the back key request MainPage, in place
            // of the key's own back navigation, which would leave the app.
            if (App.isFromListShellTile)
            {
                // Cancelling stops the default back navigation before MainPage is requested.
                e.Cancel = true;
                this.NavigationService.Navigate(new Uri("/../MainPage.xaml", UriKind.RelativeOrAbsolute));
            }
        }


        #region Pivot切换
        /// <summary>
        /// 数据表状态切换展示
        /// </summary>
        /// <param name="sender">发送对象</param>
        /// <param name="e">选择表改变事件</param>
        private void pivotSortTypes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Each tab maps to a CheckPintoStart code: tab 0 (New) gives 5, tab 1 (Hot) gives 0,
            // and tab 2 (Good) gives 4. Any other index calls nothing.
            int selectIndex = -1;
            selectIndex = (sender as Pivot).SelectedIndex;

            if (selectIndex == 0)
            {
                _albumCollectionVM.CheckPintoStart(5);
            }
            else if (selectIndex == 1)
            {
                _albumCollectionVM.CheckPintoStart(0);
            }
            else if (selectIndex == 2)
            {
                _albumCollectionVM.CheckPintoStart(4);
            }

            try
            {
                if (App.CkeckNetWorkIsAvailable())
                {
                    if (selectIndex == 0)
                    {
                        if (_albumCollectionVM.AlbumsNew == null || _albumCollectionVM.AlbumsNew.Count == 0)
                        {
                            // With a network, an empty tab sets IsShow and loads its first page.
                            // Without one, an empty tab shows the error panel, but only once
                            // App.AppXmlData exists.
                            _albumCollectionVM.IsShow = true;
                            // The command runs with a null parameter. The list stays empty until
                            // the view model fills it, so a quick switch back to this tab can
                            // start the load again.
                            _albumCollectionVM.FetchMoreDataCommandNew.Execute(null);
                        }
                    }
                    if (selectIndex == 1)
                    {
                        if (_albumCollectionVM.AlbumsHot.Count == 0)
                        {
                            _albumCollectionVM.IsShow = true;
                            _albumCollectionVM.FetchMoreDataCommandHot.Execute(null);
                        }
                    }
                    if (selectIndex == 2)
                    {
                        if (_albumCollectionVM.AlbumsGood.Count == 0)
                        {
                            _albumCollectionVM.IsShow = true;
                            _albumCollectionVM.FetchMoreDataCommandGood.Execute(null);
                        }
                    }
                }
                else
                {
                    // Offline, the error panel is shown only when App.AppXmlData is loaded;
                    // otherwise an empty tab just stays empty.
                    if (App.AppXmlData != null)
                    {
                        if (selectIndex == 0)
                        {
                            if (_albumCollectionVM.AlbumsNew == null || _albumCollectionVM.AlbumsNew.Count == 0)
                            {
                                ShowDataErrDialog();
                            }
                        }
                        if (selectIndex == 1)
                        {
                            if (_albumCollectionVM.AlbumsHot.Count == 0)
                            {
                                ShowDataErrDialog();
                            }
                        }
                        if (selectIndex == 2)
                        {
                            if (_albumCollectionVM.AlbumsGood.Count == 0)
                            {
                                ShowDataErrDialog();
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }
        #endregion
        #region SmallAlbum
        /// <summary>     
        /// 点击子条目，跳转到DetailPage，并记录当前Pivot索引
        /// </summary>   
        /// <param name="sender"></param>        
        /// <param name="e"></param>
        private void ToDetailPage_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // Any exception is swallowed, so a failed tap does nothing visible.
            try
            {
                if (sender != null)
                {
                    // The tapped StackPanel's DataContext is the SmallAlbum that fills the item.
                    StackPanel panel = sender as StackPanel;
                    if (panel.DataContext != null)
                    {
                        SmallAlbum currentSmallAlbum = panel.DataContext as SmallAlbum;
                        AlbumViewModel smallAlbumVM = Application.Current.Resources["AlbumViewModelDataSource"] as AlbumViewModel;
                        // The chosen album is passed on through the AlbumViewModel resource before
                        // navigating.
                        smallAlbumVM.SmallCurrentAlbum = currentSmallAlbum;
                        this.NavigationService.Navigate(new Uri("/View/DetailPage.xaml", UriKind.RelativeOrAbsolute));
                    }
                }

                // The tab is recorded even when no item was found, so a later return to the page
                // still reselects it.
                if (pivotSortTypes.SelectedIndex >= 0)
                {
                    App.SelectedId = pivotSortTypes.SelectedIndex;
                }
            }
            catch
            {

            }
        }
        #endregion

        #region 错误弹层
        /// <summary>
        /// 显示错误页面
        /// </summary>
        private void ShowDataErrDialog()
        {
            DataErrGrid.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// 隐藏错误页面
        /// </summary>
        private void HideDataErrDialog()
        {
            DataErrGrid.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// 错误页面按钮 返回
        /// </summary>
        private void DataErrGrid_OK_Click(object sender, RoutedEventArgs e)
        {
            // Goes back one page, leaving this list.
            this.NavigationService.GoBack();
        }
        /// <summary>
        /// 错误页面 刷新
        /// </summary>
        private void DataErrGrid_Refresh_Click(object sender, RoutedEventArgs e)
        {
            // The panel is hidden first. It is shown again if the network is still missing.
            HideDataErrDialog();
            try
            {
                if (App.CkeckNetWorkIsAvailable())
                {
                    if (_albumCollectionVM.AlbumsNew == null || _albumCollectionVM.AlbumsNew.Count == 0)
                    {
                        //冲正
                        _albumCollectionVM.PageNumber = 1;
                        if (_albumCollectionVM.AlbumsNew != null)
                        {
                            _albumCollectionVM.AlbumsNew.Clear();
                            _albumCollectionVM.AlbumsHot.Clear();
                            _albumCollectionVM.AlbumsGood.Clear();
                        }
                        // The codes 5, 0 and 4 match the tab mapping. Channel 7 fetches only code
                        // 5, since it has no third tab.
                        _albumCollectionVM.OnGetCategorySmallAlbums(5, (exception) =>
                        {

                        });
                        //娱乐频道没有5大头
                        if (_albumCollectionVM.CurrentChannelCategory.Id != 7)
                        {
                            _albumCollectionVM.OnGetCategorySmallAlbums(0, (exception) =>
                            {

                            });
                            _albumCollectionVM.OnGetCategorySmallAlbums(4, (exception) =>
                            {

                            });
                        }

                    }
                }
                else
                {
                    ShowDataErrDialog();
                }
            }
            catch
            {
                // Any failure during the refresh sends the user to MainPage.
                this.NavigationService.Navigate(new Uri("/../MainPage.xaml", UriKind.RelativeOrAbsolute));
            }
        }
        #endregion

        #region Tile磁贴
        /// <summary>
        /// 生成磁贴背景图片
        /// </summary>
        private string CreateBackground(string imgurl, string title)
        {
            // The image is saved locally only when LowProfileImageLoader already has it cached;
            // otherwise the remote URL is returned unchanged for the tile.
            if (Delay.LowProfileImageLoader.IsImageCached(new Uri(imgurl)))
            {
                Stream stream = Delay.LowProfileImageLoader.LoadCachedImage(new Uri(imgurl));
                // The 120×160 bitmap is saved as JPEG at the same size with orientation 0 and
                // quality 100.
                WriteableBitmap bitmapImage = new WriteableBitmap(120, 160);
                bitmapImage.SetSource(stream);
                stream.Dispose();
                // Shared/ShellContent is the isolated storage folder from which tiles may load
                // local images.
                string background = "Shared/ShellContent/tiles";
                // The file name is the full album title, with each character a file name cannot
                // hold (such as '/') made '_', so two albums with the same title share one file.
                var x = background + "/" + string.Join("_", title.Split(Path.GetInvalidFileNameChars())) + ".jpg";
                using (IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    if (!storage.DirectoryExists(background))
                    {
                        storage.CreateDirectory(background);
                    }
                    using (var stream1 = storage.OpenFile(x, FileMode.OpenOrCreate))
                    {
                        bitmapImage.SaveJpeg(stream1, 120, 160, 0, 100);
                    }
                }
                // The IsoStore scheme tells the tile to read the image from isolated storage.
                return "IsoStore:/" + x;
            }
            return imgurl;
        }

        private void ImgPintoStart_Click(object sender, RoutedEventArgs e)
        {
            ListBox mylist;
            // Only channels 2 and 4 can pin. For other channels Img_Hold already stops the
            // long-press menu.
            if (_albumCollectionVM.CurrentChannelCategory.Id == 2 || _albumCollectionVM.CurrentChannelCategory.Id == 4)
            {
                int index = pivotSortTypes.SelectedIndex;
                // The open tab decides which ListBox holds the pressed item; any other index falls
                // back to New.
                switch (index)
                {
                    case 0: mylist = New; break;
                    case 1: mylist = Hot; break;
                    case 2: mylist = Good; break;
                    default: mylist = New; break;
                }
                // The menu item's DataContext is the SmallAlbum; its container is looked up so
                // that Content can be read.
                ListBoxItem SelectedElemet = mylist.ItemContainerGenerator.ContainerFromItem((sender as Microsoft.Phone.Controls.MenuItem).DataContext) as ListBoxItem;


                string fullTitle = (SelectedElemet.Content as SmallAlbum).Title;
                string title = (SelectedElemet.Content as SmallAlbum).Title;
                // The tile title is cut to seven characters plus "...". For example, a
                // 10-character title becomes its first 7 characters followed by "...". The full
                // title is still used for the image file name.
                if (title.Length > 7)
                {
                    title = title.Substring(0, 7) + "...";
                }
                var videoAlbumId = (SelectedElemet.Content as SmallAlbum).Id;
                var id = videoAlbumId.ToString();
                var ImgUrl = (SelectedElemet.Content as SmallAlbum).ImgUrl;
                var CategoryId = (SelectedElemet.Content as SmallAlbum).CategoryId.ToString();

                // For id 123 and CategoryId 2 this gives "FromDetail=DetailPage123_2". A live tile
                // whose URI ends with that string means the album is already pinned, so no tile is
                // made.
                string containerDetailString = "FromDetail=DetailPage" + id + "_" + CategoryId;
                var primaryTile = ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString().EndsWith(containerDetailString));
                if (primaryTile == null)
                {
                    var tile = new StandardTileData
                    {
                        BackgroundImage = new Uri(CreateBackground(ImgUrl, fullTitle)),
                        Title = title,
                        Count = 0,
                        BackTitle = "",
                        BackContent = "",
                        BackBackgroundImage = new Uri("/Resources/pin_icon_173.png", UriKind.Relative)
                    };
                    // The query value is the same string that was matched above, so a second press
                    // finds this tile.
                    ShellTile.Create(new Uri("/View/DetailPage.xaml?FromDetail=DetailPage" + id + "_" + CategoryId, UriKind.Relative), tile);
                }
            }
        }
        #endregion

        #region 其他方法
        /// <summary>
        /// 频道ID转换成中文
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        private string ChannelIdConvertName(int id)
        {
            // Ids not listed, including 8, fall to the default and return an empty string.
            switch (id)
            {
                case 1:
                    {
                        return "电影";
                    }
                case 2:
                    {
                        return "电视剧";
                    }
                case 3:
                    {
                        return "纪录片";
                    }
                case 4:
                    {
                        return "动漫";
                    }
                case 5:
                    {
                        return "音乐";
                    }
                case 6:
                    {
                        return "综艺";
                    }
                case 7:
                    {
                        return "娱乐";
                    }
                case 9:
                    {
                        return "旅游";
                    }
                case 10:
                    {
                        return "片花";
                    }
                case 11:
                    {
                        return "公开课";
                    }
                case 102:
                    {
                        return "奇艺出品";
                    }
                default:
                    {
                        return "";
                    }
            }
        }
        #endregion

        /// <summary>
        /// 除电视剧和动漫频道外，长按不弹出生成磁贴的菜单
        /// </summary>
        private void Img_Hold(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // Marking the hold as handled keeps the pin menu closed on every channel except 2 and
            // 4.
            if (_albumCollectionVM.CurrentChannelCategory.Id != 2 && _albumCollectionVM.CurrentChannelCategory.Id != 4)
            {
                e.Handled = true;
            }
        }

        #region 测试代码

        private void MySelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Returns when New or Good has no selection. Otherwise it only reads Hot's index into
            // a local.
            if (-1 == New.SelectedIndex) //有可能点进频道后，默认第一次界面选取为空，后续点的时候再显示
            {
                return;
            }
            if (-1 == Good.SelectedIndex)
            {
                return;
            }

            int index = -1;
            index = Hot.SelectedIndex;
        }
        #endregion

        private void DataErrGrid_Offline_Click(object sender, RoutedEventArgs e)
        {
            // Sends the user to the offline download page.
            this.NavigationService.Navigate(new Uri("/View/OfflineDownloadPage.xaml", UriKind.RelativeOrAbsolute));
        }

        #region 没有网络
        /// <summary>
        /// 隐藏无网络层
        /// </summary>
        private void HideNoNetGridDialog()
        {
            NoNetGrid.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// 底栏退出按钮
        /// </summary>
        private void NoNetGrid_Quit_Click(object sender, RoutedEventArgs e)
        {
            HideNoNetGridDialog();
            // The panel is hidden before the throw, because throwing ends the handler at once.
            throw new QuitException();
        }
        /// <summary>
        /// 底栏缓存页跳转
        /// </summary>    
        private void NoNetGrid_Offline_Click(object sender, RoutedEventArgs e)
        {
            HideNoNetGridDialog();
            this.NavigationService.Navigate(new Uri("/View/OfflineDownloadPage.xaml", UriKind.RelativeOrAbsolute));
        }
        #endregion
    }
}
