/*
 * Runs a search page that fetches hot search keywords from a server once, while the keyword list
 * has no items source, and keeps a copy in AllhotKeys. The copy is saved to page state and
 * isolated storage on leaving and read back on a back navigation when App.isFromStone is set,
 * refilling the list only if it is empty. Pressing Enter in the text box, tapping a hot keyword or
 * tapping a recommended text block navigates to SearchResult.xaml with the keyword passed through
 * Utility.ToUTF8 in the query string. The search box is limited to 20 characters, and its
 * watermark and clear button are managed by navigation mode and text changes.
 */
#pragma warning disable 1591

using System;
using System.Windows.Controls;

namespace VelveNix.View {
    
    
    /// <summary>
    /// Search
    /// </summary>
    public partial class Search : Microsoft.Phone.Controls.PhoneApplicationPage {
        private Microsoft.Phone.Shell.PhoneApplicationService phoneAppServeice = Microsoft.Phone.Shell.PhoneApplicationService.Current;
        
        private System.IO.IsolatedStorage.IsolatedStorageSettings settings = System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings;

        /// <summary>
        /// The last fetched hot keywords, kept so the list can be refilled after the page returns
        /// or is restored from storage.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<string> AllhotKeys;
        
        /// <summary>
        /// Search
        /// </summary>
        public Search() {
            InitializeComponent();
            // The fetch completes through a callback that assigns AllhotKeys; until that callback
            // runs, the field holds the empty collection created on the next line, and that is
            // what OnNavigatedFrom saves.
            GetHotKeys();
            AllhotKeys = new System.Collections.ObjectModel.ObservableCollection<string>();
        }

        /// <summary>
        /// 获取搜索热词
        /// </summary>
        void GetHotKeys()
        {
            try
            {
                // A request is made only while the list has no items source.
                if (lbSearchHotKeys.ItemsSource==null)
                {
                    // The request URL is built from "iface11" and the device id, then given the
                    // app version and a "ua" made of the device manufacturer and the device name
                    // separated by a space.
                    string requestUri = VelveNix.Library.Helper.UrlHelper.MakeSimpleRequestUrl("iface11", App.CurrentContext.Did) + "&version=" + App.Version + "&ua=" + VelveNix.Library.Helper.DeviceInfo.GetDeviceManufacturer() + " " + VelveNix.Library.Helper.DeviceInfo.GetDeviceName();
                    Uri uri = new Uri(requestUri);
                    VelveNix.DataService.CommonDataService.GetSearchHotKeys(uri, (hotKeys, exception) =>
                    {
                        // On an error the list stays empty; exceptions thrown while building the
                        // URI are swallowed by the catch below.
                        if (exception == null)
                        {
                            lbSearchHotKeys.ItemsSource = hotKeys;
                            //添加一个存储量，以供回退的时候仍然存在热词
                            this.AllhotKeys = hotKeys;
                        }
                    });
                }
            }
            catch
            {
                
            }
        }

        /// <summary>
        /// 如果从收藏或者是离开当前页面的时候，返回后若热词项为空，则重新填充
        /// </summary>
        private void RegainHotKeys()
        {
            try
            {
                // The list is filled only when empty, so a list already bound is not replaced.
                if (lbSearchHotKeys.ItemsSource == null)
                {
                    lbSearchHotKeys.ItemsSource = this.AllhotKeys;
                }
            }
            catch
            {
                
            }
        }

        /// <summary>
        /// 界面跳转时
        /// </summary>
        /// <param name="e"></param>
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            //从搜索结果返回时，若文本框有字符则清空文本框
            if (e.NavigationMode == System.Windows.Navigation.NavigationMode.Back && txtSearchKey.Text != "")
            {
                // On a back navigation from results, the previous keyword is cleared and the
                // watermark hint is shown again.
                txtSearchKey.Text = "";
                txtSearchKey.WatermarkText = "输入片名或主演(可用拼音)";
            }
            if (e.NavigationMode == System.Windows.Navigation.NavigationMode.Back && txtSearchKey.Text == "")
            {
                // After the block above clears the text, this test also matches, so any back
                // navigation ends with the hint shown.
                txtSearchKey.WatermarkText = "输入片名或主演(可用拼音)";
            }
            //向前进入时文本框有字符，则清空水印
            if (e.NavigationMode == System.Windows.Navigation.NavigationMode.New && txtSearchKey.Text != "")
            {
                // On a forward arrival with text already present, the watermark is hidden so it
                // does not overlap the text.
                txtSearchKey.WatermarkText = "";
            }

