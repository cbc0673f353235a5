/*
 * Loads pages of album summaries from the remote service into bindable lists: AlbumsHot,
 * AlbumsGood and AlbumsNew hold sorts 0, 4 and 5 of the current channel category, and
 * CurrentAlbums holds search or plain category results. Each fetch-more command checks the
 * network, sets Busy, sleeps 300 ms on a pool thread, then on the UI dispatcher derives PageNumber
 * from its list's count and requests the next page only if the last page was full. Requests go
 * through UrlHelper.MakeRequestUrl and CommonDataService, and their callbacks append items and
 * clear Busy. CurrentChannelCategory, or SearchModel for search, must be set first.
 */
using VallaVex.WindowsPhone7Unleashed;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using VelveNix.Model;
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;
using VelveNix.Library.Helper;
using VelveNix.DataService;
using System.Threading;
using Microsoft.Phone.Shell;
using System.Text;
using VelveNix.Library;

namespace VelveNix.ViewModel
{
    public class AlbumCollectionViewModel : PropertyChangeBase
    {
        /// <summary>
        /// This field is overwritten with the service's AlbumCount on every resolved page, whether
        /// the page came from a search or a category load.
        /// </summary>
        public int AlbumCount;

        public int SortType;

        /// <summary>
        /// This value is sent as page_size. The fetch commands divide by the literal 10, not by
        /// this field, when they derive the next page number.
        /// </summary>
        public int PageSize = 10;

        /// <summary>
        /// This one-based page index is shared by all four commands and both request builders. Each
        /// command recomputes it from its own list just before calling the service.
        /// </summary>
        public int PageNumber = 1;

        private ObservableCollection<SmallAlbum> _currentAlbums;
        /// <summary>
        /// CurrentAlbums is the target list for search results and OnGetCategoryAlbums. It is
        /// created on first use and is only ever appended to.
        /// </summary>
        public ObservableCollection<SmallAlbum> CurrentAlbums
        {
            get
            {
                return _currentAlbums;
            }
            set
            {
                _currentAlbums = value;
                NotifyPropertyChanged("CurrentAlbums");
            }
        }

        private readonly DelegateCommand fetchMoreDataCommandNew;
        /// <summary>
        /// Each command is built once in the constructor. The New, Hot and Good commands differ
        /// only in the list they measure and the sort id they request: 5, 0 and 4.
        /// </summary>
        public ICommand FetchMoreDataCommandNew { get { return fetchMoreDataCommandNew; } }

        private readonly DelegateCommand fetchMoreDataCommandHot;
        public ICommand FetchMoreDataCommandHot { get { return fetchMoreDataCommandHot; } }

        private readonly DelegateCommand fetchMoreDataCommandGood;
        public ICommand FetchMoreDataCommandGood { get { return fetchMoreDataCommandGood; } }

        private readonly DelegateCommand fetchMoreDataCommandSearch;
        public ICommand FetchMoreDataCommandSearch { get { return fetchMoreDataCommandSearch; } }

        private bool busy;
        /// <summary>
        /// Busy is set true when a fetch command queues its work. It is cleared by the request
        /// callback or when the list turns out to be complete.
        /// </summary>
        public bool Busy
        {
            get
            {
                return busy;
            }
            set
            {
                busy = value;
                NotifyPropertyChanged("Busy");
            }
        }

        private bool isShow;
        /// <summary>
        /// IsShow is only ever cleared in this class, after a category page has either been added
        /// or failed.
        /// </summary>
        public bool IsShow
        {
            get
            {
                return isShow;
            }
            set
            {
                isShow = value;
                NotifyPropertyChanged("IsShow");
            }
        }

        private ObservableCollection<SmallAlbum> _AlbumsNew;
        /// <summary>
        /// AlbumsNew is filled by sort 5 requests. The Hot list (sort 0) and the Good list (sort 4)
        /// below follow the same pattern, and OnGetCategorySmallAlbums creates all three when they
        /// are null.
        /// </summary>
        public ObservableCollection<SmallAlbum> AlbumsNew
        {
            get
            {
                return _AlbumsNew;
            }
            set
            {
                _AlbumsNew = value;
                NotifyPropertyChanged("AlbumsNew");
            }
        }

