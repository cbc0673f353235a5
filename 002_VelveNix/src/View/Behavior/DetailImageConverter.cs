/*
 * Chooses the cover image shown on the detail page: the current album's OrgImgUrl when it is
 * non-empty, otherwise the bound value unchanged.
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
    /// 详情页封面图片显示绑定
    /// </summary>
    public class DetailImageConverter :IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The view model is looked up in application resources by the key
            // AlbumViewModelDataSource on every call, so the result follows whichever album is
            // current at conversion time rather than the bound object.
            var viewModel = Application.Current.Resources["AlbumViewModelDataSource"] as AlbumViewModel;
            if (!string.IsNullOrEmpty(viewModel.CurrentAlbum .OrgImgUrl ))
            {
                return viewModel.CurrentAlbum.OrgImgUrl;
            }
            else
                return value;
        }


        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }

    }
}
