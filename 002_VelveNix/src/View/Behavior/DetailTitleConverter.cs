/*
 * Binding converter that returns a detail title of at most 20 characters. It prefers the current
 * album's OrgTitle from the application-level AlbumViewModel and falls back to the bound value.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using VelveNix.ViewModel;

namespace VelveNix.View.Behavior
{
    public class DetailTitleConverter : IValueConverter
    {
        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // If this lookup yields null, or CurrentAlbum is null, reading CurrentAlbum.OrgTitle
            // on the next line throws.
            AlbumViewModel viewmodel = Application.Current.Resources["AlbumViewModelDataSource"] as AlbumViewModel;
            string detailTitle = (string)value;
            if (!String.IsNullOrEmpty(viewmodel.CurrentAlbum.OrgTitle))
            {
                if (viewmodel.CurrentAlbum.OrgTitle.Length > 18)
                {
                    // Example: a 25-character OrgTitle becomes its first 17 characters plus "...",
                    // 20 in all.
                    return viewmodel.CurrentAlbum.OrgTitle.Substring(0, 17) + "...";
                }
                else
                {
                    return viewmodel.CurrentAlbum.OrgTitle;
                }
            }
            else
            {
                // Reached only when OrgTitle is null or empty. The bound value must then be a
                // non-null string, or Length throws.
                if (detailTitle.Length > 18)
                {
                    detailTitle = detailTitle.Substring(0, 17) + "...";
                }

                return detailTitle;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returning UnsetValue means a two-way binding writes nothing back to its source.
            return DependencyProperty.UnsetValue;
        }

        #endregion
    }
}