        private ObservableCollection<SmallAlbum> _AlbumsHot;
        public ObservableCollection<SmallAlbum> AlbumsHot
        {
            get
            {
                return _AlbumsHot;
            }
            set
            {
                _AlbumsHot = value;
                NotifyPropertyChanged("AlbumsHot");
            }
        }

        private ObservableCollection<SmallAlbum> _AlbumsGood;
        public ObservableCollection<SmallAlbum> AlbumsGood
        {
            get
            {
                return _AlbumsGood;
            }
            set
            {
                _AlbumsGood = value;
                NotifyPropertyChanged("AlbumsGood");
            }
        }

        private string _searchResultMessage;
        /// <summary>
        /// The message is overwritten from the latest page by both ResolveAlbumPage and
        /// ResolveTestAlbumPage.
        /// </summary>
        public string SearchResultMessage
        {
            get
            {
                return _searchResultMessage;
            }
            set
            {
                _searchResultMessage = value;
                NotifyPropertyChanged("SearchResultMessage");
            }
        }

        private int _SearchAlbumCount;
        /// <summary>
        /// This is the total hit count the search service reports. The search command compares it
        /// with CurrentAlbums.Count to decide whether more pages remain.
        /// </summary>
        public int SearchAlbumCount
        {
            get
            {
                return _SearchAlbumCount;
            }
            set
            {
                _SearchAlbumCount = value;
                NotifyPropertyChanged("SearchAlbumCount");
            }
        }

        private double _listHeight;
        /// <summary>
        /// ListHeight is reset to 660 at the start of every OnGetCategorySmallAlbums call.
        /// </summary>
        public double ListHeight
        {
            get
            {
                return _listHeight;
            }
            set
            {
                _listHeight = value;
                NotifyPropertyChanged("ListHeight");
            }
        }

        private SearchModel _searchModel;
        /// <summary>
        /// SearchModel must be assigned before a search, because OnSearchKeywords reads
        /// SearchModel.SearchKey without a null check.
        /// </summary>
        public SearchModel SearchModel
        {
            get
            {
                return _searchModel;
            }
            set
            {
                _searchModel = value;
                NotifyPropertyChanged("SearchModel");
            }
        }

        private Channel _currentChannelCategory;
        /// <summary>
        /// This category supplies category_id for every category request. ResolveTestAlbumPage
        /// branches on its Id being 6, and CheckPintoStart on its Id being 2 or 4.
        /// </summary>
        public Channel CurrentChannelCategory
        {
            get
            {
                return _currentChannelCategory;
            }
            set
            {
                _currentChannelCategory = value;
                NotifyPropertyChanged("CurrentChannelCategory");
            }
        }

        private ObservableCollection<SortType> _sortTypes;
        /// <summary>
        /// The whole collection is replaced by OnGetSortTypes rather than edited in place.
        /// </summary>
        public ObservableCollection<SortType> SortTypes
        {
            get
            {
                return _sortTypes;
            }
            set
            {
                _sortTypes = value;
                NotifyPropertyChanged("SortTypes");
            }
        }

        private Visibility _isVisibility = Visibility.Collapsed;
        /// <summary>
        /// The visibility starts Collapsed, and no method in this class changes it.
        /// </summary>
        public Visibility IsVisibility
        {
            get
            {
                return _isVisibility;
            }
            set
            {
                _isVisibility = value;
                NotifyPropertyChanged("IsVisibility");
            }
        }

