/*
 * Shows the play history held in MainPageViewModel.PlayRecords and switches the application bar
 * between a normal mode and an edit mode. In edit mode the records show check boxes, and the
 * checked ones can be deleted from local storage. Tapping a record loads that album's saved info
 * into static fields on App, asks about cellular data according to the reminder setting from
 * NetworkCheck, and then navigates to the player. The shared view models come from application
 * resources, and the page uses isCanEdit and isEverShow3GDialog to keep its state across these
 * handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace VelveNix.View
{
    public partial class PlayRecordsPage : PhoneApplicationPage
    {
        /// <summary>
        /// Fetched from application resources on each tap; it carries the tapped album to the
        /// player page.
        /// </summary>
        private ViewModel.AlbumViewModel _avm = null;
        /// <summary>
        /// Fetched lazily on the first navigation to the page; every later handler assumes it is
        /// set.
        /// </summary>
        private ViewModel.MainPageViewModel _mainVM = null;
        private string networkType;
        /// <summary>
        /// Records whether the cellular prompt was already shown, or accepted, during the current
        /// visit. Both navigation overrides reset it, so a new visit asks again.
        /// </summary>
        private bool isEverShow3GDialog = false;

        /// <summary>
        /// True while check boxes are shown; it stops OnNavigatedTo from reloading records and
        /// discarding the check state.
        /// </summary>
        bool isCanEdit = false;

        public PlayRecordsPage()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            isEverShow3GDialog = false;
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            // Reset here as well as in OnNavigatedFrom, because the page instance can survive back
            // navigation.
            isEverShow3GDialog = false;
            if (_mainVM == null)
                _mainVM = App.Current.Resources["MainPageViewModelDataSource"] as ViewModel.MainPageViewModel;
            if (!isCanEdit)
                GetRecords();
            // A null or empty list shows the empty-state panel and hides the application bar.
            if (_mainVM.PlayRecords == null || _mainVM.PlayRecords.Count == 0)
            {
                ShowNoHistory();
            }
            else
            {
                ShowHistory();
            }
        }

        protected override void OnNavigatingFrom(System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
        }

        private void GetRecords()
        {
            _mainVM.GetPlayRecords.Execute(null);
        }

        private void Record_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // Stops early when no network is available, before any App state is changed.
            if (!App.CkeckNetWorkIsAvailable())
            {
                MessageBox.Show(Library.Helper.PromtMessage.NetworkIsNotVilable);
                return;
            }
            networkType = Library.Helper.NetworkHelper.GetNetWorkType();
            try
            {
                
                // Any source type except "15" is replaced with "5" and a sub-type of "0"; "15" is
                // left exactly as it was.
                if (App.VvData.PlayLog_From_Type != "15") 
                {
                    App.VvData.PlayLog_From_Type = "5";
                    App.VvData.PlayLog_From_Sub_Type = "0";
                }

                _avm = App.Current.Resources["AlbumViewModelDataSource"] as ViewModel.AlbumViewModel;

                _avm.SmallCurrentAlbum = (sender as Image).DataContext as Model.SmallAlbum;

                // The saved album XML is looked up by the record's first TV id. Only its first
                // episode element supplies the URL, id, title and start and end times. A missing
                // element throws, and the empty catch below then drops the tap without a message.
                var node = Library.Helper.LocalFileHelper.GetAlbumInfo(_avm.SmallCurrentAlbum.First_Tv_ID);

                App.InitUrl = node.Element("episodes").Element("episode").Element("url").Value;
                App.TV_ID = node.Element("episodes").Element("episode").Element("tv_id").Value;
                App.VedioTitle = node.Element("episodes").Element("episode").Element("tv_name").Value;
                App.Start_Time = Library.Helper.Utility.ToInt32(node.Element("episodes").Element("episode").Element("start_time").Value);
                App.End_Time = Library.Helper.Utility.ToInt32(node.Element("episodes").Element("episode").Element("end_time").Value);
                _avm.CurrentPosition = null;
                App.CurrentAlbum = node;
                App.AlbumID = _avm.SmallCurrentAlbum.Id;
                App.CategoryID = _avm.SmallCurrentAlbum.CategoryId;

                App.FromPlay = true;

                // Long titles are cut: a 40-character title becomes its first 30 characters plus
                // "...", 33 in total. Titles of 31 or 32 characters are kept whole.
                if (App.VedioTitle.Length > 32)
                {
                    App.VedioTitle = App.VedioTitle.Substring(0, 30) + "...";
                }
                // Only CDMA and GSM go through the reminder logic; every other network type plays
                // at once.
                if (networkType == "CDMA" || networkType == "GSM")
                {


                    string remindString = VelveNix.Helper.NetworkCheck.GetRemindType();
                    bool isRemindGSM = VelveNix.Helper.NetworkCheck.IsRemindGSM(networkType);
                    // In Once mode, IsRemindGSM returns App.IsReminded, so the first tap shows the
                    // prompt and sets App.IsReminded. After that, taps take the isRemindGSM ==
                    // true branch and play without asking.
                    if (remindString == "Once" && isRemindGSM == false)
                    {
                        if (isEverShow3GDialog == true)
                        {
                            NavigationService.Navigate(new Uri("/View/Player.xaml", UriKind.RelativeOrAbsolute));
                        }
                        else
                        {
                            if (MessageBox.Show(Library.Helper.PromtMessage.GSMCDMA, Library.Helper.PromtMessage.GSMCDMAHint, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                            {
                                NavigationService.Navigate(new Uri("/View/Player.xaml", UriKind.RelativeOrAbsolute));
                            }
                            // Set whether the user chose OK or Cancel, so a later tap on this page
                            // skips the prompt and plays.
                            isEverShow3GDialog = true;
                        }
                        App.IsReminded = true;
                    }
                    else if (remindString == "Once" && isRemindGSM == true)
                    {
                        NavigationService.Navigate(new Uri("/View/Player.xaml", UriKind.RelativeOrAbsolute));
                    }
                    else if (remindString == "Never")
                    {
                        NavigationService.Navigate(new Uri("/View/Player.xaml", UriKind.RelativeOrAbsolute));
                    }
                    else if (remindString == "EveryTime")
                    {
                        // In EveryTime mode, an OK is remembered only for this visit. A Cancel
                        // clears the flag, so the next tap asks again.
                        if (isEverShow3GDialog == true)
                        {
                            NavigationService.Navigate(new Uri("/View/Player.xaml", UriKind.RelativeOrAbsolute));
                        }
                        else if (MessageBox.Show(Library.Helper.PromtMessage.GSMCDMA, Library.Helper.PromtMessage.GSMCDMAHint, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                        {
                            isEverShow3GDialog = true;
                            NavigationService.Navigate(new Uri("/View/Player.xaml", UriKind.RelativeOrAbsolute));
                        }
                        else
                        {
                            isEverShow3GDialog = false;
                        }
                    }
                }
                else
                {
                    NavigationService.Navigate(new Uri("/View/Player.xaml", UriKind.RelativeOrAbsolute));
                }
            }
            catch { }
        }

        /// <summary>
        /// Asks for confirmation before DeleteChoosed removes the checked records.
        /// </summary>
        private void DeleteCheckHistory(object sender, EventArgs e)
        {
            MessageBoxResult result = MessageBox.Show(Library.Helper.PromtMessage.ClearHistory, Library.Helper.PromtMessage.AppHint, MessageBoxButton.OKCancel);
            if (result == MessageBoxResult.OK)
                DeleteChoosed();
        }

        /// <summary>
        /// Loops over a copy of PlayRecords so that items can be removed from the live collection
        /// during the loop. When the list box holds a single item, the whole stored history is
        /// cleared and PlayRecords is set to null. Otherwise each checked record is deleted from
        /// storage by its first TV id and removed from the list. Exceptions are swallowed.
        /// </summary>
        private void DeleteChoosed()
        {
            try
            {
                List<Model.SmallAlbum> newAlbums = _mainVM.PlayRecords.ToList();
                newAlbums.ForEach(item =>
                {
                    if (item.IsRecordChecked)
                    {
                        if (lbRecords.Items.Count == 1)
                        {
                            Library.Helper.LocalFileHelper.HistoryClear();
                            this._mainVM.PlayRecords = null;
                            ShowNoHistory();
                        }
                        else
                        {
                            Library.Helper.LocalFileHelper.HistoryDelete(item.First_Tv_ID);
                            _mainVM.PlayRecords.Remove(item);
                            if (_mainVM.PlayRecords.Count == 0) ShowNoHistory();
                        }
                    }
                });
            }
            catch { }
        }

        /// <summary>
        /// Shows the empty-state text, hides the application bar and makes the scroll area ignore
        /// taps.
        /// </summary>
        private void ShowNoHistory()
        {
            this.noRecords.Visibility = Visibility.Visible;
            this.ApplicationBar.IsVisible = false;
            scrollviewer.IsHitTestVisible = false;
        }

        private void ShowHistory()
        {
            this.noRecords.Visibility = Visibility.Collapsed;
            this.ApplicationBar.IsVisible = true;
            scrollviewer.IsHitTestVisible = true;
        }

        /// <summary>
        /// Leaves edit mode. Both handlers are detached before the bar is cleared, so that
        /// EditHistory, which attaches them again, leaves each button with a single subscription.
        /// The check boxes are hidden and unchecked. When records remain, a newly created edit
        /// button wired to EditHistory is put back; otherwise the bar is hidden.
        /// </summary>
        private void UnCheckHistory(object sender, EventArgs e)
        {
            isCanEdit = false;
            if (ApplicationBar.Buttons.Count > 0)
            {
                button1.Click -= DeleteCheckHistory;
                button2.Click -= UnCheckHistory;
                ApplicationBar.Buttons.Clear();
            }
            _mainVM.PlayRecords.ToList().ForEach(item =>
            {
                item.IsRecordVisible = Visibility.Collapsed;
                item.IsRecordChecked = false;
            });
            if (this.noRecords.Visibility == System.Windows.Visibility.Collapsed)
            {
                ApplicationBarIconButton editButton = new ApplicationBarIconButton();
                editButton.IconUri = new Uri("/icons/dordator.edit.png", UriKind.Relative);
                editButton.Text = "编辑";
                if (!ApplicationBar.Buttons.Contains(editButton))
                {
                    ApplicationBar.Buttons.Add(editButton);
                    editButton.Click += EditHistory;
                }
                editButton.IsEnabled = true;
            }
            else
            {
                ApplicationBar.IsVisible = false;
            }
        }

        /// <summary>
        /// Enters edit mode. It reloads the records, shows unchecked check boxes and replaces the
        /// bar with the reused delete and cancel buttons. The bar is cleared first, so both buttons
        /// are added and wired each time.
        /// </summary>
        private void EditHistory(object sender, EventArgs e)
        {
            isCanEdit = true;
            if (ApplicationBar.Buttons.Count > 0)
            {
                ApplicationBar.Buttons.Clear();
            }
            GetRecords();
            _mainVM.PlayRecords.ToList().ForEach(item =>
            {
                item.IsRecordChecked = false;
                item.IsRecordVisible = Visibility.Visible;
            });
            button1.IconUri = new Uri("/icons/dordator.delete.png", UriKind.Relative);
            button1.Text = "删除";
            if (!ApplicationBar.Buttons.Contains(button1))
            {
                ApplicationBar.Buttons.Add(button1);
                button1.Click += DeleteCheckHistory;
            }
            // Delete starts disabled until OneHistory_Checked enables it.
            button1.IsEnabled = false;
            button2.IconUri = new Uri("/icons/dordator.cancel.png", UriKind.Relative);
            button2.Text = "取消";
            if (!ApplicationBar.Buttons.Contains(button2))
            {
                ApplicationBar.Buttons.Add(button2);
                button2.Click += UnCheckHistory;
            }
            button2.IsEnabled = true;
        }

        /// <summary>
        /// Reused across edit sessions; button1 deletes and button2 cancels.
        /// </summary>
        ApplicationBarIconButton button1 = new ApplicationBarIconButton();
        ApplicationBarIconButton button2 = new ApplicationBarIconButton();

        /// <summary>
        /// Finds the record's index in lbRecords.Items and sets the same index in PlayRecords,
        /// which assumes both lists are in the same order. Once enabled, Delete stays enabled;
        /// unchecking never disables it.
        /// </summary>
        private void OneHistory_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!button1.IsEnabled)
            {
                button1.IsEnabled = true;
            }
            ListBoxItem item = lbRecords.ItemContainerGenerator.ContainerFromItem((sender as CheckBox).DataContext) as ListBoxItem;
            var album = (item.Content as Model.SmallAlbum);
            int i = lbRecords.Items.IndexOf(album);
            _mainVM.PlayRecords[i].IsRecordChecked = true;
        }

        /// <summary>
        /// Clears the flag on the matching PlayRecords entry, using the same index lookup as
        /// OneHistory_Checked.
        /// </summary>
        private void OneHistory_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            ListBoxItem item = lbRecords.ItemContainerGenerator.ContainerFromItem((sender as CheckBox).DataContext) as ListBoxItem;
            var album = (item.Content as Model.SmallAlbum);
            int i = lbRecords.Items.IndexOf(album);
            _mainVM.PlayRecords[i].IsRecordChecked = false;
        }
    }
}
