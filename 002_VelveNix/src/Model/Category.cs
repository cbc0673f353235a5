/*
 * Holds one programme category (栏目) for data binding: its own id, parent id, filter-zone id, name,
 * image URL and two observable album lists. Each property keeps a private backing field. Each
 * setter stores the value and then calls NotifyPropertyChanged from PropertyChangeBase with the
 * property name as a literal. The setters do not compare old and new values, so assigning an equal
 * value still raises a change notice.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Collections.ObjectModel;
using VelveNix.Library.Helper;

namespace VelveNix.Model
{
    /// <summary>
    /// 节目类
    /// </summary>
    public class Category : PropertyChangeBase
    {
        private int _id;
        /// <summary>
        /// 栏目ID
        /// </summary>
        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
                // The string must match the property name exactly; if the property is renamed and
                // the literal is not, bound views stop updating.
                NotifyPropertyChanged("Id");
            }
        }

        private int _parentId;
        /// <summary>
        /// 父栏目ID
        /// </summary>
        public int ParentId
        {
            get
            {
                return _parentId;
            }
            set
            {
                _parentId = value;
                NotifyPropertyChanged("ParentId");
            }
        }

        private string _name;
        /// <summary>
        /// 栏目名称
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                NotifyPropertyChanged("Name");
            }
        }

        private string _imgUrl;
        public string ImgUrl
        {
            get
            {
                return _imgUrl;
            }
            set
            {
                _imgUrl = value;
                NotifyPropertyChanged("ImgUrl");
            }
        }

        private int _prefecture_id;
        /// <summary>
        /// 栏目筛选专区ID
        /// </summary>
        public int Prefecture_id
        {
            get
            {
                return _prefecture_id;
            }
            set
            {
                _prefecture_id = value;
                NotifyPropertyChanged("Prefecture_id");
            }
        }

        /// <summary>
        /// Notification fires only when the whole collection is replaced; adding or removing albums
        /// is reported by ObservableCollection itself.
        /// </summary>
        private ObservableCollection<Album> _albumCollection;
        /// <summary>
        /// 专辑集合
        /// </summary>
        public ObservableCollection<Album> AlbumCollection
        {
            get
            {
                return _albumCollection;
            }
            set
            {
                _albumCollection = value;
                NotifyPropertyChanged("AlbumCollection");
            }
        }

        /// <summary>
        /// Holds SmallAlbum items, which are lighter than the Album items above. A category can
        /// carry either list or both.
        /// </summary>
        private ObservableCollection<SmallAlbum> _smallAlbumCollection;
        /// <summary>
        /// 动漫与综艺、娱乐大头贴
        /// </summary>
        public ObservableCollection<SmallAlbum> SmallAlbumCollection
        {
            get
            {
                return _smallAlbumCollection;
            }
            set
            {
                _smallAlbumCollection = value;
                NotifyPropertyChanged("SmallAlbumCollection");
            }
        }
    }
}
