/*
 * Turns a status name into the Chinese label that a TextBlock shows. It matches on
 * value.ToString(), so an enum value is matched by its member name. Blank text or an unlisted name
 * gives an empty string, and ConvertBack leaves the binding one-way.
 */
using System;
using System.Windows;

namespace VelveNix.View.Behavior
{
    public class TransferStatusConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Value决定textblock显示状态
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value throws here, before the blank check can run.
            var val = value.ToString();
            string res = "";
            if (!string.IsNullOrWhiteSpace(val))
            {
                switch (val)
                {
                    case "Completed":
                        res = "完成离线";
                        break;
                    // None and Unknown map to the same failure label.
                    case "None":
                        res = "离线失败";
                        break;
                    case "Paused":
                        res = "已暂停";
                        break;
                    case "Transferring":
                        res = "离线中";
                        break;
                    case "Unknown":
                        res = "离线失败";
                        break;
                    case "Waiting":
                        res = "等待中...";
                        break;
                    case "WaitingForExternalPower":
                        res = "等待外部电源接入";
                        break;
                    case "WaitingForExternalPowerDueToBatterySaverMode":
                        res = "等待外部电源接入以关闭节电模式";
                        break;
                    case "WaitingForNonVoiceBlockingNetwork":
                        res = "等待网络无声提示";
                        break;
                    case "WaitingForWiFi":
                        res = "等待wifi接入";
                        break;
                    // An unlisted name leaves res empty, so the TextBlock shows nothing.
                    default:
                        break;
                }

            }
            return res;
        }

        #region IValueConverter (IValueConverter)


        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }

        #endregion
    }
}
