/*
 * Shows finished offline videos and running background downloads in two pivot tabs, and lets the
 * user delete selected items in an edit mode. On arrival the page loads the downloaded videos,
 * shows free isolated storage, and subscribes to each request in BackgroundTransferService.
 * UpdateRequestList rebuilds a display list of DownloadRequestsModel wrappers from those requests.
 * Status events pass through ProcessTransfer, which files a finished download into the "velvenixs"
 * folder, records it as downloaded and shows a toast, after which UpdateUI redraws the tab. The
 * isCanEdit flag and the two shared app bar buttons carry edit-mode state between handlers, and
 * subscriptions made on arrival are released when the page is left.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using Coding4Fun.Phone.Controls;
using Microsoft.Phone.BackgroundTransfer;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using VelveNix.ViewModel;
using VelveNix.Library.Helper;
using VelveNix.Model;

#endregion

namespace VelveNix.View
{
    public partial class OfflineDownloadPage : PhoneApplicationPage
    {
        /// <summary>
        /// Set from application resources only when a downloaded video is tapped, to pass the
        /// chosen album to the player page.
        /// </summary>
        AlbumViewModel _avm;
        OfflineDownloadViewModel _offlineDownloadVM;
         /// <summary>
         /// True while the delete checkboxes are shown; it stops progress events from rebuilding
         /// the list and stops OnNavigatedTo from reloading downloaded videos.
         /// </summary>
         bool isCanEdit;
        // The request objects that carry this page's handlers; released when the page is left.
        List<BackgroundTransferRequest> _handledRequests = new List<BackgroundTransferRequest>();
        /// <summary>
        /// Delete button of edit mode, reused for both tabs: EditFiles attaches the delete handler
        /// for the current tab, and the check handlers enable it only while at least one item is
        /// checked.
        /// </summary>
        private ApplicationBarIconButton button1 = new ApplicationBarIconButton();
        /// <summary>
        /// Cancel button of edit mode; its Click handler leaves edit mode for whichever tab it was
        /// attached for.
        /// </summary>
        private ApplicationBarIconButton button2 = new ApplicationBarIconButton();
        public OfflineDownloadPage()
        {
            InitializeComponent();

            // The field is still null in the constructor, so the page always takes the shared
            // instance held in application resources, whose collections outlive this page object.
            if (_offlineDownloadVM == null)
            {
                _offlineDownloadVM = Application.Current.Resources["OfflineDownloadViewModelDataSource"] as OfflineDownloadViewModel;
            }
        }
        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            // OnNavigatedTo subscribes fresh request objects on every visit, so these are let go.
            foreach (BackgroundTransferRequest request in _handledRequests)
            {
                request.TransferStatusChanged -= transfer_TransferStatusChanged;
                request.TransferProgressChanged -= transfer_TransferProgressChanged;
                // Handlers are detached before Dispose so a disposed request can no longer call
                // back into this page.
                request.Dispose();
            }
            // Emptying the list keeps the next departure from detaching and disposing these same
            // objects a second time.
            _handledRequests.Clear();
        }
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            if (_offlineDownloadVM.DownloadedVideo == null)
            {
                _offlineDownloadVM.DownloadedVideo = new System.Collections.ObjectModel.ObservableCollection<SmallAlbum>();
            }
            // The stored list is reloaded only on a fresh navigation outside edit mode; coming
            // back to the page keeps the existing collection and its check states.
            if (!isCanEdit&& e.NavigationMode == System.Windows.Navigation.NavigationMode.New)
            {
                _offlineDownloadVM.GetDownloadedVideos();
            }

            // The long is divided by integers before the float step, so fractions are dropped:
            // 5,368,709,120 free bytes give 5,242,880 KB, then 5120 MB, then "5.00" GB.
            long freespace = IsolatedStorageFile.GetUserStoreForApplication().AvailableFreeSpace / 1024;//以KB为单位
            float freespaceM = freespace / (1024);//从kb换算为mb
            string result = (freespaceM / 1024.0F).ToString("#0.00");//换算为GB,保留两位小数点
            this.txtSpaceMsg.Text = "存储空间：剩余" + result + "GB";
            this.txtSpaceMsg2.Text = "存储空间：剩余" + result + "GB";

            if (_offlineDownloadVM.TransferRequests == null)
            {
                // UpdateRequestList calls Clear on this collection without a null check, so it
                // must exist before InitialTransferStatusCheck runs.
                _offlineDownloadVM.TransferRequests = new System.Collections.ObjectModel.ObservableCollection<DownloadRequestsModel>();
            }
            // Subscribing and processing first lets transfers that finished while the page was
            // closed be filed before UpdateUI draws the tabs.
            InitialTransferStatusCheck();
            UpdateUI();
        }
        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            // With one or zero entries the default back navigation runs unchanged.
            if (NavigationService.BackStack.Count() == 1)
            {
                return;
            }
            int count = NavigationService.BackStack.Count();
            // RemoveBackEntry drops the newest entry, so count minus one calls leave only the
            // oldest; with 4 entries, 3 are removed and back returns to the first page.
            for (int i = 1; i < count; i++)
            {
                NavigationService.RemoveBackEntry();
            }
        }

        /// <summary>
        /// Disposes the request objects held by the previous wrappers, then builds one wrapper per
        /// service request with title, image, percent, sizes, bar width and status text, so the
        /// list always mirrors the service queue.
        /// </summary>
        private void UpdateRequestList()
        {
            if (_offlineDownloadVM.TransferRequests != null)
            {
                foreach (DownloadRequestsModel item in _offlineDownloadVM.TransferRequests)
                {
                    item.TransferRequest.Dispose();
                }
            }

            _offlineDownloadVM.TransferRequests.Clear();

            foreach (BackgroundTransferRequest request in BackgroundTransferService.Requests)
            {
                //获取更多信息展示
                DownloadRequestsModel drm = new DownloadRequestsModel();
                drm.TransferRequest = request;

                if (drm.Title == null || drm.Title == "")
                {
                    // The Tag must hold at least two parts separated by '_': the first is used as
                    // the title, the second as the image URL. Titles longer than 7 characters
                    // become their first 6 plus "...", so a 10-character title shows 9 characters.
                    drm.Title = request.Tag.Split('_').First();//若直接从数据库中查询数据比较费事，这里就用缓存获取标题的方法，暂时如此最费事的方式是在背景下载模块后台进行字段的写入
                    if (drm.Title.Length > 7)
                        drm.Title = drm.Title.Substring(0, 6) + "...";
                }
                if (drm.ImgUrl == null || drm.ImgUrl == "")
                    drm.ImgUrl = request.Tag.Split('_').ElementAt(1);//若直接从数据库中查询数据比较费事，这里就用缓存获取标题的方法，最费事的方式是在背景下载模块后台进行字段的写入
                // Both byte counts are long, so the division by 1024 truncates before the float
                // conversion; 1,500 bytes count as 1 KB.
                float totalKB = (request.TotalBytesToReceive / 1024);
                float receivedKB = (request.BytesReceived / 1024);


                // A zero total would make the division yield infinity or NaN, so no percent is
                // shown. Otherwise 2048 KB of 8192 KB gives 25 and the text "(25.00%)".
                if (totalKB == 0)//0和正无穷会报错
                    drm.DownloadPercent = "";
                else
                {
                    float percentDone = (receivedKB / totalKB) * 100f;
                    var percent = percentDone.ToString("#0.00");

                    drm.DownloadPercent = "(" + percent + "%)";


                }

                // Received size in three bands: under 1024 bytes shows "0KB", 1 to 1023 KB show
                // whole KB such as "512KB", and larger values show MB, e.g. 3,145,728 bytes give
                // 3072 KB and "3.00MB".
                float f = (request.BytesReceived / 1024);
                if (request.BytesReceived >= 0 && request.BytesReceived < 1024)
                {
                    drm.MBytesReceieved = "0KB";
                }
                else if (f >= 1 && f < 1024)
                {
                    drm.MBytesReceieved = f + "KB";
                }
                else
                {
                    drm.MBytesReceieved = (f / 1024).ToString("#0.00") + "MB";
                }
                // The total uses the same bands with a leading "/", so together with the received
                // text it reads like "3.00MB/10.00MB".
                if (drm.TotalMBytes == null || drm.TotalMBytes == "")
                {
                    int len = (int)(request.TotalBytesToReceive / 1024);
                    if (request.TotalBytesToReceive >= 0 && request.TotalBytesToReceive < 1024)
                    {
                        drm.TotalMBytes = "/0KB";
                    }
                    else if (len >= 1 && len < 1024)
                    {
                        drm.TotalMBytes = "/" + len + "KB";
                    }
                    else
                    {
                        drm.TotalMBytes = "/" + (len / 1024f).ToString("#0.00") + "MB";
                    }
                }

                float totalKBNew = (request.TotalBytesToReceive / 1024);
                float receivedKBNew = (request.BytesReceived / 1024);
                // The bar width scales the received fraction to 0..230 and truncates, so 25% gives
                // 57; a zero total gives "0".
                drm.ProgressWidth = totalKBNew == 0 ? "0" : ((int)((receivedKBNew / totalKBNew) * 230f)).ToString();//显示进度条
                // The status is matched by its enum name, and each name maps to a display text.
                switch (request.TransferStatus.ToString())
                {
                    case "Completed" :
                         drm.DownloadStatus = "完成离线";
                        break;               
                    case "None":
                        drm.DownloadStatus = "等待中";
                        break;
                    case "Paused":
                        drm.DownloadStatus = "已暂停";
                        break;
                    case "Transferring":
                        // A total under 1 KB, for example one not yet reported, is shown as
                        // waiting rather than as downloading.
                        if (totalKB == 0)
                        {
                            drm.DownloadStatus = "等待中";
                            break;
                        }
                        drm.DownloadStatus = "离线中";
                        break;
                    case "Unknown":
                        drm.DownloadStatus = "等待中";
                        break;
                    case "Waiting":
                        drm.DownloadStatus = "等待中...";
                        break;
                    case "WaitingForExternalPower":
                        drm.DownloadStatus = "等待外部电源接入";
                        break;
                    case "WaitingForExternalPowerDueToBatterySaverMode":
                        drm.DownloadStatus = "等待外部电源接入以关闭节电模式";
                        break;
                    case "WaitingForNonVoiceBlockingNetwork":
                        drm.DownloadStatus = "等待网络无声提示";
                        break;
                    case "WaitingForWiFi":
                        drm.DownloadStatus = "等待wifi接入";
                        break;
                    // Any status name not listed above is shown as waiting.
                    default:
                        drm.DownloadStatus = "等待中";
                        break;
                }
                _offlineDownloadVM.TransferRequests.Add(drm);
            }
        }
        /// <summary>
        /// Rebuilds the request list on every call, then shows the empty placeholder or the list
        /// for the selected tab, hiding or showing the app bar to match.
        /// </summary>
        private void UpdateUI()
        {
            UpdateRequestList();

            if (PivotDownload.SelectedIndex == 0)
            {
                if (_offlineDownloadVM.DownloadedVideo.Count() == 0)
                {
                    ShowNoDownloads();
                }
                else
                {
                    ShowDownloads();
                    
                }
            }
            else
            {
                // Counts the list UpdateRequestList has just rebuilt from the service's requests.
                if (_offlineDownloadVM.TransferRequests.Count() == 0)
                {
                    ShowNoDownloads2();
                }
                else
                {
                    // Two buttons are only added by EditFiles, so this means edit mode; the
                    // wrappers just rebuilt need their checkboxes made visible again.
                    if (ApplicationBar.Buttons.Count == 2)
                    {
                        _offlineDownloadVM.TransferRequests.ToList().ForEach(item =>
                        {                     
                            item.IsDownloadingVideoVisibe = Visibility.Visible;                        
                        });
                    }
                    ShowDownloads2();
                }
            }
        }
        /// <summary>
        /// Subscribes this page to every queued request and records each in _handledRequests so
        /// OnNavigatedFrom can release it.
        /// </summary>
        private void InitialTransferStatusCheck()
        {
            UpdateRequestList();

            foreach (BackgroundTransferRequest request in BackgroundTransferService.Requests)
            {
                request.TransferStatusChanged += new EventHandler<BackgroundTransferEventArgs>(transfer_TransferStatusChanged);
                request.TransferProgressChanged += new EventHandler<BackgroundTransferEventArgs>(transfer_TransferProgressChanged);
                _handledRequests.Add(request);
                // Handles requests that are already complete or waiting at the moment the page
                // subscribes, since no status event will fire for a state reached earlier.
                ProcessTransfer(request);
            }
        }
        private void ProcessTransfer(BackgroundTransferRequest transfer)
        {
            // Only Completed and the four waiting states have cases; any other status leaves the
            // request as it is.
            switch (transfer.TransferStatus)
            {

                case TransferStatus.Completed:
                    // 200 and 206 are the HTTP success codes for a full and a partial response;
                    // any other code only removes the request from the queue, without moving the
                    // file.
                    if (transfer.StatusCode == 200 || transfer.StatusCode == 206)
                    {
                        // Cleanup 
                        RemoveTransferRequest(transfer.RequestId);

                        // The last path segment is the file name, and the part before the first
                        // '.' is the tv id, e.g. "shared/transfers/12345.mp4" gives "12345.mp4"
                        // and 12345.
                        string transferFileName = transfer.DownloadLocation.OriginalString.Split('/').Last();
                        // The request is removed from the service before the file is moved, so a
                        // later status event cannot file it again.
                        string transferPath = transfer.DownloadLocation.OriginalString;

                        using (IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication())
                        {
                            // Completed files go into this folder under their own file name.
                            string folder = "velvenixs";
                            //判断文件夹是否存在 不存在则创建
                            if (!isoStore.DirectoryExists(folder))
                            {
                                isoStore.CreateDirectory(folder);
                            }
                            //移动文件到velvenixs文件夹
                            if (isoStore.FileExists(folder + "/" + transferFileName))
                            {
                                // If a file of that name is already filed, the new download is
                                // deleted instead of overwriting the existing copy.
                                isoStore.DeleteFile(transferPath);
                            }
                            else
                            {
                                isoStore.MoveFile(transfer.DownloadLocation.OriginalString, folder + "/" + transferFileName);
                            }
                        }
                        //读取单个Album
                        XElement predata = BackgroundFileHelper.GetAlbumsFromTvid(Utility.ToInt32(transferFileName.Split('.').First()));

                        if (predata != null)
                        {
                            BackgroundFileHelper.DownloadAddAfterDownloaded(predata);
                            _offlineDownloadVM.GetDownloadedVideos();
                            BackgroundFileHelper.DeleteBeforeDownload(Utility.ToInt32(transferFileName.Split('.').First()));
                        }
                        //    download done 显示系统toast提示  
                        ToastPrompt   toast = new ToastPrompt();
                        // The toast title takes the first '_'-separated part of the Tag, the same
                        // part used as the list title.
                        toast.Title = string.Format(PromtMessage.titleDownloadMsg, transfer.Tag.Split('_').First());
                        toast.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("..\\ApplicationIcon.png", UriKind.RelativeOrAbsolute));
                            toast.Show();
                    }
                    else
                    {
                        // This happens if the URL that you are requesting the background transfer service 
                        //   to fetch  returns an error code.
                        RemoveTransferRequest(transfer.RequestId);
                    }
                    break;

                case TransferStatus.WaitingForExternalPower:
                    // This method only ever sets these waiting flags to true.
                    _offlineDownloadVM.WaitingForExternalPower = true;
                    break;

                case TransferStatus.WaitingForExternalPowerDueToBatterySaverMode:
                    _offlineDownloadVM.WaitingForExternalPowerDueToBatterySaveMode = true;
                    break;

                case TransferStatus.WaitingForNonVoiceBlockingNetwork:
                    _offlineDownloadVM.WaitingForNonVoiceBlockingNetwork = true;
                    break;

                case TransferStatus.WaitingForWiFi:
                    _offlineDownloadVM.WaitingForWifi = true;
                    break;
            }
        }
        // Remove the request from the BackgroundTransferService.
        private void RemoveTransferRequest(string transferID)
        {
            // Use Find to retrieve the request from the service. 
            BackgroundTransferRequest transferToRemove = BackgroundTransferService.Find(transferID);

            // try/catch block is important because an exception will be thrown if the request isn't in the service collection.
            try
            {
                // Remove the transfer request in order to make room in the 
                // queue for more transfers. Transfers are not automatically
                // removed by the system.
                BackgroundTransferService.Remove(transferToRemove);
            }
            catch
            {
            }
        }
        private void transfer_TransferProgressChanged(object sender, BackgroundTransferEventArgs e)
        {
            // During edit mode a progress tick would replace the wrappers and lose the user's
            // checked boxes, so the rebuild is skipped.
            if (isCanEdit )
            {
                return;
            }
            UpdateUI();
        }

        //  Update UI when the transfer's status is changed.
        private void transfer_TransferStatusChanged(object sender, BackgroundTransferEventArgs e)
        {
            // Status changes are handled even during edit mode, because a completed transfer must
            // be filed; UpdateUI then restores checkbox visibility.
            ProcessTransfer(e.Request);
            UpdateUI();
        }
        private void DownloadedVideo_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // Unless the from type is already "15", it is set to "12" with sub type "0" before
            // playback starts.
            if (App.VvData.PlayLog_From_Type != "15")//*15离线播放视频
            {
                //   上报start_play
                // //来源类型为专辑(long)
                App.VvData.PlayLog_From_Type = "12";//album_card
                App.VvData.PlayLog_From_Sub_Type = "0";// id欄位固定填0
            }
            Image image = sender as Image;

            _avm = Application.Current.Resources["AlbumViewModelDataSource"] as AlbumViewModel;

            _avm.SmallCurrentAlbum = image.DataContext as SmallAlbum;
            // The album XML must contain episodes/episode with url, tv_id, tv_name, start_time and
            // end_time; the first episode's values are copied into App for the player.
            XElement album = BackgroundFileHelper.GetAlbumsFromTvid2(_avm.SmallCurrentAlbum.First_Tv_ID);
            App.InitUrl = album.Element("episodes").Element("episode").Element("url").Value;
            App.TV_ID = album.Element("episodes").Element("episode").Element("tv_id").Value;
            App.VedioTitle = album.Element("episodes").Element("episode").Element("tv_name").Value;
            App.Start_Time = Utility.ToInt32(album.Element("episodes").Element("episode").Element("start_time").Value);
            App.End_Time = Utility.ToInt32(album.Element("episodes").Element("episode").Element("end_time").Value);
            _avm.CurrentPosition = null;
            App.CurrentAlbum = album;
            App.AlbumID = _avm.SmallCurrentAlbum.Id;
            App.CategoryID = _avm.SmallCurrentAlbum.CategoryId;
            App.FromPlay = true;
            // Titles over 32 characters are cut to their first 30 plus "...".
            if (App.VedioTitle.Length > 32)
            {
                App.VedioTitle = App.VedioTitle.Substring(0, 30) + "...";
            }
            this.NavigationService.Navigate(new Uri("/View/Player.xaml", UriKind.RelativeOrAbsolute));
        }
        /// <summary>
        /// Shows the placeholder for an empty downloaded tab, hides the app bar and stops the list
        /// from taking touch input.
        /// </summary>
        private void ShowNoDownloads()
        {
         noDownloads.Visibility = Visibility.Visible;
            ApplicationBar.IsVisible = false;

            scrollviewer.IsHitTestVisible = false;
        }
        private void ShowDownloads()
        {
            noDownloads.Visibility = Visibility.Collapsed;
            ApplicationBar.IsVisible = true;

            scrollviewer.IsHitTestVisible = true;
        }
        /// <summary>
        /// Same as ShowNoDownloads, for the downloading tab.
        /// </summary>
        private void ShowNoDownloads2()
        {
            noDownloads2.Visibility = Visibility.Visible;
            ApplicationBar.IsVisible = false;

            scrollviewer2.IsHitTestVisible = false;
        }

        private void ShowDownloads2()
        {
            noDownloads2.Visibility = Visibility.Collapsed;
            ApplicationBar.IsVisible = true;

            scrollviewer2.IsHitTestVisible = true;
        }

        private void OneDownloadedVideo_Unchecked(object sender, RoutedEventArgs e)
        {
            // The checkbox's DataContext leads to its ListBoxItem, and its index in the list box
            // is used as an index into DownloadedVideo, so both must hold the same items in the
            // same order.
            ListBoxItem lbi = (lbDownloads.ItemContainerGenerator.ContainerFromItem(((CheckBox)sender).DataContext) as ListBoxItem);
            int index = lbDownloads.Items.IndexOf((lbi.Content as SmallAlbum));
            _offlineDownloadVM.DownloadedVideo[index].IsDownloadedVideoChecked = false;

            // The delete button is disabled once no downloaded item remains checked.
            if (button1.IsEnabled && !_offlineDownloadVM.DownloadedVideo.Any(item => item.IsDownloadedVideoChecked))
            {
                button1.IsEnabled = false;
            }
        }

        private void OneDownloadedVideo_Checked(object sender, RoutedEventArgs e)
        {
            // Any check enables delete; it is disabled again only when the last box is unchecked.
            if (!button1.IsEnabled)
            {
                button1.IsEnabled = true;
            }
            ListBoxItem lbi = (lbDownloads.ItemContainerGenerator.ContainerFromItem(((CheckBox)sender).DataContext) as ListBoxItem);
            int index = lbDownloads.Items.IndexOf((lbi.Content as SmallAlbum));
            _offlineDownloadVM.DownloadedVideo[index].IsDownloadedVideoChecked = true;

        }

        private void OneDownloadingVideo_Unchecked(object sender, RoutedEventArgs e)
        {
            // Same index mapping as the downloaded tab, between lbDownloads2 and TransferRequests.
            ListBoxItem lbi = (lbDownloads2.ItemContainerGenerator.ContainerFromItem(((CheckBox)sender).DataContext) as ListBoxItem);
            int index = lbDownloads2.Items.IndexOf((lbi.Content as DownloadRequestsModel));
            _offlineDownloadVM.TransferRequests[index].IsDownloadingVideoChecked = false;

            // The delete button is disabled once no downloading item remains checked.
            if (button1.IsEnabled && !_offlineDownloadVM.TransferRequests.Any(item => item.IsDownloadingVideoChecked))
            {
                button1.IsEnabled = false;
            }
        }

        private void OneDownloadingVideo_Checked(object sender, RoutedEventArgs e)
        {
            if (!button1.IsEnabled)
            {
                button1.IsEnabled = true;
            }
            ListBoxItem lbi = (lbDownloads2.ItemContainerGenerator.ContainerFromItem(((CheckBox)sender).DataContext) as ListBoxItem);
            int index = lbDownloads2.Items.IndexOf((lbi.Content as DownloadRequestsModel));
            _offlineDownloadVM.TransferRequests[index].IsDownloadingVideoChecked = true;
        }
        //切换开启编辑图标
        private void PivotDownload_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Switching tabs always leaves edit mode, clears the app bar and, if the new tab has
            // items, adds a fresh Edit button with all checks cleared and checkboxes hidden.
            isCanEdit = false;
            if (ApplicationBar.Buttons.Count > 0)
            {
                button1.Click -= DeleteDownloadedVideos_Click;
                button2.Click -= GobackDownloaded_Click;
                ApplicationBar.Buttons.Clear();
            }
            if (PivotDownload.SelectedIndex == 0)
            {
                if (_offlineDownloadVM.DownloadedVideo.Count() == 0)
                {
                    ShowNoDownloads();
                }
                else
                {
                    // A new Edit button is created each time because Buttons was just cleared; it
                    // only calls EditFiles.
                    ApplicationBarIconButton button = new ApplicationBarIconButton();
                    button.IconUri = new Uri("/icons/dordator.edit.png", UriKind.Relative);
                    button.Text = "编辑";
                    this.ApplicationBar.Buttons.Add(button);
                    button.Click += this.EditFiles;
                    button.IsEnabled = true;
                    _offlineDownloadVM.DownloadedVideo.ToList().ForEach(item =>
                    {
                        item.IsDownloadedVideoChecked = false;
                        item.IsDownloadedVideoVisibe = Visibility.Collapsed;
                    });
                    ShowDownloads();
                }
            }
            else
            {
                if (_offlineDownloadVM.TransferRequests.Count() == 0)
                {
                    ShowNoDownloads2();
                }
                else
                {
                    ApplicationBarIconButton button = new ApplicationBarIconButton();
                    button.IconUri = new Uri("/icons/dordator.edit.png", UriKind.Relative);
                    button.Text = "编辑";
                    this.ApplicationBar.Buttons.Add(button);
                    button.Click += this.EditFiles;
                    button.IsEnabled = true;
                    _offlineDownloadVM.TransferRequests.ToList().ForEach(item =>
                    {
                        item.IsDownloadingVideoChecked = false;
                        item.IsDownloadingVideoVisibe = Visibility.Collapsed;
                    });
                    ShowDownloads2();
                }
            }
        }
        private void EditFiles(object sender, EventArgs e)
        {
            // Detaching all four handlers before adding the pair for the current tab keeps the
            // shared buttons from firing stacked or cross-tab handlers when edit mode is entered
            // again.
            isCanEdit = true;
            if (ApplicationBar.Buttons.Count > 0)
            {
                button1.Click -= DeleteDownloadedVideos_Click;
                button2.Click -= GobackDownloaded_Click;
                button1.Click -= DeleteDownloadingVideos_Click;
                button2.Click -= GobackDownloading_Click;
                ApplicationBar.Buttons.Clear();
            }

            button1.IconUri = new Uri("/icons/dordator.delete.png", UriKind.Relative);
            button1.Text = "删除";
            this.ApplicationBar.Buttons.Add(button1);
            // Delete starts disabled until the first box is checked.
            button1.IsEnabled = false;

            button2.IconUri = new Uri("/icons/dordator.cancel.png", UriKind.Relative);
            button2.Text = "取消";
            this.ApplicationBar.Buttons.Add(button2);
            button2.IsEnabled = true;

            if (PivotDownload.SelectedIndex == 0)
            {
                // The downloaded list is reloaded from storage before its checkboxes are shown.
                _offlineDownloadVM.GetDownloadedVideos();

                _offlineDownloadVM.DownloadedVideo.ToList().ForEach(item =>
                {
                    item.IsDownloadedVideoVisibe = Visibility.Visible;
                    item.IsDownloadedVideoChecked = false;
                });

                button1.Click += DeleteDownloadedVideos_Click;
              
                button2.Click += GobackDownloaded_Click;
            }
            else
            {
                _offlineDownloadVM.TransferRequests.ToList().ForEach(item =>
                {
                    item.IsDownloadingVideoVisibe = Visibility.Visible;                   
                    item.IsDownloadingVideoChecked = false;                                                          
                });

                    button1.Click += DeleteDownloadingVideos_Click;
             
                    button2.Click += GobackDownloading_Click;
               
                
            }
        }
        private void DeleteDownloadedVideos_Click(object sender, EventArgs e)
        {
            // Nothing is deleted unless the user confirms; afterwards no checked items remain, so
            // delete is disabled.
            MessageBoxResult result = MessageBox.Show(PromtMessage.ClearDownloadMsg, PromtMessage.AppHint, MessageBoxButton.OKCancel);
            if (result == MessageBoxResult.OK)
            {
                DeleteDownloadedVideos();
                button1.IsEnabled = false;
            }
        }
        private void GobackDownloaded_Click(object sender,  EventArgs e)
        {
            // Leaves edit mode on the downloaded tab: hides and unchecks every box, then restores
            // the Edit button only while the list is not empty, otherwise hides the app bar.
            isCanEdit = false;
            if (ApplicationBar.Buttons.Count > 0)
            {
                button1.Click -= DeleteDownloadedVideos_Click;              
                button2.Click -= GobackDownloaded_Click;
                ApplicationBar.Buttons.Clear();
            }


           _offlineDownloadVM.DownloadedVideo.ToList().ForEach(item =>
            {
                item.IsDownloadedVideoVisibe = Visibility.Collapsed;
                item.IsDownloadedVideoChecked = false;
            });
            if (noDownloads.Visibility == Visibility.Collapsed)
            {
                ApplicationBarIconButton button = new ApplicationBarIconButton();
                button.IconUri = new Uri("/icons/dordator.edit.png", UriKind.Relative);
                button.Text = "编辑";
                this.ApplicationBar.Buttons.Add(button);
                button.Click += this.EditFiles;
                button.IsEnabled = true;
            }
            else
            {
                ApplicationBar.IsVisible = false;
            }
        }
        private void DeleteDownloadingVideos_Click(object sender, EventArgs e)
        {
            // Same confirmation as the downloaded tab, followed by removal of the checked
            // transfers.
            MessageBoxResult result = MessageBox.Show(PromtMessage.ClearDownloadMsg, PromtMessage.AppHint, MessageBoxButton.OKCancel);
            if (result == MessageBoxResult.OK)
            {
                DeleteDownloadingVideos();
                button1.IsEnabled = false;
            }
        }
        private void GobackDownloading_Click(object sender, EventArgs e)
        {
            // Leaves edit mode on the downloading tab, restoring the Edit button or hiding the app
            // bar in the same way as GobackDownloaded_Click.
            isCanEdit = false;
            if (ApplicationBar.Buttons.Count > 0)
            {
                button1.Click -= DeleteDownloadingVideos_Click;
                button2.Click -= GobackDownloading_Click;
                ApplicationBar.Buttons.Clear();
            }

            _offlineDownloadVM.TransferRequests.ToList().ForEach(item =>
            {
                item.IsDownloadingVideoVisibe = Visibility.Collapsed;
                item.IsDownloadingVideoChecked = false;
            });
            if (noDownloads2.Visibility == Visibility.Collapsed)
            {
                ApplicationBarIconButton button = new ApplicationBarIconButton();
                button.IconUri = new Uri("/icons/dordator.edit.png", UriKind.Relative);
                button.Text = "编辑";
                this.ApplicationBar.Buttons.Add(button);
                button.Click += this.EditFiles;
                button.IsEnabled = true;
            }
            else
            {
                ApplicationBar.IsVisible = false;
            }
        }
        private  void DeleteDownloadedVideos()
        {
            // Iterates over a copy so removing items from the ObservableCollection does not break
            // the enumeration; each checked item is removed from the list and passed by
            // First_Tv_ID to DeleteAfterDownload and DeleteVideo.
            _offlineDownloadVM.DownloadedVideo.ToList().ForEach(item =>
            {
                if (item.IsDownloadedVideoChecked)
                {
                    _offlineDownloadVM.DownloadedVideo.Remove(item);
                    BackgroundFileHelper.DeleteAfterDownload(item.First_Tv_ID);
                    BackgroundFileHelper.DeleteVideo(item.First_Tv_ID);
                }
            });
            // The placeholder and app bar follow whatever remains after the deletions.
            if (_offlineDownloadVM.DownloadedVideo.Count() == 0)
            {
                ShowNoDownloads();
            }
            else
            {
                ShowDownloads();
            }
        }

      private  void DeleteDownloadingVideos()
        {
            _offlineDownloadVM.TransferRequests.ToList().ForEach(item =>
            {
                if (item.IsDownloadingVideoChecked)
                {

                    // The tv id comes from the download file name, e.g.
                    // "shared/transfers/12345.mp4" gives 12345, the same rule ProcessTransfer
                    // uses.
                    string transferFile = item.TransferRequest.DownloadLocation.OriginalString.Split('/').Last();
                    int tvid = Utility.ToInt32(transferFile.Split('.').First());
                    BackgroundFileHelper.DeleteBeforeDownload(tvid);
                    // Removal errors are swallowed inside RemoveTransferRequest, so one failed
                    // request does not stop the loop.
                    RemoveTransferRequest(item.TransferRequest.RequestId);
                }
            });
            // The list is rebuilt from the service queue, so removed requests drop out and an
            // emptied tab shows its placeholder.
            UpdateUI();
        }
    }
}
