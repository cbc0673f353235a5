/*
 * Drives the search results page. Arriving by new navigation takes the keyword from the
 * "searchkey" query string, resets the shared AlbumCollectionViewModel's results and paging, and
 * starts a search through GetSearchResult. GetSearchResult queues OnSearchKeywords on the
 * dispatcher and shows the error panel if the search reports an exception. Pressing Enter in the
 * search box, or the error panel's refresh button, repeats that sequence with the typed text. On
 * leaving, the keyword is written to page state and to isolated settings, and a return after
 * tombstoning reads it back. Tapping a result hands the album to the shared AlbumViewModel and
 * opens the detail page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using VelveNix.ViewModel;
using VelveNix.Model;
using System.Windows.Navigation;
using VelveNix.View;
using System.Net.NetworkInformation;
using System.Collections.Generic;
using VelveNix.Library.Helper;

using Microsoft.Phone.Shell;
using System.IO.IsolatedStorage;
using System.ComponentModel;
using Coding4Fun.Phone.Controls;

namespace VelveNix.View
{
    public partial class SearchResult : PhoneApplicationPage
    {
        /// <summary>
        /// Both stores receive the keyword in OnNavigatedFrom; only settings is read back, after
        /// tombstoning.
        /// </summary>
        private PhoneApplicationService phoneAppServeice = PhoneApplicationService.Current;

        private IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;

        private string _searchKey;
        /// <summary>
        /// A shared instance from application resources, the same one SortTypesConverter reads, so
        /// results, paging and SearchModel persist across visits to this page.
        /// </summary>
        private AlbumCollectionViewModel _searchVM;
        private AlbumViewModel _albumVM;
        /// <summary>
        /// While true, taps on the list are ignored.
        /// </summary>
        private bool _isScrolling;

        public SearchResult()
        {
            InitializeComponent();
            _searchVM = Application.Current.Resources["AlbumCollectionViewModelDataSource"] as AlbumCollectionViewModel;
        }

        //记录或恢复查询关键词
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            try
            {
                LayoutRoot.Visibility = Visibility.Visible;
                IDictionary<string, string> queryStrings = this.NavigationContext.QueryString;
                // Without a network the page only shows the error panel, and only when no result
                // list exists yet, which leaves earlier results on screen.
                if (App.CkeckNetWorkIsAvailable())
                {
                    // Other navigation modes skip both branches and only update the play-log
                    // codes.
                    if (e.NavigationMode == NavigationMode.New)
                    {
                        if (queryStrings.ContainsKey("searchkey"))
                        {
                            _searchVM.Busy = true;
                            _searchKey = queryStrings["searchkey"];
                            txtSearchKey.Text = _searchKey;
                            if (_searchVM.SearchModel == null)
                            {
                                // The page counter is shared with the channel lists, so a first
                                // search starts it at page 1.
                                _searchVM.PageNumber = 1;
                                _searchVM.SearchModel = new SearchModel();
                            }
                            else
                            {
                                // A repeat search empties the old list and resets paging before a
                                // new SearchModel replaces the previous one.
                                RefreshSearchResults();
                                _searchVM.SearchModel = new SearchModel();
                            }
                            _searchVM.SearchModel.SearchKey = _searchKey;

                            if (!string.IsNullOrEmpty(txtSearchKey.Text))
                            {
                                // The watermark is cleared so it doesn't show alongside the
                                // prefilled keyword.
                                txtSearchKey.WatermarkText = "";
                            }
                            GetSearchResult();
                        }
                    }
                    else if (e.NavigationMode == NavigationMode.Back)
                    {
                        if (_searchVM.SearchModel == null)
                        {
                            _searchVM.SearchModel = new SearchModel();
                        }

                        // The keyword is restored only after tombstoning, from the settings
                        // written by OnNavigatedFrom; if the entry is absent, TryGetValue sets
                        // value to null, replacing its initial text.
                        if (App.isFromStone)
                        {
                            App.LoadState();
                            //Value保存了上次查询的关键字
                            string value = "";
                            settings.TryGetValue<string>("searchkey", out value);
                            _searchVM.SearchModel.SearchKey = value;
                            txtSearchKey.Text = value;
                        }
                    }

                    // The play-log source codes are overwritten with "4" and "0" unless the type
                    // is already "15", in which case they are left as set elsewhere.
                    if (App.VvData.PlayLog_From_Type != "15")
                    {
                        App.VvData.PlayLog_From_Type = "4";
                        App.VvData.PlayLog_From_Sub_Type = "0";
                    }
                }
                else
                {
                    if (_searchVM.CurrentAlbums == null)
                    {
                        ShowDataErrDialog();
                    }
                }
            }
            catch
            {
            }
        }

        //记录查询关键词
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // This runs without a try; the keyword is kept only when a SearchModel exists (a first
            // visit with no network never creates one).
            App.SaveState();
            if (_searchVM.SearchModel != null)
            {
                // settings copies the value just put in State, so both hold the same keyword.
                phoneAppServeice.State["searchkey"] = _searchVM.SearchModel.SearchKey;
                settings["searchkey"] = phoneAppServeice.State["searchkey"];
            }
            // On a forward navigation, the clear icon stays visible when the box has either text
            // or a watermark.
            if (e.NavigationMode == NavigationMode.New)
            {
                if (!string.IsNullOrEmpty(txtSearchKey.WatermarkText) || !string.IsNullOrEmpty(txtSearchKey.Text))
                {
                    imgClearSearchKey.Visibility = Visibility.Visible;
                }
                else
                {
                    imgClearSearchKey.Visibility = Visibility.Collapsed;
                }
            }
            base.OnNavigatedFrom(e);
        }

        //重新载入列表
        private void RefreshSearchResults()
        {
            try
            {
                // Does nothing when there is no result list; otherwise it resets paging to page 1
                // with 10 per page, scrolls to the top and then empties the list, so the next
                // request begins at the first page.
                if (_searchVM.CurrentAlbums != null)
                {
                    _searchVM.SearchResultMessage = string.Empty;
                    _searchVM.PageSize = 10;
                    _searchVM.PageNumber = 1;
                    theList.ScrollIntoView(theList.Items[0]);
                    _searchVM.CurrentAlbums.Clear();
                }
            }
            catch
            {
            }
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
        }

        /// <summary>
        /// Leaving by Back drops the results and OrgSearchKey, so the next visit starts empty. The
        /// page goes back itself, so the key's own back navigation is cancelled.
        /// </summary>
        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = true;
            RefreshSearchResults();
            if (_searchVM.SearchModel != null)
            {
                _searchVM.SearchModel.OrgSearchKey = null;
            }
            this.NavigationService.GoBack();
        }

        private void GetSearchResult()
        {
            try
            {
                // Busy is set before the search is queued; the surrounding try covers only the
                // queuing, because the lambda runs later on the dispatcher.
                _searchVM.Busy = true;
                this.Dispatcher.BeginInvoke(() =>
                {
                    _searchVM.OnSearchKeywords(null, exception =>
                    {
                        // On failure the list is cleared before the error panel appears; when
                        // exception is null, nothing happens here.
                        if (exception != null)
                        {
                            _searchVM.CurrentAlbums.Clear();
                            ShowDataErrDialog();
                        }
                    });
                });
            }
            catch
            {
            }
        }

        private void theList_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            try
            {
                // A selection counts only when the list is not scrolling; the AlbumViewModel is
                // fetched once and then reused.
                if (theList.SelectedItem != null && !_isScrolling)
                {
                    SmallAlbum album = theList.SelectedItem as SmallAlbum;

                    if (_albumVM == null)
                    {
                        _albumVM = Application.Current.Resources["AlbumViewModelDataSource"] as AlbumViewModel;
                    }

                    // SmallCurrentAlbum is set before navigating, so it is already in place when
                    // DetailPage opens.
                    _albumVM.SmallCurrentAlbum = album;
                    NavigationService.Navigate(new Uri("/View/DetailPage.xaml", UriKind.Relative));
                }
            }
            catch { }
        }

        /// <summary>
        /// Does the same as ClearSearchKey_Tap: it clears the box, hides the clear icon and returns
        /// focus, and leaves an already empty box alone.
        /// </summary>
        private void GestureListener_Tap_ClearSearchKey(object sender, Microsoft.Phone.Controls.GestureEventArgs e)
        {
            if (!string.IsNullOrEmpty(txtSearchKey.Text))
            {
                txtSearchKey.Text = "";
                imgClearSearchKey.Visibility = Visibility.Collapsed;
                txtSearchKey.Focus();
            }
        }

        private void txtSearchKey_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Caps the keyword at 20 characters. Assigning the trimmed text raises TextChanged
            // again, but the length is then exactly 20, so this branch doesn't repeat; Select(20,
            // 0) puts the caret at the end.
            if (txtSearchKey.Text.Length > 20)
            {
                txtSearchKey.Text = txtSearchKey.Text.Substring(0, 20);
                txtSearchKey.Select(20, 0);
                MessageBox.Show(PromtMessage.TooManychar);
            }
            // The clear icon tracks whether the box has any text.
            if (!string.IsNullOrEmpty(txtSearchKey.Text))
            {
                imgClearSearchKey.Visibility = Visibility.Visible;
            }
            else
            {
                imgClearSearchKey.Visibility = Visibility.Collapsed;
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            try
            {
                // Offline, every key press clears the results and shows the error panel; Enter is
                // also marked handled, and focus moves to the page.
                if (!App.CkeckNetWorkIsAvailable())
                {
                    if (e.Key == Key.Enter)
                    {
                        e.Handled = true;
                        if (searchPage != null)
                        {
                            searchPage.Focus();
                        }
                    }
                    _searchVM.CurrentAlbums.Clear();
                    ShowDataErrDialog();
                    // The result text is hidden while offline and shown again when a key is
                    // pressed with a network.
                    resultText.Visibility = System.Windows.Visibility.Collapsed;
                    base.OnKeyDown(e);
                }
                else
                {
                    resultText.Visibility = Visibility.Visible;
                    string str = txtSearchKey.Text;
                    if (_searchVM.SearchModel == null)
                    {
                        _searchVM.SearchModel = new SearchModel();
                    }
                    // Online, only Enter acts, and base.OnKeyDown runs only for Enter.
                    if (e.Key == Key.Enter)
                    {
                        // A non-empty keyword sets both SearchKey and OrgSearchKey, clears the
                        // query string, moves focus to the page, resets the list and searches; an
                        // empty box only moves focus.
                        if (!string.IsNullOrEmpty(str))
                        {
                            e.Handled = true;
                            _searchVM.SearchModel.SearchKey = str;
                            _searchVM.SearchModel.OrgSearchKey = str;
                            this.NavigationContext.QueryString.Clear();
                            if (searchPage != null)
                            {
                                searchPage.Focus();
                            }
                            RefreshSearchResults();
                            GetSearchResult();
                        }
                        else
                        {
                            if (searchPage != null)
                            {
                                searchPage.Focus();
                            }
                        }
                        base.OnKeyDown(e);
                    }
                }
            }
            catch
            {
            }
        }

        private void GestureListener_Tap(object sender, Microsoft.Phone.Controls.GestureEventArgs e)
        {
            // Marking the tap handled keeps it from reaching other tap handlers.
            e.Handled = true;
        }

        private void txtSearchKey_LostFocus(object sender, RoutedEventArgs e)
        {
            if (txtSearchKey.Text != null || txtSearchKey.Text != "")
            {
                txtSearchKey.WatermarkText = "输入片名或主演(可用拼音)";
            }
        }

        #region 用户提示框操作
        /// <summary>
        /// 显示数据加载失败
        /// </summary>
        private void ShowDataErrDialog()
        {
            DataErrGrid.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 隐藏数据加载失败
        /// </summary>
        private void HideDataErrDialog()
        {
            DataErrGrid.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 确定按钮操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataErrGrid_OK_Click(object sender, RoutedEventArgs e)
        {
            // OK leaves the page instead of retrying.
            this.NavigationService.GoBack();
        }

        /// <summary>
        /// 刷新按钮操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataErrGrid_Refresh_Click(object sender, RoutedEventArgs e)
        {
            // The panel is hidden first and shown again if there is no network. With a network
            // this repeats the Enter sequence from OnKeyDown, and any exception sends the user to
            // MainPage.
            HideDataErrDialog();
            try
            {
                if (App.CkeckNetWorkIsAvailable())
                {
                    resultText.Visibility = Visibility.Visible;
                    string str = txtSearchKey.Text;
                    if (_searchVM.SearchModel == null)
                    {
                        _searchVM.SearchModel = new SearchModel();
                    }
                    if (!string.IsNullOrEmpty(str))
                    {
                        _searchVM.SearchModel.SearchKey = str;
                        _searchVM.SearchModel.OrgSearchKey = str;
                        this.NavigationContext.QueryString.Clear();
                        if (searchPage != null)
                        {
                            searchPage.Focus();
                        }
                        RefreshSearchResults();
                        GetSearchResult();
                    }
                    else
                    {
                        if (searchPage != null)
                        {
                            searchPage.Focus();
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
                this.NavigationService.Navigate(new Uri("/../MainPage.xaml", UriKind.Relative));
            }
        }

        /// <summary>
        /// 离线缓存
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataErrGrid_Offline_Click(object sender, RoutedEventArgs e)
        {
            // Opens the offline download page directly, without a network check.
            this.NavigationService.Navigate(new Uri("/View/OfflineDownloadPage.xaml", UriKind.Relative));
        }
        #endregion 用户提示框操作
        /// <summary>
        /// Does the same as GestureListener_Tap_ClearSearchKey, for the standard tap event.
        /// </summary>
        private void ClearSearchKey_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (!string.IsNullOrEmpty(txtSearchKey.Text))
            {
                txtSearchKey.Text = "";
                imgClearSearchKey.Visibility = Visibility.Collapsed;
                txtSearchKey.Focus();
            }
        }
    }
}
