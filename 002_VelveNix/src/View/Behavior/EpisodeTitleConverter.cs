/*
 * Builds the episode label for a list from the bound Episode and an AlbumViewModel passed as the
 * converter parameter; any other kind of value or parameter yields null.
 */
using System;
using System.Windows.Data;
using VelveNix.Model;
using VelveNix.ViewModel;
using System.Windows;

namespace VelveNix.View.Behavior
{
    /// <summary>
    /// 用于截取长度大于18的剧集标题为18个字符，增加"..."
    /// </summary>
    public class EpisodeTitleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is Episode)
            {
                Episode episode = value as Episode;
                if (parameter != null && parameter is AlbumViewModel)
                {
                    AlbumViewModel albumVM = parameter as AlbumViewModel;
                    // In categories 2 and 4 the label uses the episode's Order instead of its
                    // name, so Order 5 yields 第5集; EpisodeTitleWidthConverter narrows the column
                    // for the same two categories.
                    if (albumVM.CurrentAlbum.CategoryId == 2 || albumVM.CurrentAlbum.CategoryId == 4)
                    {
                        return "第" + episode.Order + "集";
                    }
                    else if (episode.Name.Length <= 18)
                    {
                        return episode.Name;
                    }
                    else
                    {
                        // A 25-character name keeps its first 18 characters plus "...", 21 in all;
                        // names of 18 characters or fewer pass unchanged.
                        return episode.Name.Substring(0, 18) + "...";
                    }
                }
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only.
            return System.Windows.DependencyProperty.UnsetValue;
        }
    }
}
