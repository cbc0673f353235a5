// Stand-in for WeiboSdk's login page (/WeiboSdk;component/PageViews/AuthenticationView.xaml): no
// browser; when shown it answers as a user who signs in, or with what a test set
// (PageViews.AuthenticationView.SignInAnswer; null: the user backs out of the login).
using System;
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;

namespace WeiboSdk
{
    public static class PageViews
    {
        /// <summary>The login page's callbacks, as the app sets them before navigating there.</summary>
        public static class AuthenticationView
        {
            public static OAuth2LoginBack OAuth2VerifyCompleted;
            public static EventHandler OBrowserCancelled;

            /// <summary>What the next login answers (no such member in the SDK); null: the user cancels.</summary>
            public static SdkErrCode? SignInAnswer = SdkErrCode.Success;
        }
    }

    public partial class LoginPage : PhoneApplicationPage
    {
        public LoginPage()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            if (e.NavigationMode != NavigationMode.New)
            {
                return;
            }
            SdkErrCode? answer = PageViews.AuthenticationView.SignInAnswer;
            PageViews.AuthenticationView.SignInAnswer = SdkErrCode.Success;
            Dispatcher.BeginInvoke(() =>
            {
                if (answer == null)
                {
                    if (PageViews.AuthenticationView.OBrowserCancelled != null) PageViews.AuthenticationView.OBrowserCancelled(this, EventArgs.Empty);
                    return;
                }
                SdkAuth2Res token = null;
                if (answer == SdkErrCode.Success)
                {
                    token = new SdkAuth2Res { accesssToken = Guid.NewGuid().ToString("N"), uID = "10001" };
                    lock (SdkNetEngine.IssuedTokens) { SdkNetEngine.IssuedTokens.Add(token.accesssToken); }
                }
                if (PageViews.AuthenticationView.OAuth2VerifyCompleted != null)
                {
                    PageViews.AuthenticationView.OAuth2VerifyCompleted(answer == SdkErrCode.Success,
                        new SdkAuthError { errCode = answer.Value, specificCode = answer == SdkErrCode.ServerError ? "21327" : "" }, token);
                }
            });
        }
    }
}
