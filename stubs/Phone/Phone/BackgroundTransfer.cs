// Stand-in for Microsoft.Phone.BackgroundTransfer, a small working replacement: Add starts a real
// download of the request's URL (through the same proxy setting as the app) into the request's
// DownloadLocation in isolated storage, and raises progress and status changes (Completed,
// StatusCode) on the UI thread. As on the phone, Requests hands out new request objects each time,
// a transfer stays listed until it is removed, and one waiting for Wi-Fi starts once the network
// type the stand-in reports (Emulator.NetworkType) is Wi-Fi or Ethernet. Add refuses a second
// request to the same DownloadLocation.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows;
using PhoneStandIn;

namespace Microsoft.Phone.BackgroundTransfer
{
    public enum TransferStatus
    {
        None, Transferring, Waiting, WaitingForWiFi, WaitingForExternalPower,
        WaitingForExternalPowerDueToBatterySaverMode, WaitingForNonVoiceBlockingNetwork, Paused, Completed, Unknown
    }

    [Flags]
    public enum TransferPreferences { None = 0, AllowCellular = 1, AllowBattery = 2, AllowCellularAndBattery = 3 }

    public class BackgroundTransferEventArgs : EventArgs
    {
        internal BackgroundTransferEventArgs(BackgroundTransferRequest request)
        {
            Request = request;
        }

        public BackgroundTransferRequest Request { get; private set; }
    }

    /// <summary>The one transfer behind the request objects that stand for it.</summary>
    internal sealed class Transfer
    {
        internal readonly string Id = Guid.NewGuid().ToString();
        internal readonly List<BackgroundTransferRequest> Requests = new List<BackgroundTransferRequest>();
        internal Uri RequestUri;
        internal Uri DownloadLocation;
        internal string Tag;
        internal string Method = "GET";
        internal TransferPreferences Preferences;
        internal TransferStatus Status;
        internal long BytesReceived;
        internal long TotalBytesToReceive = -1;
        internal int StatusCode;
        internal Exception Error;
        internal volatile bool Cancelled;

        internal void Raise(bool status)
        {
            foreach (var r in Requests.ToList())
            {
                r.Raise(status);
            }
        }
    }

    public sealed class BackgroundTransferRequest : IDisposable
    {
        readonly Transfer transfer;

        public BackgroundTransferRequest(Uri requestUri)
        {
            transfer = new Transfer { RequestUri = requestUri };
            transfer.Requests.Add(this);
        }

        internal BackgroundTransferRequest(Transfer transfer)
        {
            this.transfer = transfer;
            transfer.Requests.Add(this);
        }

        internal Transfer Transfer
        {
            get { return transfer; }
        }

        public string RequestId { get { return transfer.Id; } }
        public Uri RequestUri { get { return transfer.RequestUri; } }
        public Uri DownloadLocation { get { return transfer.DownloadLocation; } set { transfer.DownloadLocation = value; } }
        public string Tag { get { return transfer.Tag; } set { transfer.Tag = value; } }
        public string Method { get { return transfer.Method; } set { transfer.Method = value; } }
        public TransferPreferences TransferPreferences { get { return transfer.Preferences; } set { transfer.Preferences = value; } }
        public TransferStatus TransferStatus { get { return transfer.Status; } }
        public long BytesReceived { get { return transfer.BytesReceived; } }
        public long TotalBytesToReceive { get { return transfer.TotalBytesToReceive; } }
        public int StatusCode { get { return transfer.StatusCode; } }
        public Exception TransferError { get { return transfer.Error; } }

        public event EventHandler<BackgroundTransferEventArgs> TransferProgressChanged;
        public event EventHandler<BackgroundTransferEventArgs> TransferStatusChanged;

        internal void Raise(bool status)
        {
            var handler = status ? TransferStatusChanged : TransferProgressChanged;
            if (handler != null)
            {
                handler(this, new BackgroundTransferEventArgs(this));
            }
        }

        public void Dispose()
        {
            transfer.Requests.Remove(this);
        }
    }

    public static class BackgroundTransferService
    {
        static readonly List<Transfer> transfers = new List<Transfer>();

        public static IEnumerable<BackgroundTransferRequest> Requests
        {
            get
            {
                lock (transfers) { return transfers.Select(t => new BackgroundTransferRequest(t)).ToList(); }
            }
        }

        public static BackgroundTransferRequest Find(string requestId)
        {
            lock (transfers)
            {
                var t = transfers.FirstOrDefault(x => x.Id == requestId);
                return t == null ? null : new BackgroundTransferRequest(t);
            }
        }

