/*
 * Holds one ranking entry for binding: a category title and id, a list of small albums, and the
 * IsRankpintostart flag. Each setter stores the value and raises NotifyPropertyChanged with the
 * property name as a literal, with no equality check.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using VelveNix.Library.Helper;
using System.Collections.ObjectModel;



namespace VelveNix.Model
{
    public class EasyRankModel : PropertyChangeBase
    {
        /// <summary>
        /// 分类名称
        /// </summary>
        private string _category_title;
        public string Category_title
        {
            get
            {
                return _category_title;
            }
            set
            {
                _category_title = value;
                NotifyPropertyChanged("Category_title");
            }
        }

        /// <summary>
        /// 分类id
        /// </summary>
        private string _category_id;
        /// <summary>
        /// Unlike Category.Id, this id is kept as a string, so it must be parsed before it can be
        /// compared with integer channel ids.
        /// </summary>
        public string Category_id
        {
            get
            {
                return _category_id;
            }
            set
            {
                _category_id = value;
                NotifyPropertyChanged("Category_id");
            }
        }

        /// <summary>
        /// 专辑数组
        /// </summary>
        private ObservableCollection<SmallAlbum> _smallRankAlbum;
        public ObservableCollection<SmallAlbum> SmallRankAlbum
        {
            get
            {
                return _smallRankAlbum;
            }
            set
            {
                _smallRankAlbum = value;
                NotifyPropertyChanged("SmallRankAlbum");
            }
        }

        /// <summary>
        /// Changing the flag notifies bindings the same way as the other properties.
        /// </summary>
        private bool isRankpintostart;
        public bool IsRankpintostart
        {
            get
            {
                return isRankpintostart;
            }
            set
            {
                isRankpintostart = value;
                NotifyPropertyChanged("IsRankpintostart");
            }
        }
    }
}
