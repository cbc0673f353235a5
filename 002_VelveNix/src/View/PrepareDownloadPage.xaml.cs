/*
 * Lets the user pick episodes of the current album and queue them as background downloads. On
 * arrival, episodes already found in either of two download records are greyed out; taps toggle
 * the others between an unselected and a selected colour pair while adding or removing them in
 * _downloadEpisodes. The check button validates the count, refuses when five or more transfers
 * exist, and starts a chain: DownloadVideo2 takes the head episode, DownloadVideoOne records it,
 * resolves its URL asynchronously and adds a BackgroundTransferRequest, and the callback drops the
 * head and calls DownloadVideo2 again. pendingEpisodes, DownloadCounts and ListCount carry the
 * state between these calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Linq;
using Microsoft.Phone.BackgroundTransfer;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using VelveNix.Library.Helper;
using VelveNix.Model;
using VelveNix.ViewModel;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using Coding4Fun.Phone.Controls;
using System.Collections.ObjectModel;

namespace VelveNix.View
{
    public partial class PrepareDownloadPage : PhoneApplicationPage
    {
        /// <summary>
        /// Taken from the application resources; avm.CurrentAlbum must be set before this page
        /// opens, because both the marking and the queuing read its Id.
        /// </summary>
        AlbumViewModel avm = null;

        /// <summary>
        /// Selected episodes are held in tap order. CheckDownloadButton_Click aliases this
        /// collection as pendingEpisodes, so queued episodes are removed from it.
        /// </summary>
        ObservableCollection<SmallEpisode> _downloadEpisodes = null;

        public PrepareDownloadPage()
        {
            InitializeComponent();
            avm = Application.Current.Resources["AlbumViewModelDataSource"] as AlbumViewModel;
            _downloadEpisodes = new ObservableCollection<SmallEpisode>();
        }

        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
        }

        /// <summary>
        /// Runs on every arrival, including a return from another page, and recolours from the
        /// current download records each time.
        /// </summary>
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            SetDownloadedItem();
        }

        private void SetDownloadedItem()
        {
            IEnumerable<XElement> tempXels = null;
            // Returns the records held for this album; a null or empty result skips the marking.
            tempXels = BackgroundFileHelper.GetAlbumsFromAlbumid(avm.CurrentAlbum.Id);

            if (tempXels != null && tempXels.Count() != 0)
            {
                List<SmallEpisode> detailList = avm.DetailAlbums.ToList();
                detailList.ForEach(item1 =>
                {
                    tempXels.ToList().ForEach(item2 =>
                    {
                        // Only the first episode element of each record is compared, by its tv_id
                        // text against the episode Id as a string; for example Id 123 matches
                        // tv_id "123". A record lacking episodes, episode or tv_id throws at this
                        // chain.
                        if (item2.Element("episodes").Element("episode").Element("tv_id").Value == item1.Id.ToString())
                        {
                            // Marked episodes get the #9C9C9C/#FFFFFF pair, which matches neither
                            // branch of DownloadEpisode_Tap, so they cannot be selected.
                            item1.MyBackColor = "#9C9C9C";
                            item1.MyFontColor = "#FFFFFF";
                        }
                    });
                });
            }
            IEnumerable<XElement> tempXels2 = null;
            // A second record source is checked the same way; a match in either one marks the
            // episode.
            tempXels2 = BackgroundFileHelper.GetAlbumsFromAlbumid2(avm.CurrentAlbum.Id);
   
            if (tempXels2 != null && tempXels2.Count() != 0)
            {
                List<SmallEpisode> detailList = avm.DetailAlbums.ToList();
                detailList.ForEach(item1 =>
                {
                    tempXels2.ToList().ForEach(item2 =>
                    {
                        if (item2.Element("episodes").Element("episode").Element("tv_id").Value == item1.Id.ToString())
                        {
                            item1.MyBackColor = "#9C9C9C";
                            item1.MyFontColor = "#FFFFFF";
                        }
                    });
                });
            }
        }

        private void DownloadEpisode_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (lbEpisodeList.SelectedItem != null)
            {
                SmallEpisode episode = lbEpisodeList.SelectedItem as SmallEpisode;
                // A #496F08 background with white text is the unselected state and #FFFFFF with
                // black text is the selected state; each tap flips between them.
                if (episode.MyBackColor == "#496F08" && episode.MyFontColor == "#FFFFFF")
                {
                    episode.MyFontColor = "#000000";
                    episode.MyBackColor = "#FFFFFF";
                    _downloadEpisodes.Add(episode);
                }
                else if (episode.MyBackColor == "#FFFFFF" && episode.MyFontColor == "#000000")
                {
                    episode.MyFontColor = "#FFFFFF";
                    episode.MyBackColor = "#496F08";
                    // The entry is found by Id; if none matches, SingleOrDefault yields null and
                    // Remove leaves the collection unchanged.
                    _downloadEpisodes.Remove(_downloadEpisodes.Where(item => item.Id == episode.Id).SingleOrDefault());
                }
            }
            // Clearing the selection lets the next tap on the same row select it again and show up
            // in SelectedItem.
            lbEpisodeList.SelectedIndex = -1;
        }

        private void CheckDownloadButton_Click(object sender, EventArgs e)
        {
            // The check runs before the empty test, so it also sees a count of 0 when nothing is
            // selected.
            bool checkPassed = BackgroundFileHelper.CheckBeforeDownload2(_downloadEpisodes.Count);
            if (checkPassed)
            {
                if (_downloadEpisodes.Count()==0)
                {
                    return;
                }

                // ListCount keeps the size chosen at the start; DownloadVideo2 uses it to tell a
                // single pick (toast, stay) from a run of several (go back).
                pendingEpisodes = _downloadEpisodes;
                ListCount = pendingEpisodes.Count(); 

                // With five or more transfers already registered, only a toast is shown, nothing
                // is queued and the page stays.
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
                    DownloadVideo2();
                }
            }
        }

        private void CancelDownloadButton_Click(object sender, EventArgs e)
        {
            if (this.NavigationService.CanGoBack)
            {
                this.NavigationService.GoBack();
            }
        }

        /// <summary>
        /// Created on first use and reused for every episode of the run.
        /// </summary>
        GetVideoUrl getVideoUrl;

        int ListCount;

        int DownloadCounts;

        ObservableCollection<SmallEpisode> pendingEpisodes = null;

        /// <summary>
        /// Episodes are queued one at a time from the head of pendingEpisodes. The next pass starts from the
        /// GetUrl callback after the previous request has been added. With one episode left, it is
        /// queued and the page goes back. Example with 3 already queued and 4 selected: episodes 1
        /// and 2 are queued, then the count reaches 5 on the third pass. The page then goes back
        /// and the last two are not queued.
        /// </summary>
        private void DownloadVideo2()
        {
            // Reset on each pass; the callback decrements it and continues only while it stays
            // non-zero, so with one episode left it reaches 0 and the chain ends.
            DownloadCounts = pendingEpisodes.Count(); 

            // An empty list returns to the previous page, setting App.isBackFromDownloadPage
            // first.
            if (pendingEpisodes.Count() == 0)
            {
                App.isBackFromDownloadPage = true;
                NavigationService.GoBack();
            }
            else if (pendingEpisodes.Count() == 1)
            {
                //use count to check data大于等于5
                if (BackgroundTransferService.Requests.Count() >= 5)
                {
                    // A single pick at the limit shows a toast and stays; the last episode of a
                    // longer run at the limit goes back without being queued.
                    if (ListCount == 1)
                    {
                        new ToastPrompt()
                        {
                            Title = PromtMessage.tooManyTask,
                            ImageSource = new BitmapImage(new Uri("..\\ApplicationIcon.png", UriKind.RelativeOrAbsolute))
                        }.Show();
                    }
                    if (ListCount > 1)
                    {
                        App.isBackFromDownloadPage = true;
                        NavigationService.GoBack();

                    }
                }
                else
                {
                    // The page goes back right after the lookup starts, without waiting for the
                    // callback.
                    DownloadVideoOne(pendingEpisodes.First());
                    App.isBackFromDownloadPage = true;
                    NavigationService.GoBack();
                }
            }
            else
            {
                if (BackgroundTransferService.Requests.Count() >= 5)
                {
                    if (ListCount > 1)
                    {
                        App.isBackFromDownloadPage = true;
                        NavigationService.GoBack();

                    }
                }
                else
                {
                    // Only the head is started here; the rest follow from the callback.
                    DownloadVideoOne(pendingEpisodes.First());
                }
            }
        }

        private void DownloadVideoOne(SmallEpisode episode)
        {
            // The episode is recorded through DownloadAdd before its URL is resolved; the callback
            // drops the record again when the lookup or the queuing fails.
            App.CurrentAlbum = XmlDataPraser.GetAlbumXml2(avm.CurrentAlbum, episode);
            BackgroundFileHelper.DownloadAdd(App.CurrentAlbum);

            IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication();
            try
            {
                // Background transfers download into /shared/transfers, so the folder is created
                // when missing; the store is disposed even if creation throws.
                if (!isoStore.DirectoryExists("/shared/transfers"))
                {
                    isoStore.CreateDirectory("/shared/transfers");
                }
            }
            finally
            {
                if (isoStore != null)
                    isoStore.Dispose();
            }

            if (getVideoUrl == null)
            {
                getVideoUrl = new GetVideoUrl();
            }
            getVideoUrl.GetUrl(episode.EpisodeUrl, (url, cdnInfo, isOversea, exception) =>
            {
                if (exception != null)
                {
                    // The lookup failed: the record is dropped, the user told, and the other
                    // chosen episodes are still queued.
                    BackgroundFileHelper.DeleteBeforeDownload(episode.Id);
                    MessageBox.Show(PromtMessage.NetworkDataError);
                    DownloadCounts--;
                    if (DownloadCounts != 0)
                    {
                        pendingEpisodes.RemoveAt(0);
                        DownloadVideo2();
                    }
                    return;
                }
                // The URL is escaped before it becomes the transfer address.
                Uri urlt = new Uri(Uri.EscapeUriString(url), UriKind.RelativeOrAbsolute);
                BackgroundTransferRequest request = new BackgroundTransferRequest(urlt);
                request.Method = "GET";

                // The saved file keeps the URL's extension under the episode Id. Example:
                // ".../clip.mp4?x=1" gives segment "clip.mp4?x=1", path "clip.mp4", extension
                // "mp4" and file "<Id>.mp4"; a name without a dot uses the whole segment as the
                // extension.
                string lastSegment = url.Substring(url.LastIndexOf("/") + 1);
                List<string> queryParts = lastSegment.Split('?').ToList();

                string pathPart = queryParts.First();
                List<string> nameParts = pathPart.Split('.').ToList();

                string extension = nameParts.Last();
                string fileType = "." + extension;

                string fileName = episode.Id.ToString() + fileType;

                Uri downloadUri = new Uri("shared/transfers/" + fileName, UriKind.RelativeOrAbsolute);
                request.DownloadLocation = downloadUri;
                // The tag joins the episode name and the album image URL with "_".
                request.Tag = episode.Name + "_" + avm.CurrentAlbum.ImgUrl;
                // Lets the transfer run on cellular data and on battery, not only on Wi-Fi with
                // external power.
                request.TransferPreferences = TransferPreferences.AllowCellularAndBattery;

                try
                {
                    int requestCount = BackgroundTransferService.Requests.Count();
                    BackgroundTransferService.Add(request);

                    // The download counter is written only after Add succeeds.
                    BackgroundFileHelper.WriteDownloadTimes();
                    DownloadCounts--;
                    if (DownloadCounts != 0)
                    {
                        // The head is removed only after its request was added, so the next pass
                        // sees the following episode first.
                        pendingEpisodes.RemoveAt(0);
                        DownloadVideo2();
                    }
                }
                catch (InvalidOperationException ex)
                {
                    // Add refused the request: as for a failed lookup, the record is dropped, the
                    // user told, and the other chosen episodes are still queued.
                    BackgroundFileHelper.DeleteBeforeDownload(episode.Id);
                    MessageBox.Show(ex.Message);
                    DownloadCounts--;
                    if (DownloadCounts != 0)
                    {
                        pendingEpisodes.RemoveAt(0);
                        DownloadVideo2();
                    }
                }
                catch (Exception)
                {
                }
            });
        }
    }
}
