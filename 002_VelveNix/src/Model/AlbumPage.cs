/*
 * Holds one page of album results for data binding: paging values, a category and sort value, the
 * total album count, a search message and two album collections. Every property setter stores the
 * new value and then raises PropertyChanged with the property's own name, so bound views refresh
 * on each assignment, even when the value is unchanged. RankCollectionViewModel receives an
 * instance from the data service and reads AlbumCount and SmallAlbums from it.
 */
using System.Collections.ObjectModel;
using VelveNix.Library.Helper;

namespace VelveNix.Model
{
    /// <summary>
    /// 相册
    /// </summary>
    public class AlbumPage  : PropertyChangeBase
    {
        private  int _pageSize;
        private  int _pageNumber;

        private  int _categoryId;
        private  int _sortType;
        private  int _albumCount;

        //用于搜索显示
        private string _searchResultMessage;
        public string SearchResultMessage
        {
            get { return this._searchResultMessage; }
            set
            {
                this._searchResultMessage = value;
                NotifyPropertyChanged("SearchResultMessage");
            }
        }

        public  int  AlbumCount
        {
            get { return this._albumCount; }
            set
            {
                this._albumCount = value;
                NotifyPropertyChanged("AlbumCount");
            }
        }

        public  int  PageSize
        {
            get { return this._pageSize; }
            set
            {
                this._pageSize = value;
                NotifyPropertyChanged("PageSize");
            }
        }

        public  int  PageNumber
        {
            get { return this._pageNumber; }
            set
            {
                this._pageNumber = value;
                NotifyPropertyChanged("PageNumber");
            }
        }


      

        public  int  CategoryId
        {
            get { return this._categoryId; }
            set
            {
                this._categoryId = value;
                NotifyPropertyChanged("CategoryId");
            }
        }

        public  int  SortType
        {
            get { return this._sortType; }
            set
            {
                this._sortType = value;
                NotifyPropertyChanged("SortType");
            }
        }

        //当前的相册
        private ObservableCollection<Album> _currentAlbums;
        /// <summary>
        /// Assigning a new collection raises the change event; adding or removing items inside it
        /// is reported by ObservableCollection itself, not by this setter.
        /// </summary>
        public ObservableCollection<Album> Albums
        {
            get
            {
                return _currentAlbums;
            }

            set     
            {     
                _currentAlbums = value; 
                NotifyPropertyChanged("Albums");
            }
        }


        //当前的小视频
        private ObservableCollection<SmallAlbum> _currentSmallAlbums;
        /// <summary>
        /// RankCollectionViewModel enumerates this collection whenever AlbumCount is above zero, so
        /// a page with a positive count needs a non-null SmallAlbums.
        /// </summary>
        public ObservableCollection<SmallAlbum> SmallAlbums
        {
            get
            {
                return  _currentSmallAlbums;
            }

            set     
            {     
                _currentSmallAlbums = value; 
                NotifyPropertyChanged("SmallAlbums");
            }
        }

    }
}
