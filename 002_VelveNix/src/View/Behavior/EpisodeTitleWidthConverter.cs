/*
 * Picks the width of the episode title column from the current album's category, ignoring the
 * bound value and the parameter.
 */
using System;
using System.Windows;
using System.Windows.Data;
using VelveNix.ViewModel;

namespace VelveNix.View.Behavior
{
    public class EpisodeTitleWidthConverter : IValueConverter
    {       
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
                // Reads the shared AlbumViewModel from application resources, so the result
                // follows whichever album is current when the conversion runs.
                AlbumViewModel albumVM = Application.Current.Resources["AlbumViewModelDataSource"] as AlbumViewModel;
                // Categories 2 and 4, which EpisodeTitleConverter shows as short numbered labels,
                // get 148; all others get 333.
                if (albumVM.CurrentAlbum.CategoryId == 2 || albumVM.CurrentAlbum.CategoryId == 4)
                {
                    return 148;
                }
                else
                {
                    return 333;
                }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {          
            return DependencyProperty.UnsetValue;
        }
    }
}
