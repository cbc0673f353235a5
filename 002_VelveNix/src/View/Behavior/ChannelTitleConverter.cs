/*
 * One-way binding converter that shows a channel name with a fixed text prefix in front of it.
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
    /// 频道标题显示绑定
    /// </summary>
    public class ChannelTitleConverter :IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The bound value must be a string; any other type throws InvalidCastException, while
            // null gives the prefix alone because string concatenation treats null as empty.
            string source = (string)value;

            source = "爱奇艺影视-" + source;

            return source;
           
        }


        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }

    }
}
