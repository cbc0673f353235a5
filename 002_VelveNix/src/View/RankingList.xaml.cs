/*
 * Shows ranked album lists in a pivot of ten tabs, each tied to a numeric category id, using a
 * RankCollectionViewModel shared through application resources. Arriving on the page picks the tab
 * in a set order: first from App.SelectedId, then from saved settings when coming back with
 * App.isFromStone set, then from a FromRank tile query or a pivotselectedindex query. Leaving the
 * page writes the tab back to App.SelectedId, to the phone service state and to isolated storage
 * settings. Changing tabs fetches that tab's albums only while its collection is empty. Tapping an
 * album passes it to the shared AlbumViewModel and opens the detail page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using VelveNix.ViewModel;
using System.Windows.Navigation;
using VelveNix.Model;
using VelveNix.DataService;
using VelveNix.Library.Helper;
using Microsoft.Phone.Shell;
using System.ComponentModel;
using VelveNix.Library;
using System.IO.IsolatedStorage;

namespace VelveNix.View
{
    public partial class RankingList : PhoneApplicationPage
    {
        /// <summary>
        /// Taken from application resources rather than created here, so albums loaded into it are
        /// seen by every page instance that reads the same resource, and the empty-collection
        /// checks skip tabs already filled.
        /// </summary>
        RankCollectionViewModel RankCollectionVM;
        public RankingList()
        {
            InitializeComponent();
            // The as cast leaves the field null if the resource holds any other type.
            RankCollectionVM = (Application.Current.Resources["RankCollectionViewModelDataSource"] as RankCollectionViewModel);
        }

        /// <summary>
        /// State lives only as long as the app session, while settings are written to isolated
        /// storage, so OnNavigatedFrom stores the tab in both.
        /// </summary>
        PhoneApplicationService phoneAppServeice = PhoneApplicationService.Current;
        IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;

        #region 页面跳转
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            int selectedkey = -1;
            // -1 means no tab has been recorded yet; any other value is the tab stored by
            // OnNavigatedFrom or ToDetailPage_Tap.
            if (App.SelectedId != -1)
            {
                pivotRank.SelectedIndex = App.SelectedId;
            }
            // Runs after the App.SelectedId step, so on this path the tab read from settings wins
            // over it.
            if (e.NavigationMode == NavigationMode.Back && App.isFromStone)
            {
                App.LoadState();
                if (settings.Contains("selectedListid"))
                {
                    settings.TryGetValue<int>("selectedListid", out selectedkey);
                    pivotRank.SelectedIndex = selectedkey;
                }
            }

            // Only a new navigation carrying FromRank counts as a tile launch, so going back to
            // this entry keeps the current tab. The early return skips both the PlayLog defaults
            // and the pivotselectedindex step below.
            if (NavigationContext.QueryString.ContainsKey("FromRank") && e.NavigationMode == NavigationMode.New)
            {
                // Returns before isFromRankShellTile is set, so with no network the back key keeps
                // its normal behaviour.
                if (!App.CkeckNetWorkIsAvailable())
                {
                    this.NoNetGrid.Visibility = System.Windows.Visibility.Visible;
                    return;
                }
                App.isFromRankShellTile = true;
                string strValue = NavigationContext.QueryString["FromRank"];
                // The FromRank value carries a four-character prefix before the category id, so it
                // must be at least four characters long or Substring throws. With "10" after the
                // prefix, categoryId is 10 and tab 5 is selected.
                int categoryId = Utility.ToInt32(strValue.Substring(4));
                // Uses the same id-to-tab mapping as pivotRank_SelectionChanged, e.g. category 7
                // selects tab 0, whose handler loads AlbumsYuLe with id 7. Ids not listed leave
                // the tab chosen by the earlier steps.
                switch (categoryId) 
                { 
                    case 7:
                        pivotRank.SelectedIndex = 0;
                        break;
                    case 2:
                        pivotRank.SelectedIndex = 1;
                        break;
                    case 6:
                        pivotRank.SelectedIndex = 2;
                        break;
                    case 1:
                        pivotRank.SelectedIndex = 3;
                        break;
                    case 4:
                        pivotRank.SelectedIndex = 4;
                        break;
                    case 10:
                        pivotRank.SelectedIndex = 5;
                        break;
                    case 5:
                        pivotRank.SelectedIndex = 6;
                        break;
                    case 3:
                        pivotRank.SelectedIndex = 7;
                        break;
                    case 9:
                        pivotRank.SelectedIndex = 8;
                        break;
                    case 11:
                        pivotRank.SelectedIndex = 9;
                        break;
                    default:
                        break; 
                }
                // The callback is empty, so the returned version and any exception are not used
                // here.
                CommonDataService.GetApplicationVersionInfo(new Uri(UrlHelper.MakeInitAppUrl(App.NetWorkType)), (appVersion, exception) =>
                {
                }); 
                App.VvData.PlayLog_From_Type = "16";
                App.VvData.PlayLog_From_Sub_Type = "3";
                return;
            }
            else
            {
                // A From_Type of "15" already set is kept with its sub type; any other value
                // becomes "11" with sub type "0".
                if (App.VvData.PlayLog_From_Type != "15")
                {
                    App.VvData.PlayLog_From_Type = "11";
                    App.VvData.PlayLog_From_Sub_Type = "0";
                }
            }
            // Applied last, so a query tab overrides App.SelectedId, but only on a new navigation.
            if (e.NavigationMode == NavigationMode.New && NavigationContext.QueryString.ContainsKey("pivotselectedindex"))
            {
                pivotRank.SelectedIndex = Utility.ToInt32(NavigationContext.QueryString["pivotselectedindex"]);
            }
        }

        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            // With no tab selected, the values from the last visit are left as they are.
            if (pivotRank.SelectedIndex != -1)
            {
                App.SelectedId = pivotRank.SelectedIndex;
                phoneAppServeice.State["selectedListid"] = pivotRank.SelectedIndex;
                // Copies the value from State so both stores hold the same index under the key
                // OnNavigatedTo reads.
                settings["selectedListid"] = phoneAppServeice.State["selectedListid"];
            }
            App.SaveState();
            // Clearing the flags here means that after going to any other page and coming back,
            // neither the restore path nor the back key redirect applies.
            App.isFromStone = false;
            App.isFromRankShellTile = false;
            base.OnNavigatedFrom(e);
        }

        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            // Only a tile launch sends the back key to the main page, in place of the key's own
            // back navigation, which would leave the app.
            if (App.isFromRankShellTile)
            {
                e.Cancel = true;
                // The page's own back navigation is cancelled by the line above, so the main page
                // opens as a new entry.
                base.NavigationService.Navigate(new Uri("/../MainPage.xaml", UriKind.Relative));
            }
        }
        #endregion

        //pivot改变的时候，看VM中是否存在所要的数据，如果不存在则访问网络否则直接从VM中获取
        private void pivotRank_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Example: selecting tab 5 checks AlbumsPianHua and, if it is empty, requests category
            // 10. An index outside 0 to 9 falls to default and does nothing.
            switch (pivotRank.SelectedIndex)
            {
                case 0:
                    if (RankCollectionVM.AlbumsYuLe.Count == 0)
                    {
                        Loading();
                        RankCollectionVM.OnGetCategorySmallAlbums(7, (exception) =>
                        {
                            // The loading indicator is closed whether or not the callback reports
                            // an exception; a failed tab stays empty and loads again when reselected.
                            CloseLoading();
                        });
                    }
                    else
                    {
                        // Also hides an indicator started by another tab whose request is still
                        // running; that request's callback calls CloseLoading again when it
                        // finishes.
                        CloseLoading();
                    }
                    break;
                case 1:
                    if (RankCollectionVM.AlbumsDianShiJu.Count == 0)
                    {
                        Loading();
                        RankCollectionVM.OnGetCategorySmallAlbums(2, (exception) =>
                        {
                            CloseLoading();
                        });
                    }
                    else
                    {
                        CloseLoading();
                    }
                    break;
                case 2:
                    if (RankCollectionVM.AlbumsZongYi.Count == 0)
                    {
                        Loading();
                        RankCollectionVM.OnGetCategorySmallAlbums(6, (exception) =>
                        {
                            CloseLoading();
                        });
                    }
                    else
                    {
                        CloseLoading();
                    }
                    break;
                case 3:
                    if (RankCollectionVM.AlbumsDianYing.Count == 0)
                    {
                        Loading();
                        RankCollectionVM.OnGetCategorySmallAlbums(1, (exception) =>
                        {
                            CloseLoading();
                        });
                    }
                    else
                    {
                        CloseLoading();
                    }
                    break;
                case 4:
                    if (RankCollectionVM.AlbumsDongMan.Count == 0)
                    {
                        Loading();
                        RankCollectionVM.OnGetCategorySmallAlbums(4, (exception) =>
                        {
                            CloseLoading();
                        });
                    }
                    else
                    {
                        CloseLoading();
                    }
                    break;
                case 5:
                    if (RankCollectionVM.AlbumsPianHua.Count == 0)
                    {
                        Loading();
                        RankCollectionVM.OnGetCategorySmallAlbums(10, (exception) =>
                        {
                            CloseLoading();
                        });
                    }
                    else
                    {
                        CloseLoading();
                    }
                    break;
                case 6:
                    if (RankCollectionVM.AlbumsYinYue.Count == 0)
                    {
                        Loading();
                        RankCollectionVM.OnGetCategorySmallAlbums(5, (exception) =>
                        {
                            CloseLoading();
                        });
                    }
                    else
                    {
                        CloseLoading();
                    }
                    break;
                case 7:
                    if (RankCollectionVM.AlbumsJiLuPian.Count == 0)
                    {
                        Loading();
                        RankCollectionVM.OnGetCategorySmallAlbums(3, (exception) =>
                        {
                            CloseLoading();
                        });
                    }
                    else
                    {
                        CloseLoading();
                    }
                    break;
                case 8:
                    if (RankCollectionVM.AlbumsLvYou.Count == 0)
                    {
                        Loading();
                        RankCollectionVM.OnGetCategorySmallAlbums(9, (exception) =>
                        {
                            CloseLoading();
                        });
                    }
                    else
                    {
                        CloseLoading();
                    }
                    break;
                case 9:
                    if (RankCollectionVM.AlbumsGongKaiKe.Count == 0)
                    {
                        Loading();
                        RankCollectionVM.OnGetCategorySmallAlbums(11, (exception) =>
                        {
                            CloseLoading();
                        });
                    }
                    else
                    {
                        CloseLoading();
                    }
                    break;
                default:
                    break;
            }
        }

        //跳转到专辑详情页面
        private void ToDetailPage_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // Any exception in the tap, such as a sender that is not a StackPanel, is swallowed by
            // the empty catch, so the tap just does nothing.
            try
            {
                if (sender != null)
                {
                    StackPanel sp = sender as StackPanel;
                    if (sp.DataContext != null)
                    {
                        // A DataContext of another type gives null here, and that null is still
                        // stored and navigated with.
                        SmallAlbum sa = sp.DataContext as SmallAlbum;
                        AlbumViewModel viewModel = Application.Current.Resources["AlbumViewModelDataSource"] as AlbumViewModel;
                        // The Uri carries no query string, so the chosen album reaches the detail
                        // page only through this shared property.
                        viewModel.SmallCurrentAlbum = sa;
                        base.NavigationService.Navigate(
                            new System.Uri("/View/DetailPage.xaml", System.UriKind.Relative));
                    }
                }
                // Stores the tab so OnNavigatedTo can reselect it on return; OnNavigatedFrom also
                // saves it.
                if (pivotRank.SelectedIndex >= 0)
                {
                    App.SelectedId = pivotRank.SelectedIndex;
                }
            }
            catch
            {
            }
        }

        #region 显示等待
        /// <summary>
        /// Sets four properties that CloseLoading resets one for one; each pivot request calls this
        /// before starting.
        /// </summary>
        private void Loading()
        {
            defaultPanel.Visibility = System.Windows.Visibility.Visible;
            loadProgressBar.IsShowText = Visibility.Visible;
            loadProgressBar.IsOnProgress = true;
            loadProgressBar.Visibility = Visibility.Visible;
        }
        #endregion

        #region 隐藏显示等待
        private void CloseLoading()
        {
            defaultPanel.Visibility = Visibility.Collapsed;
            loadProgressBar.IsShowText = Visibility.Collapsed;
            loadProgressBar.IsOnProgress = false;
            loadProgressBar.Visibility = Visibility.Collapsed;
        }
        #endregion

        #region 无网络提示
        private void HideNoNetGridDialog()
        {
            this.NoNetGrid.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// QuitException leaves this handler with nothing here catching it.
        /// </summary>
        private void NoNetGrid_Quit_Click(object sender, RoutedEventArgs e)
        {
            this.HideNoNetGridDialog();
            throw new QuitException();
        }

        /// <summary>
        /// Offers offline downloads in place of the network lists once the no-network panel is
        /// hidden.
        /// </summary>
        private void NoNetGrid_Offline_Click(object sender, RoutedEventArgs e)
        {
            HideNoNetGridDialog();
            base.NavigationService.Navigate(
                    new Uri("/View/OfflineDownloadPage.xaml", UriKind.Relative));
        }
        #endregion

    }
}