        public AlbumCollectionViewModel()
        {
            this.fetchMoreDataCommandNew = new DelegateCommand(
                obj =>
                {
                    // When offline, nothing is queued and Busy is left alone. The message box
                    // appears only if the list already has items, so a failed first load shows
                    // nothing.
                    if (App.CkeckNetWorkIsAvailable())
                    {
                        Busy = true;
                        // The pool thread only sleeps. All list reads, PageNumber updates and the
                        // service call run back on the UI dispatcher through BeginInvoke.
                        ThreadPool.QueueUserWorkItem(a =>
                        {
                            Thread.Sleep(300);
                            Deployment.Current.Dispatcher.BeginInvoke(() =>
                            {
                                // A missing or empty list restarts paging at page 1.
                                if (this._AlbumsNew == null || this._AlbumsNew.Count == 0)
                                {
                                    this.PageNumber = 1;
                                    // The empty callback discards any error reported by
                                    // OnGetCategorySmallAlbums.
                                    this.OnGetCategorySmallAlbums(5, exception =>
                                    { });
                                }
                                else
                                {
                                    // For example, 20 items gives 20 / 10 = 2, plus 1, so page 3
                                    // is requested next.
                                    this.PageNumber = this._AlbumsNew.Count / 10;
                                    this.PageNumber += 1;
                                    // A count that is not a multiple of 10, such as 23, means the
                                    // last page came back short, so no further request is made
                                    // and Busy is cleared here.
                                    if (this._AlbumsNew.Count % 10 == 0)
                                    {
                                        this.OnGetCategorySmallAlbums(5, exception =>
                                        { });
                                    }
                                    else
                                    {
                                        Busy = false;
                                    }
                                }
                            });
                        });
                    }
                    else
                    {
                        if (this._AlbumsNew != null && this._AlbumsNew.Count != 0)
                        {
                            MessageBox.Show(PromtMessage.NetworkIsNotVilable);
                        }
                    }
                });
            // This follows the same flow as the New command, but it measures AlbumsHot and
            // requests sort 0.
            this.fetchMoreDataCommandHot = new DelegateCommand(
                obj =>
                {
                    if (App.CkeckNetWorkIsAvailable())
                    {
                        Busy = true;
                        ThreadPool.QueueUserWorkItem(a =>
                        {
                            Thread.Sleep(300);
                            Deployment.Current.Dispatcher.BeginInvoke(() =>
                            {
                                if (this._AlbumsHot == null || this._AlbumsHot.Count == 0)
                                {
                                    this.PageNumber = 1;
                                    this.OnGetCategorySmallAlbums(0, exception =>
                                    { });
                                }
                                else
                                {
                                    this.PageNumber = this._AlbumsHot.Count / 10;
                                    this.PageNumber += 1;
                                    if (this._AlbumsHot.Count % 10 == 0)
                                    {
                                        this.OnGetCategorySmallAlbums(0, exception =>
                                        { });
                                    }
                                    else
                                    {
                                        Busy = false;
                                    }
                                }
                            });
                        });
                    }
                    else
                    {
                        if (this._AlbumsHot != null && this._AlbumsHot.Count != 0)
                        {
                            MessageBox.Show(PromtMessage.NetworkIsNotVilable);
                        }
                    }
                });
            // This follows the same flow again, for AlbumsGood and sort 4.
            this.fetchMoreDataCommandGood = new DelegateCommand(
                obj =>
                {
                    if (App.CkeckNetWorkIsAvailable())
                    {
                        Busy = true;
                        ThreadPool.QueueUserWorkItem(a =>
                        {
                            Thread.Sleep(300);
                            Deployment.Current.Dispatcher.BeginInvoke(() =>
                            {
                                if (this._AlbumsGood == null || this._AlbumsGood.Count == 0)
                                {
                                    this.PageNumber = 1;
                                    this.OnGetCategorySmallAlbums(4, exception =>
                                    { });
                                }
                                else
                                {
                                    this.PageNumber = this._AlbumsGood.Count / 10;
                                    this.PageNumber += 1;
                                    if (this._AlbumsGood.Count % 10 == 0)
                                    {
                                        this.OnGetCategorySmallAlbums(4, exception =>
                                        { });
                                    }
                                    else
                                    {
                                        Busy = false;
                                    }
                                }
                            });
                        });
                    }
                    else
                    {
                        if (this._AlbumsGood != null && this._AlbumsGood.Count != 0)
                        {
                            MessageBox.Show(PromtMessage.NetworkIsNotVilable);
                        }
                    }
                });
            this.fetchMoreDataCommandSearch = new DelegateCommand(
                obj =>
                {
                    if (App.CkeckNetWorkIsAvailable())
                    {
                        // A fetch starts only when there is no list yet or the loaded count
                        // differs from SearchAlbumCount. For example, 30 of 30 loaded does
                        // nothing, and so does an empty list while SearchAlbumCount is still 0.
                        if (this._currentAlbums == null || (this._currentAlbums != null && this._SearchAlbumCount != this._currentAlbums.Count))
                        {
                            Busy = true;
                            ThreadPool.QueueUserWorkItem(a =>
                            {
                                Thread.Sleep(300);
                                Deployment.Current.Dispatcher.BeginInvoke(() =>
                                {
                                    if (this._currentAlbums == null || this._currentAlbums.Count == 0)
                                    {
                                        this.PageNumber = 1;
                                        // OnSearchKeywords never reads its first argument, so null
                                        // is passed.
                                        this.OnSearchKeywords(null, exception =>
                                        { });
                                    }
                                    else
                                    {
                                        this.PageNumber = this._currentAlbums.Count / 10;
                                        this.PageNumber += 1;
                                        if (this._currentAlbums.Count % 10 == 0)
                                        {
                                            this.OnSearchKeywords(null, exception =>
                                            { });
                                        }
                                        else
                                        {
                                            Busy = false;
                                        }
                                    }
                                });
                            });
                        }

                    }
                    else
                    {
                        if (this._currentAlbums != null && this._currentAlbums.Count != 0)
                        {
                            MessageBox.Show(PromtMessage.NetworkIsNotVilable);
                        }
                    }
                });
        }

