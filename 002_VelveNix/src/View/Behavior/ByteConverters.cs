/*
 * Two one-way XAML value converters: one formats DateTime values as "yyyy-MM-dd" text, and the
 * other turns a name string into a relative PNG path under "Resources/". Neither converts back;
 * both return DependencyProperty.UnsetValue from ConvertBack, so two-way bindings write nothing to
 * the source.
 */
using System;
using System.Windows.Data;

namespace VelveNix.View.Behavior
{
    #region TimeConvert

    public class CreateTimeConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter,
                              System.Globalization.CultureInfo culture)
        {
            if (null != value)
            {
                if (value is DateTime)
                {
                    // The DateTime is turned into text and parsed back before formatting, so only
                    // the date part survives; for example, 2012-03-05 14:20 becomes "2012-03-05".
                    DateTime date = DateTime.Parse(value.ToString());
                    return string.Format("{0:yyyy-MM-dd}", date);
                }
                else
                {
                    // Values that are not DateTime, such as preformatted strings, pass through
                    // unchanged, and so does null.
                    return value;
                }
            }
            else
            {
                return value;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter,
                                  System.Globalization.CultureInfo culture)
        {
            return System.Windows.DependencyProperty.UnsetValue;
        }

        #endregion
    }
    #endregion

    #region ChangeBackgroundImg
    public class ChannelBackImgConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter,
                              System.Globalization.CultureInfo culture)
        {
            // The value must be a string or null, or the cast throws; "news" becomes
            // "Resources/news.png", and null becomes "Resources/.png".
            string str = (string)value;
            str = "Resources/" + str + ".png";
            return str;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
                                  System.Globalization.CultureInfo culture)
        {
            return System.Windows.DependencyProperty.UnsetValue;
        }

        #endregion
    }
    #endregion
}
