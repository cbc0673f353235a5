/*
 * Shows album categories as pivot tabs, fills a shared view model with each tab's albums from an
 * XML reply, and opens a detail page when an album is tapped. On arrival, OnNavigatedTo checks the
 * network and whether the first seven collections exist, then either fetches or only trims tabs. A
 * fetch goes through GetSelectedItem, whose callback stores the reply in App.AppXmlData and calls
 * GetIndexSecDataSource to copy collections and names into the view model and remove unused tabs.
 * The selected tab travels through App.SelectedId and the "selectedIndexid" entry, which
 * OnNavigatedFrom writes and GetSelectedItem reads back when App.isFromStone is set. Failures show
 * DataErrGrid, whose buttons go back, retry or open the offline page.
 */
using System;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using VelveNix.Model;
using VelveNix.ViewModel;
using VelveNix.Library.Controls;
using VelveNix.DataService;
using VelveNix.Library.Helper;

namespace VelveNix.View
{
    public partial class IndexSecondPage : PhoneApplicationPage
    {
        /// <summary>
        /// Shared view model from application resources. Its CurrentSmallAlbumCollection1..13 and
        /// Name1..13 hold the per-tab data, and whether any of the first seven collections is null
        /// decides throughout the page whether data must be fetched.
        /// </summary>
        private MainPageViewModel _mainVM;
        
        /// <summary>
        /// Taken from resources on the first tap only and reused after that. It receives the tapped
        /// album before the detail page opens.
        /// </summary>
        private AlbumViewModel _avm;
        
        /// <summary>
        /// Run-time state dictionary; OnNavigatedFrom writes the selected tab here before copying
        /// it to settings.
        /// </summary>
        PhoneApplicationService phoneAppServeice = PhoneApplicationService.Current;
       
        /// <summary>
        /// Persistent settings holding "selectedIndexid" and "useragent", both read back in
        /// GetSelectedItem.
        /// </summary>
        IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;

