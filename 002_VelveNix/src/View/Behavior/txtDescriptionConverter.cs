/*
 * Shortens text for one-way binding: strings over 940 characters become their first 937 plus
 * "...", exactly 940, so a 1000-character description shows as 940 characters. Shorter text and
 * null pass through unchanged. ConvertBack returns UnsetValue, so nothing is written back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Data;

namespace VelveNix.View.Behavior
{
    public class txtDescriptionConverter:IValueConverter
    {
        public System.Object Convert(System.Object value, System.Type targetType, System.Object parameter, System.Globalization.CultureInfo culture)
        {
            string descriptionStr = (string)value;
            if (descriptionStr != null && descriptionStr.Length > 940)
            {
                descriptionStr = descriptionStr.Substring(0, 937) + "...";
            }
            return descriptionStr;
        }

        public System.Object ConvertBack(System.Object value, System.Type targetType, System.Object parameter, System.Globalization.CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
