/*
 * Drives a pivot page with a help tab and a feedback tab; the application bar, which holds the
 * submit button, is shown only while the feedback tab is selected. On submit, the message,
 * optional email and optional phone are checked, copied into the FeedBackModel held by the shared
 * view model from the application resources, and sent through the dispatcher before the page
 * navigates back. When App.isFromStone is set, arrival on the page reloads the saved "moreinfo"
 * XML into App.DORDATORMoreInfo and restores the pivot index from isolated storage; leaving the
 * page saves that index. The isOpen flag lets the email link open the compose task once per visit.
 */
#pragma warning disable 1591

namespace VelveNix.View
{
    using VelveNix.Model;
    using VelveNix.ViewModel;
    using System;
    using System.Linq;
    using System.Windows;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.Serialization.Json;
    using System.Windows.Navigation;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media.Animation;
    using Microsoft.Phone;
    using Microsoft.Phone.Controls;
    using Microsoft.Phone.Shell;
    using System.Windows.Threading;
    using System.IO;
    using VelveNix.Library.Helper;
    using System.Xml.Linq;
    /// <summary>
    /// HelpAndFeedback
    /// </summary>
    public partial class HelpAndFeedback : Microsoft.Phone.Controls.PhoneApplicationPage
    {
        /// <summary>
        /// The page's transient state dictionary, written in OnNavigatedFrom alongside the
        /// persistent settings.
        /// </summary>
        private Microsoft.Phone.Shell.PhoneApplicationService phoneAppServeice = Microsoft.Phone.Shell.PhoneApplicationService.Current;
        /// <summary>
        /// Persistent settings: "moreinfo" is read here, and "selectedListid" is both written and
        /// read here.
        /// </summary>
        private System.IO.IsolatedStorage.IsolatedStorageSettings settings = System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings;
        /// <summary>
        /// ViewModel
        /// </summary>
        private DORDATORMoreViewModel feedBackVM = Application.Current.Resources["DORDATORMoreViewModelDataSource"] as DORDATORMoreViewModel;
        /// <summary>
        /// 防止多次点击问题
        /// </summary>
        private bool isOpen;
        /// <summary>
        /// HelpAndFeedback
        /// </summary>
        public HelpAndFeedback()
        {
            InitializeComponent();
            this.isOpen = false;
            // Each new page instance puts a fresh FeedBackModel into the shared view model, so
            // values from an earlier visit are not carried over.
            this.feedBackVM.FeedBackInfo = new FeedBackModel();
        }

        /// <summary>
        /// 界面跳转时
        /// </summary>
        /// <param name="e"></param>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Reset on every arrival, including the return from the email compose task, so the
            // email link works again.
            this.isOpen = false;
            //初始化选中的项为-1
            int selectedListId = -1;
            //作为浏览器时重新获取到状态值  
            if (App.isFromStone)
            {
                //实例化信息类
                string moreInfoXML;
                // If the key is missing, moreInfoXML stays null and the next check skips the
                // reload.
                settings.TryGetValue("moreinfo", out moreInfoXML);
                if (!string.IsNullOrEmpty(moreInfoXML))
                {
                    //创建存储流
                    TextReader textReader = new StringReader(moreInfoXML);
                    // Saved XML is parsed into App.DORDATORMoreInfo before the view model reloads
                    // from it.
                    App.DORDATORMoreInfo = XDocument.Load(textReader);
                    //实例化qiyi ViewModel
                    DORDATORMoreViewModel dordatorViewModel = Application.Current.Resources["DORDATORMoreViewModelDataSource"] as DORDATORMoreViewModel;
                    // The view model reloads only when its data was lost; a view model that still
                    // holds its data is left as it is.
                    if (dordatorViewModel.DORDATORMoreInfo == null)
                    {
                        dordatorViewModel.OnGetDORDATORMoreInfo(null);
                    }
                }
                //同时恢复选中的项
                if (settings.Contains("selectedListid"))
                {
                    settings.TryGetValue("selectedListid", out selectedListId);
                    // Only non-negative indexes are ever stored, so this restores a real pivot
                    // item.
                    this.helpPivot.SelectedIndex = selectedListId;
                }
            }
        }