        /// <summary>
        /// This lets callers raise a change notification for any property name through this
        /// instance.
        /// </summary>
        public void NotificationProtperty(string name)
        {
            NotifyPropertyChanged(name);
        }

        /// <summary>
        /// Builds the iface12 query, for example
        /// keyword=…&amp;page_number=2&amp;page_size=10&amp;view_mode=1&amp;screen_status=1, with
        /// the key passed through Utility.ToUTF8, and appends the results to CurrentAlbums. Busy is
        /// cleared on both success and failure. complete always runs and receives the exception,
        /// which is null both on success and when the service returns no page.
        /// </summary>
        public void OnSearchKeywords(object param, Action<Exception> complete)
        {
            if (this.CurrentAlbums == null)
            {
                this.CurrentAlbums = new ObservableCollection<SmallAlbum>();
            }
            StringBuilder para = new StringBuilder();
            para.Append("keyword=");
            para.Append(Utility.ToUTF8(SearchModel.SearchKey));
            para.Append("&page_number=");
            para.Append(PageNumber);
            para.Append("&page_size=");
            para.Append(PageSize);
            para.Append("&view_mode=1");
            para.Append("&screen_status=1");
            // App.CurrentContext.Did goes into MakeRequestUrl together with the interface name and
            // the query. new Uri throws if the result is not an absolute URI.
            var url = UrlHelper.MakeRequestUrl("iface12", para.ToString(), App.CurrentContext.Did);
            var url1 = new Uri(url);
            CommonDataService.GetSearchAlbumCollection(url1, (albumPage, exception) =>
            {
                if (exception == null && albumPage != null)
                {
                    // The total is stored before the items are appended, so the search command's
                    // stop check sees the new total.
                    this.SearchAlbumCount = albumPage.AlbumCount;
                    this.ResolveAlbumPage(albumPage);
                    Busy = false;
                }
                else
                {

                    Busy = false;
                }
                complete(exception);
            });
        }

        /// <summary>
        /// Loads one iface10 category page into CurrentAlbums. Unless sortTypeId is a boxed int, it
        /// does nothing and never calls complete. CurrentChannelCategory must be non-null, or
        /// building the query throws. complete runs after every response, successful or not, and
        /// Busy is never changed here.
        /// </summary>
        public void OnGetCategoryAlbums(object sortTypeId, Action complete)
        {
            if (this.CurrentAlbums == null)
            {
                this.CurrentAlbums = new ObservableCollection<SmallAlbum>();
            }
            if (sortTypeId != null && sortTypeId is int)
            {
                int sortId = (int)sortTypeId;
                string para = "category_id=" + CurrentChannelCategory.Id + "&page_number=" + PageNumber + "&page_size=" + PageSize + "&sort=" + sortId;
                string url = UrlHelper.MakeRequestUrl("iface10", para, App.CurrentContext.Did);
                var url1 = new Uri(url);
                CommonDataService.GetChannelAlbumCollection(url1, (albumPage, exception) =>
                {
                    if (exception == null && albumPage != null)
                    {
                        this.ResolveAlbumPage(albumPage);
                    }
                    complete();
                });
            }
        }

        //获得排序方式列表
        public void OnGetSortTypes()
        {
            // The old list is cleared and dropped before the list returned by
            // CommonDataService.GetSortTypes is assigned, and that assignment raises the SortTypes
            // notification.
            if (SortTypes != null)
            {
                SortTypes.Clear();
                SortTypes = null;
            }
            this.SortTypes = CommonDataService.GetSortTypes();
        }

