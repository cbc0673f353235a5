/*
 * Formats a byte count as text: empty for zero, whole kilobytes from 1 KB up to just below 1 MB,
 * and megabytes cut to two decimal places otherwise.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Data;
using System.Globalization;
using VelveNix.ViewModel;
using VelveNix.Library.Helper;

namespace VelveNix.View.Behavior
{
    /// <summary>
    /// MP4的大小显示绑定
    /// </summary>
    public class TransferBytesReceivedConverter :IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int byteVal = (int)value;

            string returnVal = "";

            if (byteVal == 0)
            {
                returnVal = "";
            }
            else
            {
                //小于1MB
                int sizeInKB = byteVal / 1024;
                // Only values of 1024 to 1048575 bytes pass here; 5000 bytes gives 5000 / 1024 = 4
                // and the text "4KB", the remainder dropped by integer division.
                if (sizeInKB > 0 && sizeInKB < 1024)
                {
                    returnVal = sizeInKB.ToString() + "KB";
                }
                else
                {
                    // Values under 1024 bytes also land here because sizeInKB is 0: 512 bytes
                    // gives 0.00048828125 MB, shown as "0.00MB".
                    double sizeInKBDouble = byteVal / 1024d;
                    //大于1MB
                    decimal sizeInMB = (decimal)(sizeInKBDouble / 1024d);
                    int index = sizeInMB.ToString().IndexOf('.');
                    // Digits past the second decimal are cut, not rounded: 5000000 bytes is
                    // 4.76837158203125 MB and shows as "4.76MB"; exactly 1048576 bytes gives
                    // decimal 1, which has no '.', so the whole string "1MB" is used.
                    if (index < 0 || index + 3 > sizeInMB.ToString().Length)
                        returnVal = sizeInMB.ToString() + "MB";
                    else
                        returnVal = sizeInMB.ToString().Substring(0, index + 3) + "MB";
                }

            }
            return returnVal;
        }


        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }

    }
}