        public static void Add(BackgroundTransferRequest request)
        {
            var t = request.Transfer;
            if (request.DownloadLocation == null || request.DownloadLocation.IsAbsoluteUri
                || !request.DownloadLocation.OriginalString.TrimStart('/').StartsWith("shared/transfers", StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidOperationException("The DownloadLocation must be in shared/transfers");
            }
            lock (transfers)
            {
                if (transfers.Contains(t))
                {
                    throw new InvalidOperationException("The request has already been submitted");
                }
                if (transfers.Any(x => string.Equals(x.DownloadLocation.OriginalString.TrimStart('/'), t.DownloadLocation.OriginalString.TrimStart('/'), StringComparison.OrdinalIgnoreCase)))
                {
                    throw new InvalidOperationException("A request with the same DownloadLocation URI has already been submitted");
                }
                // This stub refuses a sixth transfer in the list, whereas the phone lets an
                // application keep up to 25 requests queued.
                if (transfers.Count >= 5)
                {
                    throw new InvalidOperationException("Unable to download. The application request limit has been reached");
                }
                transfers.Add(t);
            }
            // Only the Wi-Fi side of the preferences is checked here, so AllowBattery is ignored
            // and no transfer ever waits with WaitingForExternalPower. On the phone, a transfer
            // without AllowBattery is held until the device is on external power.
            if (!OnWifi && (t.Preferences & TransferPreferences.AllowCellular) == 0)
            {
                t.Status = TransferStatus.WaitingForWiFi;
                return;
            }
            Start(t);
        }

        static void Start(Transfer t)
        {
            t.Status = TransferStatus.Transferring;
            ThreadPool.QueueUserWorkItem(_ => Download(t));
        }

        static bool OnWifi
        {
            get
            {
                return Emulator.NetworkType == Net.NetworkInformation.NetworkInterfaceType.Wireless80211
                    || Emulator.NetworkType == Net.NetworkInformation.NetworkInterfaceType.Ethernet;
            }
        }

        /// <summary>As the OS does once the phone is on Wi-Fi: the transfers waiting for it start.</summary>
        internal static void NetworkChanged()
        {
            List<Transfer> waiting;
            lock (transfers) { waiting = transfers.Where(t => t.Status == TransferStatus.WaitingForWiFi).ToList(); }
            if (!OnWifi || waiting.Count == 0)
            {
                return;
            }
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                foreach (var t in waiting.Where(t => !t.Cancelled))
                {
                    Start(t);
                    t.Raise(true);
                }
            });
        }

        public static void Remove(BackgroundTransferRequest request)
        {
            lock (transfers)
            {
                if (!transfers.Remove(request.Transfer))
                {
                    throw new InvalidOperationException("The request is not in the queue");
                }
            }
            request.Transfer.Cancelled = true;
        }

        static void Download(Transfer t)
        {
            var dispatcher = Deployment.Current.Dispatcher;
            try
            {
                var web = (HttpWebRequest)WebRequest.Create(t.RequestUri);
                web.Method = t.Method;
                HttpWebResponse response;
                try
                {
                    response = (HttpWebResponse)web.GetResponse();
                }
                catch (WebException ex)
                {
                    response = ex.Response as HttpWebResponse;
                    if (response == null)
                    {
                        throw;
                    }
                }
                using (response)
                {
                    t.StatusCode = (int)response.StatusCode;
                    t.TotalBytesToReceive = response.ContentLength;
                    var store = IsolatedStorageFile.GetUserStoreForApplication();
                    string path = t.DownloadLocation.OriginalString.TrimStart('/');
                    string dir = Path.GetDirectoryName(path);
                    if (!string.IsNullOrEmpty(dir) && !store.DirectoryExists(dir))
                    {
                        store.CreateDirectory(dir);
                    }
                    using (var input = response.GetResponseStream())
                    using (var output = store.CreateFile(path))
                    {
                        var buffer = new byte[64 * 1024];
                        int n;
                        // This stub copies a response of any size. The phone limits download size
                        // by connection and power source, so it does not finish transfers that are
                        // too large for the current conditions.
                        while (!t.Cancelled && (n = input.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            output.Write(buffer, 0, n);
                            t.BytesReceived += n;
                            dispatcher.BeginInvoke(() => t.Raise(false));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                t.Error = ex;
            }
            if (t.Cancelled)
            {
                return;
            }
            dispatcher.BeginInvoke(() =>
            {
                t.Status = TransferStatus.Completed;
                t.Raise(true);
            });
        }

        internal static void Reset()
        {
            lock (transfers)
            {
                foreach (var t in transfers)
                {
                    t.Cancelled = true;
                }
                transfers.Clear();
            }
        }
    }
}
