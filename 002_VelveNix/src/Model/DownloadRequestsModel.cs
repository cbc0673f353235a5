/*
 * Wraps one background transfer request as a bindable row for a download list. The derived
 * properties (id, title, thumbnail path, percent, bar width, sizes, status text) ignore the value
 * assigned to them. Each one recomputes from TransferRequest and then raises its change
 * notification. So TransferRequest must be set first, and assigning any value to a derived
 * property is how it gets refreshed. Byte counts become whole kilobytes through integer division
 * before any float math. The check flag, visibility and waiting flags are plain stored values with
 * notification.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using VelveNix.Library;
using Microsoft.Phone.BackgroundTransfer;
using VelveNix.Library.Helper;
using System.Windows.Controls.Primitives;
using System.IO.IsolatedStorage;
using Microsoft.Phone.Shell;
namespace VelveNix.Model
{
    /// <summary>
    /// 下载任务实体类
    /// </summary>
    public class DownloadRequestsModel : PropertyChangeBase
    {
        #region "Model models and variables"
        /// <summary>
        /// Source of every derived value below; while it is null, assigning any derived property
        /// throws.
        /// </summary>
        private BackgroundTransferRequest _transferRequest;
        public BackgroundTransferRequest TransferRequest
        {
            get
            {
                return this._transferRequest;
            }
            // Only stores and notifies; derived properties keep their old text until each is
            // assigned again.
            set
            {
                this._transferRequest = value;
                this.NotifyPropertyChanged("TransferRequest");
            }
        }
        private string _requestid;
        /// <summary>
        /// 下载任务ID
        /// </summary>
        public string RequestId
        {
            get
            {
                return this._requestid;
            }
            // The assigned value is discarded and the id is copied from TransferRequest.
            set
            {
                this._requestid = TransferRequest.RequestId;
                this.NotifyPropertyChanged("RequestId");
            }
        }

        private string _title;
        /// <summary>
        /// 标题
        /// </summary>
        public string Title
        {
            get
            {
                return this._title;
            }
            // Takes the part of Tag before the first '_' and shortens it to display length.
            set
            {
                this._title = TransferRequest.Tag.Split('_').First();
                // Titles of up to 7 characters stay whole; an 8-character title keeps its first 6
                // characters plus "...", which gives 9 characters.
                if (_title.Length > 7)
                {
                    _title = _title.Substring(0, 6) + "...";
                }
                this.NotifyPropertyChanged("Title");
            }
        }

        private string _imgUrl;
        /// <summary>
        /// 剧集绶缩略图路劲
        /// </summary>
        public string ImgUrl
        {
            get
            {
                return this._imgUrl;
            }
            // Uses the second '_'-separated part of Tag; a Tag with no '_' makes ElementAt(1)
            // throw ArgumentOutOfRangeException.
            set
            {
                this._imgUrl = TransferRequest.Tag.Split('_').ElementAt(1);
                this.NotifyPropertyChanged("ImgUrl");
            }
        }

        //当前下载比例
        private string _downloadPercent;
        public string DownloadPercent
        {
            get
            {
                return this._downloadPercent;
            }
            // Both sizes are truncated to whole KB before dividing, so 1536 bytes counts as 1 KB.
            set
            {
                //获取当前剧集视频总大小
                float totalSize = TransferRequest.TotalBytesToReceive / 1024;
                //获取当前剧集已下载大小size
                float reveievedSize = TransferRequest.BytesReceived / 1024;
                // An unknown or zero total, including totals under 1024 bytes, shows no percent
                // instead of NaN or Infinity text.
                if (totalSize == 0)
                {
                    this._downloadPercent = "";
                    this.NotifyPropertyChanged("DownloadPercent");
                    return;
                }
                // Example: 512 KB of 2048 KB gives 25, formatted as "(25.00%)".
                string percent = (reveievedSize / totalSize * 100).ToString("#0.00");
                this._downloadPercent = "(" + percent + "%)";
                this.NotifyPropertyChanged("DownloadPercent");
            }
        }

        //下载进度浮动条宽度
        private string _progressWidth;
        public string ProgressWidth
        {
            get
            {
                return this._progressWidth;
            }
            // Scales progress to a full width of 230, using the same whole-KB sizes as
            // DownloadPercent.
            set
            {
                float totalSize = TransferRequest.TotalBytesToReceive / 1024;
                float reveievedSize = TransferRequest.BytesReceived / 1024;
                if (totalSize == 0)
                {
                    this._progressWidth = "0";
                }
                else
                {
                    // The cast truncates, so 512 KB of 2048 KB gives 57.5 and is stored as "57".
                    this._progressWidth = ((int)(reveievedSize / totalSize * 230)).ToString();
                }
                this.NotifyPropertyChanged("ProgressWidth");
            }
        }

        private string _mbytesReceieved;
        public string MBytesReceieved
        {
            get
            {
                return this._mbytesReceieved;
            }
            // Chooses the unit from the size: under 1024 bytes, whole KB, or MB with two decimals.
            set
            {
                float size = TransferRequest.BytesReceived / 1024;
                // Raw byte test, so 0 to 1023 bytes all read as "0KB".
                if (TransferRequest.BytesReceived >= 0 && TransferRequest.BytesReceived < 1024)
                {
                    this._mbytesReceieved = "0KB";
                }
                else if (size >= 1 && size < 1024)
                {
                    // Whole KB with no decimals, for example "500KB".
                    this._mbytesReceieved = size.ToString() + "KB";
                }
                else
                {
                    // For example, 1536 KB becomes "1.50MB".
                    this._mbytesReceieved = (size / 1024).ToString("#0.00") + "MB";
                }
                this.NotifyPropertyChanged("MBytesReceieved");
            }
        }

        private string _totalMbytes;
        public string TotalMBytes
        {
            get
            {
                return this._totalMbytes;
            }
            // Same unit rules as MBytesReceieved, applied to the total and prefixed with "/".
            set
            {
                float size = TransferRequest.TotalBytesToReceive / 1024;
                if (TransferRequest.TotalBytesToReceive >= 0 && TransferRequest.TotalBytesToReceive < 1024)
                {
                    this._totalMbytes = "/0KB";
                }
                else if (size >= 1 && size < 1024)
                {
                    this._totalMbytes = "/" + size.ToString() + "KB";
                }
                else
                {
                    this._totalMbytes = "/" + (size / 1024).ToString("#0.00") + "MB";
                }
                this.NotifyPropertyChanged("TotalMBytes");
            }
        }

        private string _downloadStatus;//下载进度显示进度条或下载文本
        public string DownloadStatus
        {
            get
            {
                return this._downloadStatus;
            }
            // Maps the transfer status by its enum name to a display label; the assigned value is
            // ignored.
            set
            {
                float size = TransferRequest.TotalBytesToReceive / 1024;//获取剧集总大小
                switch (TransferRequest.TransferStatus.ToString())
                {
                    case "Completed":
                        this._downloadStatus = "完成离线";
                        break;
                    case "None":
                        this._downloadStatus = "离线失败";
                        break;
                    case "Paused":
                        this._downloadStatus = "已暂停";
                        break;
                    // While a transfer reports Transferring but its total is still 0 KB, it shows
                    // the waiting label rather than the in-progress one.
                    case "Transferring":
                        if (size == 0)
                        {
                            this._downloadStatus = "等待中...";
                        }
                        else
                        {
                            this._downloadStatus = "离线中";
                        }
                        break;
                    // Unknown shares the failure label with None.
                    case "Unknown":
                        this._downloadStatus = "离线失败";
                        break;
                    case "Waiting":
                        this._downloadStatus = "等待中...";
                        break;
                    case "WaitingForExternalPower":
                        this._downloadStatus = "等待外部电源接入";
                        break;
                    case "WaitingForExternalPowerDueToBatterySaverMode":
                        this._downloadStatus = "等待外部电源接入以关闭节电模式";
                        break;
                    case "WaitingForNonVoiceBlockingNetwork":
                        this._downloadStatus = "等待网络无声提示";
                        break;
                    case "WaitingForWiFi":
                        this._downloadStatus = "等待wifi接入";
                        break;
                    // Any status name not listed above falls back to a waiting label without the
                    // ellipsis.
                    default:
                        this._downloadStatus = "等待中";
                        break;
                }
                this.NotifyPropertyChanged("DownloadStatus");
            }
        }

        /// <summary>
        /// Plain checked state that only stores and notifies; nothing here ties it to the transfer.
        /// </summary>
        private bool _isDownloadingVideoChecked = false;
        public bool IsDownloadingVideoChecked
        {
            get
            {
                return this._isDownloadingVideoChecked;
            }
            set
            {
                this._isDownloadingVideoChecked = value;
                this.NotifyPropertyChanged("IsDownloadingVideoChecked");
            }
        }

        /// <summary>
        /// Starts collapsed; it is not derived from the transfer.
        /// </summary>
        private Visibility _isDownloadingVideoVisibe = Visibility.Collapsed;
        public Visibility IsDownloadingVideoVisibe
        {
            get
            {
                return this._isDownloadingVideoVisibe;
            }
            set
            {
                this._isDownloadingVideoVisibe = value;
                this.NotifyPropertyChanged("IsDownloadingVideoVisibe");
            }
        }

        /// <summary>
        /// These waiting flags are stored independently; DownloadStatus does not set them, so they
        /// can disagree with the status text.
        /// </summary>
        private bool _waitingForExternalPower;
        public bool WaitingForExternalPower
        {
            get
            {
                return this._waitingForExternalPower;
            }
            set
            {
                this._waitingForExternalPower = value;
                this.NotifyPropertyChanged("WaitingForExternalPower");
            }
        }

        private bool _waitingForExternalPowerDueToBatterySaveMode;
        public bool WaitingForExternalPowerDueToBatterySaveMode
        {
            get
            {
                return this._waitingForExternalPowerDueToBatterySaveMode;
            }
            set
            {
                this._waitingForExternalPowerDueToBatterySaveMode = value;
                this.NotifyPropertyChanged("WaitingForExternalPowerDueToBatterySaveMode");
            }
        }

        private bool _waitingForNonVoiceBlockingNetwork;
        public bool WaitingForNonVoiceBlockingNetwork
        {
            get
            {
                return this._waitingForNonVoiceBlockingNetwork;
            }
            set
            {
                this._waitingForNonVoiceBlockingNetwork = value;
                this.NotifyPropertyChanged("WaitingForNonVoiceBlockingNetwork");
            }
        }

        private bool _waitingForWifi;
        public bool WaitingForWifi
        {
            get
            {
                return this._waitingForWifi;
            }
            set
            {
                this._waitingForWifi = value;
                this.NotifyPropertyChanged("WaitingForWifi");
            }
        }
        #endregion
    }
}
