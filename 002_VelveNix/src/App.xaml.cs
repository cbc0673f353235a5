/*
 * Hosts the app's lifecycle handlers and many public static fields that act as shared state
 * between pages: navigation flags, selected ids, the current album data and the session context.
 * On launch it may end the app on a GSM connection by throwing QuitException, which the
 * unhandled-exception handler lets through, while other exceptions are recovered from by
 * navigating back or to MainPage. LoadState and SaveState keep CurrentContext both in the phone
 * service state and in isolated storage settings. On closing it sends a GET to an exit URL without
 * waiting for it and clears the album data. Static fields keep their values only while the process
 * lives; after tombstoning they start again from these initialisers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.IsolatedStorage;
using System.Net;
using System.Net.NetworkInformation;
using System.Windows;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using VelveNix.Library.Helper;
using VelveNix.Model;
using System.Xml.Linq;
using VelveNix.ViewModel;

namespace VelveNix
{
    public partial class App : Application
    {
        public static string Version = "2.1";
        public static string LatestVersion = "";

        /// <summary>
        /// Reset to true by Application_Launching on each fresh start.
        /// </summary>
        public static bool IsFirstStartApp = true;
        public static int SelectedId = -1;
        public static bool IsReminded = false;
        public static double PlayedTime = 0;
        public static bool IsFullScreen = true;
        public static bool IsDeactivated = false;
        public static bool FromPlay = false;

        /// <summary>
        /// When true, Application_UnhandledException neither marks exceptions handled nor
        /// navigates, so they stay unhandled.
        /// </summary>
        public static bool _historyItemLaunch = false;

        public static bool IsFirstInPlayer = true;
        public static String InitUrl = null;
        public static XElement CurrentAlbum = null;
        public static System.Windows.Controls.Image HubImage = null;
        public static int AlbumID = 0;
        public static int CategoryID = 0;
        public static String UpdateType = null;
        public static Stream imgStr = null;

        public static ObservableCollection<Album> CurrentAppAlbums;

        public static ObservableCollection<Album> AppAlbums { get; set; }

        public static bool isSkip = true;

        public static bool isFirstGotoIndexSecondPage = true;

        public static bool isFromStone = false;

        public static bool isRemove = false;

        public static bool isBackFromDownloadPage = false;

        public PhoneApplicationFrame RootFrame { get; private set; }

        public static bool IsCloseApplication { get; set; }

        public static XDocument AppXmlData { get; set; }

        public static XDocument DORDATORMoreInfo { get; set; }

        /// <summary>
        /// This is persisted under the key "DORDATORContext" by SaveState and LoadState.
        /// </summary>
        public static TombstoneModel CurrentContext { get; set; }

        public static string NetWorkType { get; set; }

        public static string cateIdFromShellTile = "";

        public static bool isFromShellTile = false;

        public static bool isFromListShellTile = false;

        public static bool isFromRankShellTile = false;

        public static string cateIdFromNewHub = "";

        public static string SearchKey { get; set; }

        public static string myplay { get; set; }

        public static string RealTime { get; set; }

        public static string DeviceID { get; set; }

        public static string TV_ID { get; set; }

        public static string VedioTitle { get; set; }

        public static int Start_Time { get; set; }

        public static int End_Time { get; set; }

        public static bool _newHistoryItemLaunch = false;

        public static bool _newHistoryItemLaunch2 = false;

        public static bool _newHistoryItemLaunch3 = false;

        /// <summary>
        /// Holds the result of the most recent CkeckNetWorkIsAvailable call; only that method
        /// writes it.
        /// </summary>
        private static bool networkIsAvailable;

        public static string AccessToken = null;

        public static string uID = null;

        public static string tvIdForShare = "";

        public static VvLog VvData = new VvLog();

        public static String albumIdFromShellTile;

        public static int channelIdFromShellTile;

        public static String albumIdFromNewHub;

        public App()
        {
            UnhandledException += Application_UnhandledException;
            InitializeComponent();

            InitializePhoneApplication();
        }

        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            // The network type is compared as a string; only the exact value "GSM" triggers the
            // prompt.
            if (NetworkHelper.GetNetWorkType() == "GSM")
            {
                if (MessageBox.Show(PromtMessage.MsgGSMIn2, PromtMessage.ExitAppTitle, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                {
                    // Choosing OK ends the app: Application_UnhandledException returns early for
                    // QuitException, so the exception stays unhandled. Cancel continues the normal
                    // launch.
                    throw new QuitException();
                }
            }
            IsFirstStartApp = true;
            // A fresh launch starts a new context holding only the device id; SaveState writes the
            // context only while this Did is non-empty.
            CurrentContext = new TombstoneModel { Did = DeviceInfo.GetDeviceUniqueId() };
        }

        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            // Set whenever the app comes back after deactivation. isFromStone is set as well only
            // when the instance was not preserved, meaning the process restarted and the static
            // fields above were reset to their initialisers.
            IsDeactivated = true;
            if (!e.IsApplicationInstancePreserved)
            {
                isFromStone = true;
            }
        }

        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
        }

        /// <summary>
        /// When the key is absent, CurrentContext is left as it is. Any failure leaves
        /// CurrentContext unchanged.
        /// </summary>
        public static void LoadState()
        {
            try
            {
                var pas = PhoneApplicationService.Current;
                var settings = IsolatedStorageSettings.ApplicationSettings;

                // TryGetValue overwrites this instance in both outcomes; only a found value is
                // used.
                TombstoneModel context = new TombstoneModel();
                if (settings.TryGetValue("DORDATORContext", out context))
                {
                    // The stored context goes into the phone service state as well as
                    // CurrentContext, so both hold the same object.
                    pas.State["DORDATORContext"] = context;
                    CurrentContext = context;
                }
            }
            catch
            {
            }
        }

        public static void SaveState()
        {
            try
            {
                var pas = PhoneApplicationService.Current;
                var settings = IsolatedStorageSettings.ApplicationSettings;
                // CurrentContext must be non-null here; if it is null the resulting exception is
                // caught and nothing is stored.
                if (!string.IsNullOrEmpty(CurrentContext.Did))
                {
                    // The context goes into the service state first and is then copied from there
                    // into the persistent settings.
                    pas.State["DORDATORContext"] = CurrentContext;

                    if (pas.State.ContainsKey("DORDATORContext"))
                    {
                        settings["DORDATORContext"] = pas.State["DORDATORContext"];
                    }
                    // Save writes the settings to isolated storage at once instead of leaving them
                    // only in memory.
                    settings.Save();
                }
            }
            catch
            {
            }
        }

        private void Application_Closing(object sender, ClosingEventArgs e)
        {
            try
            {
                // The exit notice is a GET whose reply is read and dropped by ResponseCallback;
                // closing does not wait for it.
                Uri uri = new Uri(UrlHelper.MakeExitAppUrl());
                HttpWebRequest request = WebRequest.Create(uri) as HttpWebRequest;
                request.Method = "GET";
                try
                {
                    request.BeginGetResponse(ResponseCallback, request);
                }
                catch (Exception ex)
                {
                }
                // The album list is emptied before the reference is dropped, so any view bound to
                // the same collection sees it cleared.
                if(AppAlbums != null)
                {
                    AppAlbums.Clear();
                    AppAlbums = null;
                }
                if (AppXmlData != null)
                {
                    // RemoveNodes strips the document's children before the reference is released.
                    AppXmlData.RemoveNodes();
                    AppXmlData = null;
                }
            }
            catch
            {
            }
        }

        // code to execute if a navigation fails
        private void RootFrame_NavigationFailed(object sender, System.Windows.Navigation.NavigationFailedEventArgs e)
        {
            if (System.Diagnostics.Debugger.IsAttached)
            {
                System.Diagnostics.Debugger.Break();
            }
        }

        /// <summary>
        /// check network is available?
        /// </summary>
        public static bool CkeckNetWorkIsAvailable()
        {
            // Re-queries the platform on every call instead of relying on the cached field.
            networkIsAvailable = NetworkInterface.GetIsNetworkAvailable();
            return networkIsAvailable;
        }

        private void ResponseCallback(IAsyncResult result)
        {
            HttpWebRequest request = result.AsyncState as HttpWebRequest;
            // EndGetResponse completes the request started in Application_Closing; the request
            // object comes back through AsyncState.
            WebResponse response = request.EndGetResponse(result);

            try
            {
                using (Stream responseStream = response.GetResponseStream())
                {
                    using (StreamReader sr = new StreamReader(responseStream))
                    {
                        // The body is read to the end and discarded; nothing from it is kept.
                        sr.ReadToEnd();
                    }
                }
            }
            catch
            {
            }
        }

        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            try
            {
                if (e.ExceptionObject is QuitException)
                {
                    return;
                }

                // Recovery path: the exception is marked handled so the app keeps running, then
                // the frame goes back one page or, with no back history, to MainPage.
                if (!_historyItemLaunch)
                {
                    e.Handled = true;
                    if (RootFrame.CanGoBack)
                    {
                        RootFrame.GoBack();
                    }
                    else
                    {
                        RootFrame.Navigate(new Uri("/VelveNix;component/MainPage.xaml", UriKind.Relative));
                    }
                }
            }
            catch
            {
            }
        }

        #region Phone application initialization

        // Avoid double-initialization
        private bool phoneApplicationInitialized = false;

        // Do not add any additional code to this method
        private void InitializePhoneApplication()
        {
            // Guards against running the setup twice on the same instance.
            if (phoneApplicationInitialized)
                return;

            // Create the frame but don't set it as RootVisual yet; this allows the splash
            // screen to remain active until the application is ready to render.
            RootFrame = new TransitionFrame();
            // RootVisual is assigned on the first Navigated event, so the splash screen stays
            // until the first page has loaded.
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            // Handle navigation failures
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            phoneApplicationInitialized = true;
        }

        // Do not add any additional code to this method
        private void CompleteInitializePhoneApplication(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            // Set the root visual to allow the application to render
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // Remove this handler since it is no longer needed
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }

        #endregion

        public object ViewModel
        {
            get;
            set;
        }
    }
}