        /// <summary>
        /// 界面离开时
        /// </summary>
        /// <param name="e"></param>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            //退出前保存选中的项
            if (helpPivot.SelectedIndex != -1)
            {
                // The index is saved only when a pivot item is selected; the copy in settings
                // survives tombstoning and is the one read back in OnNavigatedTo.
                phoneAppServeice.State["selectedListid"] = helpPivot.SelectedIndex;
                settings["selectedListid"] = phoneAppServeice.State["selectedListid"];
            }
            base.OnNavigatedFrom(e);
        }

        private void HyperlinkButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.isOpen==false)
                {
                    // The flag is set before Show, so further taps while the compose task launches
                    // are ignored; it stays true until OnNavigatedTo runs again, even if Show
                    // throws and the exception is swallowed.
                    this.isOpen = true;
                    Microsoft.Phone.Tasks.EmailComposeTask emailComposeTask=new Microsoft.Phone.Tasks.EmailComposeTask();
                    emailComposeTask.Subject = "反馈";
                    emailComposeTask.To = "feedback@mail.example";
                    emailComposeTask.Show();
                    
                }
            }
            catch
            {
                
            }
        }
        /// <summary>
        /// 限制反馈信息的输入长度
        /// </summary>
        private void txtMsg_KeyDown(object sender, KeyEventArgs e)
        {
            
            // Once the text has 200 characters, every key except Backspace is blocked and
            // TooManyMsg is shown; for example, typing "a" at length 200 is rejected. Input that
            // does not come through KeyDown is trimmed in txtMsg_TextChanged.
            if (this.txtMsg.Text.Length >= 200)
            {
                if (e.Key == Key.Back)
                {
                    e.Handled = false;
                }
                else
                {
                    MessageBox.Show(PromtMessage.TooManyMsg);
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// 提交反馈信息
        /// </summary>
        private bool submit_message()
        {
            // feed is the view model's own FeedBackInfo object, so the assignments below change it
            // in place.
            FeedBackModel feed = this.feedBackVM.FeedBackInfo;
            // Returns false without submitting, so the caller stays on the page.
            if (!App.CkeckNetWorkIsAvailable())
            {
                MessageBox.Show(PromtMessage.NetworkIsNotVilable);
                return false;
            }
            //获取反馈类型
            feed.FeedType = this.feedBackVM.FeedTypes.Where(item => item.IsChecked).Single().Id;
            //获取反馈信息
            feed.FeedBackMessage = this.txtMsg.Text;
            //获取email
            feed.Email = this.txtEmail.Text;
            //获取电话
            feed.CellPhone = this.txtCellPhone.Text;
            //提交信息
            this.Dispatcher.BeginInvoke(() =>
            {
                // The submit is queued on the dispatcher, so this method returns true and the
                // caller navigates back before OnSubmitFeedBackMessage runs.
                this.feedBackVM.OnSubmitFeedBackMessage(feed);
            });
            // True means the submit was queued, not that it succeeded.
            return true;
        }

        /// <summary>
        /// SubmitBarIconButton_Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SubmitMsg_Click(object sender, EventArgs e)
        {
            FeedBackModel feed = this.feedBackVM.FeedBackInfo;
            //提示信息不能为空
            if (string.IsNullOrEmpty(this.txtMsg.Text) || String.IsNullOrWhiteSpace(txtMsg.Text))
            {
                // A message made only of whitespace counts as empty.
                MessageBox.Show(PromtMessage.FeedBackMsgCannotBeEmpty);
                return;
            }
            if (!string.IsNullOrEmpty(txtEmail.Text))
            {
                try
                {
                    char lastChar = this.txtEmail.Text.ElementAt(this.txtEmail.Text.Length - 1);
                    if (((lastChar >= 'a' && lastChar <= 'z') || (lastChar >= 'A' && lastChar <= 'Z')) && this.txtEmail.Text.Contains('@') && this.txtEmail.Text.Contains('.'))
                    {
                        if (!string.IsNullOrEmpty(this.txtCellPhone.Text))
                        {
                            // The phone must be 11 characters and start with '1'; for example,
                            // "13800000000" passes, and a 10-character number shows
                            // PhoneNumberError. Only the length and the first character are
                            // checked.
                            if (this.txtCellPhone.Text.Length == 11 && this.txtCellPhone.Text.ElementAt(0) == '1')
                            {
                                if (this.submit_message())
                                    this.NavigationService.GoBack();
                            }
                            else
                            {
                                MessageBox.Show(PromtMessage.PhoneNumberError);
                            }
                        }
                        else
                        {
                            // A valid email and no phone: submit with the email alone.
                            if (this.submit_message())
                                this.NavigationService.GoBack();
                        }
                    }
                    else
                    {
                        MessageBox.Show(PromtMessage.MsgIsMail);
                    }
                }
                catch
                {
                    
                }
            }
            //检查电话号码是否为空
            else
            {
                // No email was given, so the phone, if present, is checked by the same rule as
                // above.
                if (!string.IsNullOrEmpty(this.txtCellPhone.Text))
                {
                    if (this.txtCellPhone.Text.Length == 11 && this.txtCellPhone.Text.ElementAt(0) == '1')
                    {
                        if (this.submit_message())
                            this.NavigationService.GoBack();
                    }
                    else
                    {
                        MessageBox.Show(PromtMessage.PhoneNumberError);
                        return;
                    }
                }
                else
                {
                    // Both email and phone are empty, so only the message and feed type are
                    // submitted.
                    if (this.submit_message())
                        this.NavigationService.GoBack();
                }
            }
        }
        private void txtMsg_TextChanged(object sender, TextChangedEventArgs e)
        {
            //防止经过屏蔽的快捷键输入超过限制字符
            if (this.txtMsg.Text.Length > 200)
            {
                // Select(200, 0) puts the caret after the last character kept instead of at the
                // start.
                this.txtMsg.Text = this.txtMsg.Text.Substring(0, 200);
                this.txtMsg.Select(200, 0);
            }
        }
        /// <summary>
        /// 当选中反馈时显示应用栏
        /// </summary>
        private void helpPivot_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index 1 is the feedback tab, the only tab on which the submit button in the
            // application bar is reachable.
            if (this.helpPivot.SelectedIndex == 1)
            {
                this.ApplicationBar.IsVisible = true;
            }
            else
            {
                this.ApplicationBar.IsVisible = false;
            }
        }
    }
}

#pragma warning restore 1591