        /// <summary>
        /// Copies the page's message and total into this view model. When the total is positive, it
        /// appends each album to CurrentAlbums and raises a CurrentAlbums notification per item. A
        /// total of 0 leaves the list untouched even if SmallAlbums has entries.
        /// </summary>
        private void ResolveAlbumPage(AlbumPage albumPage)
        {
            bool hasNextPage = false;
            this.SearchResultMessage = albumPage.SearchResultMessage;
            this.AlbumCount = albumPage.AlbumCount;
            if (albumPage.AlbumCount > 0)
            {
                if (!hasNextPage)
                {
                    if (this.CurrentAlbums != null)
                    {
                        albumPage.SmallAlbums.ToList().ForEach(item =>
                        {
                            this.CurrentAlbums.Add(item);
                            NotifyPropertyChanged("CurrentAlbums");
                        });
                    }
                }
                //删除图片
                if (this.CurrentAlbums != null && this.CurrentAlbums.Count > 2 * PageSize)
                {
                    // Image URLs are blanked for every page except the newest two. For example,
                    // with PageSize 10, PageNumber 4 and 35 items, the count exceeds 20 and
                    // indices 0 to 19 lose ImgUrl and FocusImgUrl.
                    for (int i = 0; i < PageSize * (PageNumber - 2); i++)
                    {
                        this.CurrentAlbums[i].ImgUrl = string.Empty;
                        this.CurrentAlbums[i].FocusImgUrl = string.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// Fetches one page of the current category for sort 0, 4 or 5 and routes it through
        /// ResolveTestAlbumPage into AlbumsHot, AlbumsGood or AlbumsNew. All three lists are
        /// created first so bindings always have targets. A null sortTypeId or a missing category
        /// reports NetworkDataError through complete without a request. A non-int sortTypeId
        /// returns without calling complete.
        /// </summary>
        public void OnGetCategorySmallAlbums(object sortTypeId, Action<Exception> complete)
        {
            ListHeight = 660;

            if (this.AlbumsHot == null)
            {
                this.AlbumsHot = new ObservableCollection<SmallAlbum>();
            }
            if (this.AlbumsGood == null)
            {
                this.AlbumsGood = new ObservableCollection<SmallAlbum>();
            }
            if (this.AlbumsNew == null)
            {
                this.AlbumsNew = new ObservableCollection<SmallAlbum>();
            }

            if (sortTypeId != null)
            {
                if (sortTypeId is int)
                {
                    if (CurrentChannelCategory != null)
                    {
                        int sortId = (int)sortTypeId;
                        string para = "category_id=" + CurrentChannelCategory.Id + "&page_number=" + PageNumber + "&page_size=" + PageSize + "&sort=" + sortId;
                        string url = UrlHelper.MakeRequestUrl("iface10", para, App.CurrentContext.Did);
                        var url1 = new Uri(url);
                        CommonDataService.GetChannelAlbumCollection(url1, (albumPage, exception) =>
                        {
                            if (exception == null && albumPage != null)
                            {
                                // Any exception thrown while adding items or while checking tiles
                                // in CheckPintoStart is caught and then handled like a failed
                                // request.
                                try
                                {
                                    this.ResolveTestAlbumPage(albumPage, sortId);
                                    exception = null;
                                    // Busy and IsShow are cleared once the page has been added;
                                    // a failed request or page clears them below.
                                    Busy = false;
                                    IsShow = false;
                                    CheckPintoStart(sortId);
                                }
                                catch (Exception ex)
                                {
                                    exception = ex;
                                }
                            }
                            if (exception != null)
                            {
                                Busy = false;
                                IsShow = false;
                            }
                            // complete receives null on success. Otherwise it receives the service
                            // error or the exception caught above.
                            complete(exception);
                        });
                    }
                    else
                    {
                        // Without a category no query can be built, so the caller gets a
                        // NetworkDataError exception instead.
                        complete(new Exception(PromtMessage.NetworkDataError));
                        return;
                    }
                }
            }
            else
            {
                complete(new Exception(PromtMessage.NetworkDataError));
                return;
            }
        }

        /// <summary>
        /// Appends the page's albums to the list matching sortId, and any other id adds nothing.
        /// For channel category 6, each Title is rebuilt from Column_name and Year. A name longer
        /// than 7 characters becomes its first 6 characters plus "...", a newline and the year. A
        /// 7-character name is kept whole and followed by a newline and the year.
        /// </summary>
        private void ResolveTestAlbumPage(AlbumPage albumPage, int sortId)
        {
            if (albumPage != null)
            {
                bool hasNextPage = false;
                this.SearchResultMessage = albumPage.SearchResultMessage;
                this.AlbumCount = albumPage.AlbumCount;
                if (albumPage.AlbumCount > 0 && !hasNextPage)
                {
                    switch (sortId)
                    {
                        case 0:
                            albumPage.SmallAlbums.ToList().ForEach(item =>
                            {
                                // Column_name must be non-null here, or .Length throws, and the
                                // caller's catch turns that into a failed load.
                                if (CurrentChannelCategory.Id == 6)
                                {
                                    if (item.Column_name.Length > 7)
                                    {
                                        item.Title = item.Column_name.Substring(0, 6) + "...\n" + item.Year;
                                    }
                                    else
                                    {
                                        item.Title = item.Column_name + "\n" + item.Year;
                                    }
                                }
                                this.AlbumsHot.Add(item);
                                NotifyPropertyChanged("AlbumsHot");
                            });

                            break;
                        case 4:
                            albumPage.SmallAlbums.ToList().ForEach(item =>
                            {
                                if (CurrentChannelCategory.Id == 6)
                                {
                                    if (item.Column_name.Length > 7)
                                    {
                                        item.Title = item.Column_name.Substring(0, 6) + "...\n" + item.Year;
                                    }
                                    else
                                    {
                                        item.Title = item.Column_name + "\n" + item.Year;
                                    }
                                }
                                this.AlbumsGood.Add(item);
                                NotifyPropertyChanged("AlbumsGood");
                            });
                            break;
                        case 5:
                            albumPage.SmallAlbums.ToList().ForEach(item =>
                            {
                                if (CurrentChannelCategory.Id == 6)
                                {
                                    if (item.Column_name.Length > 7)
                                    {
                                        item.Title = item.Column_name.Substring(0, 6) + "...\n" + item.Year;
                                    }
                                    else
                                    {
                                        item.Title = item.Column_name + "\n" + item.Year;
                                    }
                                }
                                this.AlbumsNew.Add(item);
                                NotifyPropertyChanged("AlbumsNew");
                            });
                            break;
                    }
                }

            }
        }


        /// <summary>
        /// Acts only for channel categories 2 and 4. It picks the list for sortId, and unknown ids
        /// fall back to AlbumsNew. For each active Start tile whose NavigationUri contains
        /// "FromDetail", it reads an album id and sets IsAlbumpintostart on the matching album.
        /// </summary>
        public void CheckPintoStart(int sortId)
        {
            if (CurrentChannelCategory != null)
            {
                if (CurrentChannelCategory.Id == 2 || CurrentChannelCategory.Id == 4)
                {
                    ObservableCollection<SmallAlbum> currentAlbums;
                    switch (sortId)
                    {
                        case 5:
                            currentAlbums = this.AlbumsNew;
                            break;
                        case 0:
                            currentAlbums = this.AlbumsHot;
                            break;
                        case 4:
                            currentAlbums = this.AlbumsGood;
                            break;
                        default:
                            currentAlbums = this.AlbumsNew;
                            break;
                    }
                        foreach (var tile in ShellTile.ActiveTiles)
                        {
                            if (tile.NavigationUri.ToString().Contains("FromDetail"))
                            {
                                // The album id is the text after the first 43 characters, up to
                                // the first '_'. Substring throws if the URI string is shorter
                                // than 43 characters.
                                string tempStringUri = tile.NavigationUri.ToString().Substring(43);
                                string tempAlbumID = tempStringUri.Split('_').First();
                                if (currentAlbums != null)
                                {
                                    // Ids are compared as strings. Only the first matching album
                                    // is flagged, and this loop only ever sets the flag, never
                                    // clears it.
                                    if (currentAlbums.Where(albumitem => albumitem.Id.ToString() == tempAlbumID).Count() > 0)
                                    {
                                     currentAlbums.Where(albumitem => albumitem.Id.ToString() == tempAlbumID).FirstOrDefault().IsAlbumpintostart = true;
                                    }
                                }
                            }
                        }
                    }
            }
        }
    }
}
