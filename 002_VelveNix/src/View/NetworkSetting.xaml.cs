using System.Windows;
using Microsoft.Phone.Controls;
using VelveNix.Helper;
using VelveNix.Library.Helper;

namespace VelveNix.View
{
    /// <summary>
    /// The mobile data reminder: one of the three boxes is checked, the one NetworkCheck reports.
    /// </summary>
    public partial class NetworkSetting : PhoneApplicationPage
    {
        public NetworkSetting()
        {
            InitializeComponent();
            ShowRemindType();
        }

        private void ShowRemindType()
        {
            string remindType = NetworkCheck.GetRemindType();
            chkEveryTime.IsChecked = remindType == NetworkHelper.Remind_EveryTime;
            chkOnce.IsChecked = remindType == NetworkHelper.Remind_Once;
            chkNever.IsChecked = remindType == NetworkHelper.Remind_Never;
        }

        private void Remind_Click(object sender, RoutedEventArgs e)
        {
            if (sender == chkOnce)
            {
                NetworkCheck.UpdateNotifyRemindType(NetworkHelper.Remind_Once);
            }
            else if (sender == chkNever)
            {
                NetworkCheck.UpdateNotifyRemindType(NetworkHelper.Remind_Never);
            }
            else
            {
                NetworkCheck.UpdateNotifyRemindType(NetworkHelper.Remind_EveryTime);
            }
            // A tap on the box already checked unchecks it; reading the setting back checks it again.
            ShowRemindType();
        }
    }
}
