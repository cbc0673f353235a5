using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using VelveNix.Library.Helper;
using WeiboSdk;

namespace VelveNix.View
{
    /// <summary>
    /// Posts the recommendation of an album to Sina Weibo with the token the login gave.
    /// </summary>
    public partial class Share : PhoneApplicationPage
    {
        public Share()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // After a fresh login the SDK's login page is behind this one; it is dropped so Back
            // returns to the album.
            if (App.isRemove)
            {
                App.isRemove = false;
                this.NavigationService.RemoveBackEntry();
            }
            if (e.NavigationMode == NavigationMode.New)
            {
                txtShare.Text = string.Format(PromtMessage.FXWeiBo, this.NavigationContext.QueryString["Title"]);
            }
        }

        private void txtShare_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtShare.Text.Length > 120)
            {
                MessageBox.Show(PromtMessage.TooManyMsgForShare);
                txtShare.Text = txtShare.Text.Substring(0, 120);
            }
        }

        private void Send_Click(object sender, EventArgs e)
        {
            cmdUploadMessage message = new cmdUploadMessage();
            message.acessToken = App.AccessToken;
            message.status = txtShare.Text;
            new SdkNetEngine().RequestCmd(SdkRequestType.UPLOAD_MESSAGE, message, (requestType, response) =>
            {
                if (response.errCode == SdkErrCode.Success)
                {
                    MessageBox.Show("分享成功");
                    this.NavigationService.GoBack();
                }
                else
                {
                    MessageBox.Show("分享失败");
                }
            });
        }
    }
}
