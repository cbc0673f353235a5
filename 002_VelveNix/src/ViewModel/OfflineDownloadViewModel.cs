/*
 * Bindable state for offline downloads. It holds a collection of in-progress download requests,
 * four flags for conditions those transfers may be waiting on, and the list of already downloaded
 * videos. The flags and the request collection are only stored and notified here. Only
 * DownloadedVideo is filled inside this class, by GetDownloadedVideos, which reads a stored XML
 * document and converts it into SmallAlbum items.
 */
using System.Collections.ObjectModel;

using System.Xml.Linq;
using VelveNix.Library.Helper;
using VelveNix.Model;

namespace VelveNix.ViewModel
{
    public class OfflineDownloadViewModel : PropertyChangeBase
    {
        #region 联网相关
        /// <summary>
        /// 正在下载的视频信息
        /// </summary>
        private ObservableCollection<DownloadRequestsModel> transferRequests;

        /// <summary>
        /// Null until assigned. Replacing the collection raises "TransferRequests" once.
        /// </summary>
        public ObservableCollection<DownloadRequestsModel> TransferRequests
        {
            get
            {
                return transferRequests;
            }
            set
            {
                transferRequests = value;
                base.NotifyPropertyChanged("TransferRequests");
            }
        }

        /// <summary>
        /// 等待外部电源
        /// </summary>
        private bool _waitingForExternalPower;

        public bool WaitingForExternalPower
        {
            get { return _waitingForExternalPower; }
            set
            {
                _waitingForExternalPower = value;
                base.NotifyPropertyChanged("WaitingForExternalPower");
            }
        }


        /// <summary>
        /// 等待电池节约模式
        /// </summary>
        private bool _waitingForExternalPowerDueToBatterySaveMode;

        public bool WaitingForExternalPowerDueToBatterySaveMode
        {
            get { return _waitingForExternalPowerDueToBatterySaveMode; }
            set
            {
                _waitingForExternalPowerDueToBatterySaveMode = value;
                base.NotifyPropertyChanged("WaitingForExternalPowerDueToBatterySaveMode");
            }
        }



        /// <summary>
        /// 等待使用联网，且不阻止语音呼叫
        /// </summary>
        private bool _waitingForNonVoiceBlockingNetwork;

        public bool WaitingForNonVoiceBlockingNetwork
        {
            get { return _waitingForNonVoiceBlockingNetwork; }
            set
            {
                _waitingForNonVoiceBlockingNetwork = value;
                base.NotifyPropertyChanged("WaitingForNonVoiceBlockingNetwork");
            }
        }



        /// <summary>
        /// 等待WIFI联网
        /// </summary>
        private bool _waitingForWifi;

        public bool WaitingForWifi
        {
            get { return _waitingForWifi; }
            set
            {
                _waitingForWifi = value;
                base.NotifyPropertyChanged("WaitingForWifi");
            }
        }
        #endregion


        #region 本地数据相关

        private ObservableCollection<SmallAlbum> _downloadedVideo;

        /// <summary>
        /// 已下载的视频
        /// </summary>
        public ObservableCollection<SmallAlbum> DownloadedVideo
        {
            get { return _downloadedVideo; }
            set
            {
                _downloadedVideo = value;
                base.NotifyPropertyChanged("DownloadedVideo");
            }
        }





        /// <summary>
        /// 查询系统下载过的影片
        /// </summary>
        public void GetDownloadedVideos()
        {
            // When no document is returned, DownloadedVideo is left as it was: either an earlier
            // list, or null if it was never loaded.
            XElement doc = BackgroundFileHelper.GetDownloadDoc();
            if (doc != null)
            {
                // Swaps in a whole new collection and raises "DownloadedVideo" once, instead of
                // adding items to the existing collection.
                DownloadedVideo = XmlDataPraser.GetHisSmallAlbumCollection(doc);
            }
        }
        #endregion
    }
}
