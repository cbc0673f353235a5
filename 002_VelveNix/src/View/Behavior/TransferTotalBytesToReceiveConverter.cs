/*
 * Formats a byte count as a short size text for display.
 */
using System;
using System.Windows.Data;

namespace VelveNix.View.Behavior
{
    public class TransferTotalBytesToReceiveConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed int. Zero gives an empty string, and counts of at least 1
            // KB but under 1 MB give whole kilobytes, so 2048 becomes "2KB".
            var sizeInByte = (int)value;
            string size = "";
            if (sizeInByte == 0)
            {
                size = "";
            }
            else
            {
                var sizeInKB = sizeInByte / 1024;
                if (sizeInKB > 0 && sizeInKB < 1024)
                {
                    size = sizeInKB + "KB";
                }
                else
                {
                    // Counts under 1 KB also land here, so 500 bytes gives "0.00MB". The MB figure
                    // is cut, not rounded, to two decimals: 1572864 bytes becomes "1.5MB" and
                    // 3145728 becomes "3MB".
                    var sizeInKBDouble = (double)sizeInByte / 1024;
                    var sizeInMBDouble = sizeInKBDouble / 1024;
                    var sizeInMBString = ((decimal)sizeInMBDouble).ToString();
                    var pos = sizeInMBString.IndexOf('.');
                    size = (pos < 0 ? sizeInMBString : sizeInMBString.Substring(0, Math.Min(pos + 3, sizeInMBString.Length))) + "MB";
                }
            }
            return size;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return System.Windows.DependencyProperty.UnsetValue;
        }
    }
}
