/*
 * Filters the list of sort options shown to the user, based on the channel selected in the shared
 * AlbumCollectionViewModel.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;
using VelveNix.Model;
using VelveNix.ViewModel;

namespace VelveNix.View.Behavior
{
    public class SortTypesConverter : IValueConverter
    {
        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                var currentAlbumCollectionViewModel = Application.Current.Resources["AlbumCollectionViewModelDataSource"] as AlbumCollectionViewModel;
                // Options are removed only when the value is an ObservableCollection<SortType> and
                // the current channel category has Id 7; in every other case the input goes
                // through untouched.
                if (value != null && value is ObservableCollection<SortType> &&
                    currentAlbumCollectionViewModel.CurrentChannelCategory != null &&
                    currentAlbumCollectionViewModel.CurrentChannelCategory.Id == 7)
                {
                    // A new collection is built, so the source list keeps its option with Id 4;
                    // for example, options with Ids 1, 4 and 5 come out as 1 and 5.
                    var sortTypesTemp = new ObservableCollection<SortType>();
                    var sorttypes = value as ObservableCollection<SortType>;
                    foreach (var st in sorttypes)
                    {
                        if (st.Id != 4)
                            sortTypesTemp.Add(st);
                    }
                    return sortTypesTemp;
                }
                return value;
            }
            catch
            {
                // Any exception, such as a missing resource, falls back to returning the value
                // unfiltered.
                return value;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
        #endregion
    }
}
