/*
 * Converts a bool binding to Visibility: true gives Visible and false gives Collapsed. The value
 * must be a bool, because the direct cast throws otherwise. ConvertBack returns UnsetValue, so a
 * two-way binding never writes back.
 */
using System;
using System.Windows;

namespace VelveNix.View.Behavior
{
    public class BoolToNoVisibilityConverter : System.Windows.Data.IValueConverter
    {
        #region IValueConverter (IValueConverter)

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (bool)value ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }

        #endregion
    }
}
