/*
 * A binding converter that drops the first four characters of a string, so "1234Today" becomes
 * "Today". Converting back is not supported.
 */
using System;
using System.Windows;

namespace VelveNix.View.Behavior
{
    public class HomeTimeConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// 页面首页今天明天星期
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a string at least four characters long. A shorter string makes
            // Substring throw, and so does null.
            string temp;
            temp = (string)value;
            temp = temp.Substring(4);
            return temp;
        }

        #region IValueConverter (IValueConverter)

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }

        #endregion
    }

}
