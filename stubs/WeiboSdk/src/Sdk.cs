// Stand-in for WeiboSdk (a sign-in service): the app key data, the login result types and the
// message post. A post is written to the emulator's output and succeeds only with a token the
// stand-in's login page issued.
using System;
using System.Collections.Generic;
using System.Windows;
using PhoneStandIn;

namespace WeiboSdk
{
    public static class SdkData
    {
        public static string AppKey;
        public static string AppSecret;
        public static string RedirectUri;
    }

    public enum SdkErrCode { Success, NetException, AuthFail, ServerError }

    public class SdkAuthError
    {
        public SdkErrCode errCode;
        public string specificCode;
    }

    public class SdkAuth2Res
    {
        public string accesssToken;
        public string uID;
    }

    public delegate void OAuth2LoginBack(bool isSucess, SdkAuthError errCode, SdkAuth2Res response);

    public enum SdkRequestType { UPLOAD_MESSAGE }

    public class SdkCmdBase
    {
        public string acessToken;
    }

    public class cmdUploadMessage : SdkCmdBase
    {
        public string status;
    }

    public class SdkResponse
    {
        public SdkErrCode errCode;
        public string content;
    }

    public class SdkNetEngine
    {
        internal static readonly HashSet<string> IssuedTokens = new HashSet<string>();

        public void RequestCmd(SdkRequestType requestType, SdkCmdBase cmd, Action<SdkRequestType, SdkResponse> callback)
        {
            var message = cmd as cmdUploadMessage;
            bool signedIn;
            lock (IssuedTokens) { signedIn = cmd.acessToken != null && IssuedTokens.Contains(cmd.acessToken); }
            var response = new SdkResponse { errCode = signedIn ? SdkErrCode.Success : SdkErrCode.AuthFail };
            if (signedIn && message != null)
            {
                Emulator.Show("Weibo", message.status);
            }
            Deployment.Current.Dispatcher.BeginInvoke(() => callback(requestType, response));
        }
    }
}