            //作为浏览器时重新获取到状态值  
            if (e.NavigationMode == System.Windows.Navigation.NavigationMode.Back && App.isFromStone)
            {
                // The saved keywords from settings replace AllhotKeys; the Contains check keeps
                // TryGetValue from setting the field to null when the key is missing.
                App.LoadState();
                if (settings.Contains("hotkeys"))
                {
                    settings.TryGetValue("hotkeys", out AllhotKeys);
                }
                RegainHotKeys();
            }
            base.OnNavigatedTo(e);
        }

        /// <summary>
        /// 界面离开时
        /// </summary>
        /// <param name="e"></param>
        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            if (e.NavigationMode == System.Windows.Navigation.NavigationMode.New)
            {
                txtSearchKey.WatermarkText = "";
            }
            if (AllhotKeys != null)
            {
                //退出前保存热词
                phoneAppServeice.State["hotkeys"] = AllhotKeys;
                // Stored in both places; the settings copy survives tombstoning and is the one
                // OnNavigatedTo reads.
                settings["hotkeys"] = phoneAppServeice.State["hotkeys"];
            }
            // App state is saved on every departure, whatever the navigation mode.
            App.SaveState();
        }
        
        /// <summary>
        /// 监听搜索框的按键事件
        /// </summary>
        /// <param name="e"></param>
        protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            // Only keys from a TextBox are handled; Enter with an empty keyword does nothing, and
            // the network is checked before navigating.
            if (e.OriginalSource is System.Windows.Controls.TextBox)
            {
                string key = txtSearchKey.Text;
                System.Windows.Input.Key k = e.Key;
                switch (k)
                {
                    case System.Windows.Input.Key.Enter:

                        if (App.CkeckNetWorkIsAvailable())
                        {
                            if (!String.IsNullOrEmpty(key))
                            {
                                this.NavigationService.Navigate(new Uri("/View/SearchResult.xaml?searchkey=" + VelveNix.Library.Helper.Utility.ToUTF8(key), UriKind.Relative));
                            }
                        }
                        else
                        {
                            System.Windows.MessageBox.Show(VelveNix.Library.Helper.PromtMessage.NetworkIsNotVilable);
                        }
                        break;
                    default:
                        break;
                }
            }

            base.OnKeyDown(e);
        }

        /// <summary>
        /// 搜索推荐关键词
        /// </summary>
        private void TextBlock_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                TextBlock textBlock = sender as System.Windows.Controls.TextBlock;
                if (textBlock != null)
                {
                    string searchText = textBlock.Text;
                    // Unlike SearchHotKeys_Tap, this path navigates without checking the network
                    // first.
                    this.NavigationService.Navigate(new Uri("/View/SearchResult.xaml?searchkey=" + VelveNix.Library.Helper.Utility.ToUTF8(searchText), UriKind.Relative));
                }
            }
            catch
            {
                
            }
        }

        private void SearchHotKeys_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            try
            {
                if (App.CkeckNetWorkIsAvailable())
                {
                    TextBlock textBlock = sender as System.Windows.Controls.TextBlock;
                    if (textBlock != null)
                    {
                        // The text block's DataContext is the bound hot keyword, and ToString
                        // gives its text.
                        string searchText = textBlock.DataContext.ToString();
                        this.NavigationService.Navigate(new Uri("/View/SearchResult.xaml?searchkey=" + VelveNix.Library.Helper.Utility.ToUTF8(searchText), UriKind.Relative));
                    }
                }
                else
                {
                    System.Windows.MessageBox.Show(VelveNix.Library.Helper.PromtMessage.NetworkIsNotVilable);
                }
            }
            catch
            {
                
            }
        }
        /// <summary>
        /// 清空搜索关键字
        /// </summary>
        private void ClearSearchKey_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (!string.IsNullOrEmpty(txtSearchKey.Text))
            {
                txtSearchKey.Text = "";
                // The clear button hides itself, and the focus returns to the box for new input.
                imgClearSearchKey.Visibility = System.Windows.Visibility.Collapsed;
                txtSearchKey.Focus();
            }
        }
        
        private void txtSearchKey_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            //限制字符输入
            if (txtSearchKey.Text.Length > 20)
            {
                // Text longer than 20 characters is cut back, for example a pasted 25-character
                // string keeps its first 20, with the caret placed at the end. Setting Text raises
                // this handler again, but the length is then 20, so no second message appears.
                txtSearchKey.Text = txtSearchKey.Text.Substring(0, 20);
                txtSearchKey.Select(20, 0);
                System.Windows.MessageBox.Show(VelveNix.Library.Helper.PromtMessage.TooManychar);
            }
            if (!string.IsNullOrEmpty(txtSearchKey.Text))
            {
                // This handler only shows the clear button; it is hidden again by
                // ClearSearchKey_Tap.
                imgClearSearchKey.Visibility = System.Windows.Visibility.Visible;
            }
        }
    }
}

#pragma warning restore 1591