        /// <summary>
        /// Set to -1 on every arrival and overwritten only when GetSelectedItem restores a saved
        /// tab.
        /// </summary>
        int tempSelectedId;
        public IndexSecondPage()
        {
            try
            {
                this.InitializeComponent();               
                // The view model lives in application resources, so every page shares it. That is
                // why its collections may already be filled on a later visit and no request is
                // needed.
                _mainVM = Application.Current.Resources["MainPageViewModelDataSource"] as MainPageViewModel;
            }
            catch
            {
                base.NavigationService.Navigate(new Uri("/../MainPage.xaml", UriKind.RelativeOrAbsolute));
            }
        }
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
        }
        /// <summary>
        /// Shows the progress text and animation and makes the pivot ignore touches, so no tab or
        /// album can be used until CloseLoading runs.
        /// </summary>
        private void Loading()
        {
            loadProgressBar.IsShowText = Visibility.Visible;
            loadProgressBar.IsOnProgress = true;
            pivotIndexCategories.IsHitTestVisible = false;
        }
        /// <summary>
        /// Reverses Loading and also collapses the bar itself. It is called on both the success and
        /// the failure path of a fetch.
        /// </summary>
        private void CloseLoading()
        {
            loadProgressBar.IsShowText = Visibility.Collapsed;
            loadProgressBar.IsOnProgress = false;
            loadProgressBar.Visibility = Visibility.Collapsed;
            pivotIndexCategories.IsHitTestVisible = true;
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            try
            {
                
                // -1 marks that no saved tab has been restored during this visit.
                tempSelectedId = -1;
                if (App.CkeckNetWorkIsAvailable())
                {
                    // On a new visit the tab is taken from App.SelectedId, which IndexList_Tap
                    // updates before it leaves the page.
                    if (e.NavigationMode == System.Windows.Navigation.NavigationMode.New)
                    {
                        pivotIndexCategories.SelectedIndex = App.SelectedId;
                        // On the first visit the spinner is shown even when the data is present.
                        // In that case the else branch below closes it again at once.
                        if (App.isFirstGotoIndexSecondPage
                            || _mainVM.CurrentSmallAlbumCollection1 == null
                            || _mainVM.CurrentSmallAlbumCollection2 == null
                            || _mainVM.CurrentSmallAlbumCollection3 == null
                            || _mainVM.CurrentSmallAlbumCollection4 == null
                            || _mainVM.CurrentSmallAlbumCollection5 == null
                            || _mainVM.CurrentSmallAlbumCollection6 == null
                            || _mainVM.CurrentSmallAlbumCollection7 == null)
                        {
                            Loading();
                        }
                        // With data already held, no request is made. The tabs are only trimmed to
                        // the known category count, and the spinner shown above is closed.
                        if (_mainVM.CurrentSmallAlbumCollection1 == null
                            || _mainVM.CurrentSmallAlbumCollection2 == null
                            || _mainVM.CurrentSmallAlbumCollection3 == null
                            || _mainVM.CurrentSmallAlbumCollection4 == null
                            || _mainVM.CurrentSmallAlbumCollection5 == null
                            || _mainVM.CurrentSmallAlbumCollection6 == null
                            || _mainVM.CurrentSmallAlbumCollection7 == null)
                        {
                            GetSelectedItem();
                        }
                        else
                        {
                            SetItems();
                            CloseLoading();
                        }
                        // Later new visits skip the first-visit spinner and show it only when a
                        // collection is missing.
                        App.isFirstGotoIndexSecondPage = false;
                    }
                    else if (e.NavigationMode == NavigationMode.Back)
                    {
                        // On Back, a refetch with the spinner starts only when this condition
                        // holds. Otherwise the page stays as it was left.
                        if (_mainVM.CurrentSmallAlbumCollection1 == null
                            && _mainVM.CurrentSmallAlbumCollection2 == null
                            && _mainVM.CurrentSmallAlbumCollection3 == null
                            && _mainVM.CurrentSmallAlbumCollection4 == null
                            && _mainVM.CurrentSmallAlbumCollection5 == null
                            && _mainVM.CurrentSmallAlbumCollection6 == null
                            || _mainVM.CurrentSmallAlbumCollection7 == null)
                        {
                            Loading();
                            GetSelectedItem();
                        }
                    }
                }
                else
                {
                    // Offline, the tab is still restored and any data already in the view model
                    // stays visible. No request is made, and only missing data brings up the error
                    // panel.
                    pivotIndexCategories.SelectedIndex = App.SelectedId;
                    if (_mainVM.CurrentSmallAlbumCollection1 == null
                            || _mainVM.CurrentSmallAlbumCollection2 == null
                            || _mainVM.CurrentSmallAlbumCollection3 == null
                            || _mainVM.CurrentSmallAlbumCollection4 == null
                            || _mainVM.CurrentSmallAlbumCollection5 == null
                            || _mainVM.CurrentSmallAlbumCollection6 == null
                            || _mainVM.CurrentSmallAlbumCollection7 == null)
                    {
                        ShowDataErrDialog();
                    }
                }
                

            }
            catch
            {
                // Any exception during arrival sends the user to the main page instead.
                base.NavigationService.Navigate(new Uri("/../MainPage.xaml", UriKind.RelativeOrAbsolute));
            }
        }
        /// <summary>
        /// Hides the error panel and saves the selected tab so it can be restored later.
        /// </summary>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            HideDataErrDialog();
             // -1 means no tab is selected. In that case nothing is written, and the previously
             // saved value stays.
             if (pivotIndexCategories.SelectedIndex != -1)
             {
                phoneAppServeice.State["selectedIndexid"] = pivotIndexCategories.SelectedIndex;
                // Copying into isolated settings lets the value outlast the run. GetSelectedItem
                // reads it back only when App.isFromStone is set.
                settings["selectedIndexid"] = phoneAppServeice.State["selectedIndexid"];
                            }
            App.SaveState();
            // Cleared so that later fetches skip the restore step unless the flag is set again.
            App.isFromStone = false;
        }
        /// <summary>
        /// Removes trailing tabs so that the number of tabs equals IndexSCategories.Count. The
        /// removals assume the pivot holds tabs at indices 0 to 12; calling RemoveAt on the same
        /// index deletes from there to the end, because later tabs shift down. Example: 9
        /// categories give count 8, and four RemoveAt(9) calls drop tabs 9 to 12, leaving 9. A
        /// count of 12 removes nothing, and counts below 7 match no branch.
        /// </summary>
        private void SetItems()
        {
            int count = _mainVM.IndexSCategories.Count - 1;
            if (count == 7)
            {
                pivotIndexCategories.Items.RemoveAt(8);
                pivotIndexCategories.Items.RemoveAt(8);
                pivotIndexCategories.Items.RemoveAt(8);
                pivotIndexCategories.Items.RemoveAt(8);
                pivotIndexCategories.Items.RemoveAt(8);
            }
            if (count == 8)
            {
                pivotIndexCategories.Items.RemoveAt(9);
                pivotIndexCategories.Items.RemoveAt(9);
                pivotIndexCategories.Items.RemoveAt(9);
                pivotIndexCategories.Items.RemoveAt(9);

            }
            if (count == 9)
            {
                pivotIndexCategories.Items.RemoveAt(10);
                pivotIndexCategories.Items.RemoveAt(10);
                pivotIndexCategories.Items.RemoveAt(10);
            }
            // Only this test and the next one form an else-if pair. The earlier tests are separate
            // ifs, but the counts exclude each other, so at most one branch runs.
            if (count == 10)
            {
                pivotIndexCategories.Items.RemoveAt(11);
                pivotIndexCategories.Items.RemoveAt(11);
            }
            else if (count == 11)
            {
                pivotIndexCategories.Items.RemoveAt(12);
            }

        }
        /// <summary>
        /// Opens the detail page for the tapped album and records which tab the play came from.
        /// </summary>
        private void IndexList_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // Without a network the user gets a message, and no state is changed.
            if (!App.CkeckNetWorkIsAvailable())
            {
                MessageBox.Show(PromtMessage.NetworkIsNotVilable);
                return;
            }
            try
            {
                if (sender != null)
                {
                    // Remembered so that OnNavigatedTo reselects this tab on the next new visit.
                    App.SelectedId = pivotIndexCategories.SelectedIndex;
                    
                    if (_avm == null)
                    {
                        _avm = Application.Current.Resources["AlbumViewModelDataSource"] as AlbumViewModel;
                    }
                    

                    // The tapped StackPanel's DataContext is the album. A failed cast throws, the
                    // empty catch swallows it, and no navigation happens.
                    _avm.SmallCurrentAlbum = ((sender as StackPanel).DataContext as SmallAlbum);

                    // Tab 0 is matched against _mainVM.Focus, the source that
                    // GetIndexSecDataSource gives collection 1.
                    if (pivotIndexCategories.SelectedIndex == 0)
                    {
                        // An existing "15" origin is kept. Otherwise the type becomes "1" for the
                        // first tab and "2" for the others.
                        if (App.VvData.PlayLog_From_Type != "15")
                        {
                            App.VvData.PlayLog_From_Type = "1";
                        }
                        // The sub type is the album's 1-based position among the first seven Focus
                        // albums, matched by Title. Example: a match at i = 2 gives "3". With no
                        // match, the previous sub type stays.
                        for (int i = 0; i < 7; i++)
                        {
                            if (_avm.SmallCurrentAlbum.Title == _mainVM.Focus.SmallAlbumCollection[i].Title)
                            {
                                App.VvData.PlayLog_From_Sub_Type = (i + 1).ToString();
                                break;
                            }
                        }
                    }
                    else
                    {
                        if (App.VvData.PlayLog_From_Type != "15")
                        {
                            App.VvData.PlayLog_From_Type = "2";
                        }                     
                        // For the other tabs the sub type is the Prefecture_id of the category at
                        // the same index, so tab n pairs with IndexSCategories[n].
                        App.VvData.PlayLog_From_Sub_Type = _mainVM.IndexSCategories[pivotIndexCategories.SelectedIndex].Prefecture_id.ToString();
                    }
                    
                    base.NavigationService.Navigate(new Uri("/View/DetailPage.xaml", UriKind.RelativeOrAbsolute));
                }
            }
            catch
            {
            }
        }
       
        private void pivotIndexCategories_Loaded(object sender, RoutedEventArgs e)
        {

        }
        /// <summary>
        /// While any of the first seven collections is missing, a tab change sets IsShow1 for tab 0
        /// and IsShow2 for any other tab. Once all seven exist, this handler does nothing.
        /// </summary>
        private void pivotIndexCategories_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_mainVM.CurrentSmallAlbumCollection1 == null
                            || _mainVM.CurrentSmallAlbumCollection2 == null
                            || _mainVM.CurrentSmallAlbumCollection3 == null
                            || _mainVM.CurrentSmallAlbumCollection4 == null
                            || _mainVM.CurrentSmallAlbumCollection5 == null
                            || _mainVM.CurrentSmallAlbumCollection6 == null
                            || _mainVM.CurrentSmallAlbumCollection7 == null)
            {
                if ((sender as Pivot).SelectedIndex == 0)
                {
                    _mainVM.IsShow1 = true;
                }
                else
                {
                    _mainVM.IsShow2 = true;
                }
            }
           
        }
       
        /// <summary>
        /// Runs from the fetch callback after App.AppXmlData is set. It copies category collections
        /// and names into the view model and trims tabs.
        /// </summary>
        private void GetIndexSecDataSource()
        {
            try
            {
            // Read again from resources rather than relying on the field.
            _mainVM = Application.Current.Resources["MainPageViewModelDataSource"] as MainPageViewModel;

            // The category list is built only when it is null. An existing list is kept even after
            // a new reply arrives.
            if (_mainVM.IndexSCategories == null)
            {
                _mainVM.OnGetAllIndexCategories();
            }
            // Collection 1 comes from Focus, not IndexSCategories[0], and collections 2 to 7 take
            // entries 1 to 6. With fewer than seven entries the indexer throws, and the catch
            // below handles it.
            _mainVM.CurrentSmallAlbumCollection1 = _mainVM.Focus.SmallAlbumCollection;
            _mainVM.Name1 = _mainVM.Focus.Name;

            _mainVM.CurrentSmallAlbumCollection2 = _mainVM.IndexSCategories[1].SmallAlbumCollection;
            _mainVM.Name2 = _mainVM.IndexSCategories[1].Name;

            _mainVM.CurrentSmallAlbumCollection3 = _mainVM.IndexSCategories[2].SmallAlbumCollection;
            _mainVM.Name3 = _mainVM.IndexSCategories[2].Name;

            _mainVM.CurrentSmallAlbumCollection4 = _mainVM.IndexSCategories[3].SmallAlbumCollection;
            _mainVM.Name4 = _mainVM.IndexSCategories[3].Name;

            _mainVM.CurrentSmallAlbumCollection5 = _mainVM.IndexSCategories[4].SmallAlbumCollection;
            _mainVM.Name5 = _mainVM.IndexSCategories[4].Name;

            _mainVM.CurrentSmallAlbumCollection6 = _mainVM.IndexSCategories[5].SmallAlbumCollection;
            _mainVM.Name6 = _mainVM.IndexSCategories[5].Name;

            _mainVM.CurrentSmallAlbumCollection7 = _mainVM.IndexSCategories[6].SmallAlbumCollection;
            _mainVM.Name7 = _mainVM.IndexSCategories[6].Name;

          
            // IndexSCategories
            int count = _mainVM.IndexSCategories.Count - 1;
            // Each branch fills collections 8 up to count + 1 from entries 7 up to count and trims
            // tabs the same way SetItems does. Example: 11 entries give count 10, so collections 8
            // to 11 come from entries 7 to 10, and two RemoveAt(11) calls leave 11 tabs.
            if (count == 7)
            {

                _mainVM.CurrentSmallAlbumCollection8 = _mainVM.IndexSCategories[7].SmallAlbumCollection;
                _mainVM.Name8 = _mainVM.IndexSCategories[7].Name;
                pivotIndexCategories.Items.RemoveAt(8);
                pivotIndexCategories.Items.RemoveAt(8);
                pivotIndexCategories.Items.RemoveAt(8);
                pivotIndexCategories.Items.RemoveAt(8);
                pivotIndexCategories.Items.RemoveAt(8);
            }
            if (count == 8)
            {
                _mainVM.CurrentSmallAlbumCollection8 = _mainVM.IndexSCategories[7].SmallAlbumCollection;
                _mainVM.Name8 = _mainVM.IndexSCategories[7].Name;
                _mainVM.CurrentSmallAlbumCollection9 = _mainVM.IndexSCategories[8].SmallAlbumCollection;
                _mainVM.Name9 = _mainVM.IndexSCategories[8].Name;
                pivotIndexCategories.Items.RemoveAt(9);
                pivotIndexCategories.Items.RemoveAt(9);
                pivotIndexCategories.Items.RemoveAt(9);
                pivotIndexCategories.Items.RemoveAt(9);
            }
            if (count == 9)
            {
                _mainVM.CurrentSmallAlbumCollection8 = _mainVM.IndexSCategories[7].SmallAlbumCollection;
                _mainVM.Name8 = _mainVM.IndexSCategories[7].Name;
                _mainVM.CurrentSmallAlbumCollection9 = _mainVM.IndexSCategories[8].SmallAlbumCollection;
                _mainVM.Name9 = _mainVM.IndexSCategories[8].Name;
                _mainVM.CurrentSmallAlbumCollection10 = _mainVM.IndexSCategories[9].SmallAlbumCollection;
                _mainVM.Name10 = _mainVM.IndexSCategories[9].Name;
                pivotIndexCategories.Items.RemoveAt(10);
                pivotIndexCategories.Items.RemoveAt(10);
                pivotIndexCategories.Items.RemoveAt(10);
            }
            if (count == 10)
            {
                _mainVM.CurrentSmallAlbumCollection8 = _mainVM.IndexSCategories[7].SmallAlbumCollection;
                _mainVM.Name8 = _mainVM.IndexSCategories[7].Name;
                _mainVM.CurrentSmallAlbumCollection9 = _mainVM.IndexSCategories[8].SmallAlbumCollection;
                _mainVM.Name9 = _mainVM.IndexSCategories[8].Name;
                _mainVM.CurrentSmallAlbumCollection10 = _mainVM.IndexSCategories[9].SmallAlbumCollection;
                _mainVM.Name10 = _mainVM.IndexSCategories[9].Name;
                _mainVM.CurrentSmallAlbumCollection11 = _mainVM.IndexSCategories[10].SmallAlbumCollection;
                _mainVM.Name11 = _mainVM.IndexSCategories[10].Name;
                pivotIndexCategories.Items.RemoveAt(11);
                pivotIndexCategories.Items.RemoveAt(11);
            }
            else if (count == 11)
            {
                _mainVM.CurrentSmallAlbumCollection8 = _mainVM.IndexSCategories[7].SmallAlbumCollection;
                _mainVM.Name8 = _mainVM.IndexSCategories[7].Name;
                _mainVM.CurrentSmallAlbumCollection9 = _mainVM.IndexSCategories[8].SmallAlbumCollection;
                _mainVM.Name9 = _mainVM.IndexSCategories[8].Name;
                _mainVM.CurrentSmallAlbumCollection10 = _mainVM.IndexSCategories[9].SmallAlbumCollection;
                _mainVM.Name10 = _mainVM.IndexSCategories[9].Name;
                _mainVM.CurrentSmallAlbumCollection11 = _mainVM.IndexSCategories[10].SmallAlbumCollection;
                _mainVM.Name11 = _mainVM.IndexSCategories[10].Name;
                _mainVM.CurrentSmallAlbumCollection12 = _mainVM.IndexSCategories[11].SmallAlbumCollection;
                _mainVM.Name12 = _mainVM.IndexSCategories[11].Name;
                pivotIndexCategories.Items.RemoveAt(12);
            }
            else if (count == 12)
            {
                // With 13 entries all thirteen collections are filled and no tab is removed.
                _mainVM.CurrentSmallAlbumCollection8 = _mainVM.IndexSCategories[7].SmallAlbumCollection;
                _mainVM.Name8 = _mainVM.IndexSCategories[7].Name;
                _mainVM.CurrentSmallAlbumCollection9 = _mainVM.IndexSCategories[8].SmallAlbumCollection;
                _mainVM.Name9 = _mainVM.IndexSCategories[8].Name;
                _mainVM.CurrentSmallAlbumCollection10 = _mainVM.IndexSCategories[9].SmallAlbumCollection;
                _mainVM.Name10 = _mainVM.IndexSCategories[9].Name;
                _mainVM.CurrentSmallAlbumCollection11 = _mainVM.IndexSCategories[10].SmallAlbumCollection;
                _mainVM.Name11 = _mainVM.IndexSCategories[10].Name;
                _mainVM.CurrentSmallAlbumCollection12 = _mainVM.IndexSCategories[11].SmallAlbumCollection;
                _mainVM.Name12 = _mainVM.IndexSCategories[11].Name;
                _mainVM.CurrentSmallAlbumCollection13 = _mainVM.IndexSCategories[12].SmallAlbumCollection;
                _mainVM.Name13 = _mainVM.IndexSCategories[12].Name;
            }
            // The spinner closes only after every assignment has succeeded.
            CloseLoading();
            }
            catch 
            {
                // Any exception, such as too few entries, ends the loading state and shows the
                // error panel.
                CloseLoading();
                ShowDataErrDialog();
            }
          
        }
        /// <summary>
        /// Requests the category XML, first restoring saved state when App.isFromStone is set.
        /// </summary>
        private void GetSelectedItem()
        {
            try
            {

                if (App.isFromStone)
                {
                    // Restores the application state, then the saved tab and the stored user
                    // agent, before the request is built.
                    App.LoadState();
                    if (settings.Contains("selectedIndexid"))
                    {
                        settings.TryGetValue<int>("selectedIndexid", out tempSelectedId);
                        // The restored tab is applied at once, and tempSelectedId keeps the value.
                        pivotIndexCategories.SelectedIndex = tempSelectedId;
                    }
                    if (settings.Contains("useragent"))
                    {
                        string userAgent;
                        settings.TryGetValue<string>("useragent", out userAgent);                  
                        DeviceInfo.UserAgent = userAgent;
                    }
                }
                // The URL is built by UrlHelper from "iface5" and the device id. The app version
                // is appended, then the manufacturer and device name joined by a space.
                string url1 = UrlHelper.MakeSimpleRequestUrl("iface5", App.CurrentContext.Did)
                    + "&version="
                    + App.Version
                    + "&ua="
                    + DeviceInfo.GetDeviceManufacturer()
                    + " "
                    + DeviceInfo.GetDeviceName();

                Uri uri1 = new Uri(url1);
                // The request is asynchronous. The spinner stays until the callback closes it,
                // either directly or through GetIndexSecDataSource.
                CommonDataService.GetXmlData(uri1, (xDoc, except) =>
                {                    
                    // Only a reply without an exception replaces App.AppXmlData and fills the
                    // tabs. A failed reply closes the spinner and shows the error panel, whose
                    // refresh asks again.
                    if (except == null)
                    {
                        App.AppXmlData = xDoc;
                        GetIndexSecDataSource();
                    }
                    else
                    {
                        CloseLoading();
                        ShowDataErrDialog();
                    }

                });
            }
            catch
            { }
        }
        /// <summary>
        /// The error panel only changes visibility; its buttons decide what happens next.
        /// </summary>
        private void ShowDataErrDialog()
        {
            DataErrGrid.Visibility = Visibility.Visible;
        }
        private void HideDataErrDialog()
        {
            DataErrGrid.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// OK leaves the page by going back.
        /// </summary>
        private void DataErrGrid_OK_Click(object sender, RoutedEventArgs e)
        {
            base.NavigationService.GoBack();
        }
        /// <summary>
        /// Retry repeats the new-visit path without the first-visit spinner and without SetItems.
        /// It fetches only when a collection is still missing, and offline it shows the panel
        /// again.
        /// </summary>
        private void DataErrGrid_Refresh_Click(object sender, RoutedEventArgs e)
        {
            HideDataErrDialog();

            try
            {
                if (App.CkeckNetWorkIsAvailable())
                {
                    pivotIndexCategories.SelectedIndex = App.SelectedId;
                    if (_mainVM.CurrentSmallAlbumCollection1 == null
                            || _mainVM.CurrentSmallAlbumCollection2 == null
                            || _mainVM.CurrentSmallAlbumCollection3 == null
                            || _mainVM.CurrentSmallAlbumCollection4 == null
                            || _mainVM.CurrentSmallAlbumCollection5 == null
                            || _mainVM.CurrentSmallAlbumCollection6 == null
                            || _mainVM.CurrentSmallAlbumCollection7 == null)
                    {
                        Loading();
                        GetSelectedItem();
                    }
                    // Cleared as in OnNavigatedTo, so a later new visit skips the first-visit
                    // spinner.
                    App.isFirstGotoIndexSecondPage = false;
                }
                else
                {
                    pivotIndexCategories.SelectedIndex = App.SelectedId;
                    if (_mainVM.CurrentSmallAlbumCollection1 == null
                            || _mainVM.CurrentSmallAlbumCollection2 == null
                            || _mainVM.CurrentSmallAlbumCollection3 == null
                            || _mainVM.CurrentSmallAlbumCollection4 == null
                            || _mainVM.CurrentSmallAlbumCollection5 == null
                            || _mainVM.CurrentSmallAlbumCollection6 == null
                            || _mainVM.CurrentSmallAlbumCollection7 == null)
                    {
                        ShowDataErrDialog();
                    }
                }


            }
            catch
            {
                // Any exception during the retry sends the user to the main page.
                base.NavigationService.Navigate(new Uri("/../MainPage.xaml", UriKind.RelativeOrAbsolute));
            }
        }

        /// <summary>
        /// Lets the user switch to the offline download page instead of retrying.
        /// </summary>
        private void DataErrGrid_Offline_Click(object sender, RoutedEventArgs e)
        {
            base.NavigationService.Navigate(new Uri("/View/OfflineDownloadPage.xaml", UriKind.RelativeOrAbsolute));
        }

       
    }
}
