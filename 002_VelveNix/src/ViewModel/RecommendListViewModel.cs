/*
 * Loads album recommendations for a given album and category from the remote service and exposes
 * them for data binding. OnGetNextItem and OnGetRecommendAlbums each build a query string and turn
 * it into a URL through UrlHelper. They pass that URL to
 * CommonDataService.GetChannelAlbumCollection, whose callback fills NextItemAlbum, LoveAlbum or
 * RecommendAlbums and then reports through the caller's complete delegate. After a recommendation
 * page is added to RecommendAlbums, the first eight entries of that collection are copied into the
 * eight RecommendAlbumsItem slots. Every setter raises PropertyChanged through PropertyChangeBase
 * so bound views refresh.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Runtime.Serialization.Json;
using VelveNix.Model;
using VelveNix.Library.Helper;
using VelveNix.DataService;

namespace VelveNix.ViewModel
{
    public class RecommendListViewModel:PropertyChangeBase
    {
        /// <summary>
        /// Accumulates every SmallAlbum page passed through ResolveRecommendAlbums; nothing here
        /// clears it, so repeated loads append to what is already there.
        /// </summary>
        private ObservableCollection<SmallAlbum> _RecommendAlbums;
        public ObservableCollection<SmallAlbum> RecommendAlbums
        {
            get { return _RecommendAlbums; }
            set
            {
                _RecommendAlbums = value;
                NotifyPropertyChanged("RecommendAlbums");
            }
        }


        /// <summary>
        /// Album picked by position from the next-item page; null when the requested position lies
        /// past the end of that page.
        /// </summary>
        private Album _NextItemAlbum;


        public Album NextItemAlbum
        {
            get { return _NextItemAlbum; }
            set
            {
                _NextItemAlbum = value;
                NotifyPropertyChanged("NextItemAlbum");
            }
        }

        /// <summary>
        /// Receives the albums of any recommendation response that holds exactly three albums; like
        /// RecommendAlbums, it only grows.
        /// </summary>
        private ObservableCollection<Album> _LoveAlbum;
        public ObservableCollection<Album> LoveAlbum
        {
            get { return _LoveAlbum; }
            set
            {
                _LoveAlbum = value;
                NotifyPropertyChanged("LoveAlbum");
            }
        }

        /// <summary>
        /// The eight RecommendAlbumsItem slots mirror positions 0 to 7 of RecommendAlbums and are
        /// set together by InitRecommendAlbumItem.
        /// </summary>
        private SmallAlbum _RecommendAlbumsItem1;


        public SmallAlbum RecommendAlbumsItem1
        {
            get { 
                return _RecommendAlbumsItem1; 
            }
            set
            {
                _RecommendAlbumsItem1 = value;
                NotifyPropertyChanged("RecommendAlbumsItem1");
            }
        }

        private SmallAlbum _RecommendAlbumsItem2;


        public SmallAlbum RecommendAlbumsItem2
        {
            get { 
                return _RecommendAlbumsItem2; 
            }
            set
            {
                _RecommendAlbumsItem2 = value;
                NotifyPropertyChanged("RecommendAlbumsItem2");
            }
        }

        private SmallAlbum _RecommendAlbumsItem3;


        public SmallAlbum RecommendAlbumsItem3
        {
            get { 
                return _RecommendAlbumsItem3; 
            }
            set
            {
                _RecommendAlbumsItem3 = value;
                NotifyPropertyChanged("RecommendAlbumsItem3");
            }
        }

        private SmallAlbum _RecommendAlbumsItem4;


        public SmallAlbum RecommendAlbumsItem4
        {
            get { 
                return _RecommendAlbumsItem4; 
            }
            set
            {
                _RecommendAlbumsItem4 = value;
                NotifyPropertyChanged("RecommendAlbumsItem4");
            }
        }

        private SmallAlbum _RecommendAlbumsItem5;


        public SmallAlbum RecommendAlbumsItem5
        {
            get { 
                return _RecommendAlbumsItem5; 
            }
            set
            {
                _RecommendAlbumsItem5 = value;
                NotifyPropertyChanged("RecommendAlbumsItem5");
            }
        }

        private SmallAlbum _RecommendAlbumsItem6;


        public SmallAlbum RecommendAlbumsItem6
        {
            get { 
                return _RecommendAlbumsItem6; 
            }
            set
            {
                _RecommendAlbumsItem6 = value;
                NotifyPropertyChanged("RecommendAlbumsItem6");
            }
        }

        private SmallAlbum _RecommendAlbumsItem7;


        public SmallAlbum RecommendAlbumsItem7
        {
            get { 
                return _RecommendAlbumsItem7; 
            }
            set
            {
                _RecommendAlbumsItem7 = value;
                NotifyPropertyChanged("RecommendAlbumsItem7");
            }
        }

        private SmallAlbum _RecommendAlbumsItem8;


        public SmallAlbum RecommendAlbumsItem8
        {
            get { 
                return _RecommendAlbumsItem8; 
            }
            set
            {
                _RecommendAlbumsItem8 = value;
                NotifyPropertyChanged("RecommendAlbumsItem8");
            }
        }


        /// <summary>
        /// Creates both collections up front so the callbacks can call Add without null checks; on
        /// a new instance the backing fields are always null, so both branches run.
        /// </summary>
        public RecommendListViewModel()
        {
            if (null == RecommendAlbums)
            {
                RecommendAlbums = new ObservableCollection<SmallAlbum>();
            }
            if (null == LoveAlbum)
            {
                LoveAlbum = new ObservableCollection<Album>();
            }
        }

        /// <summary>
        /// Fetches the first page of up to 20 albums for the album and category, then stores the
        /// album at position i in NextItemAlbum. A null album_id or CategoryID skips the request
        /// and calls complete at once with a NetworkDataError exception; otherwise complete runs
        /// from the service callback.
        /// </summary>
        public void OnGetNextItem(string album_id, int i, string CategoryID, Action<Exception> complete)
        {
            if (album_id != null && CategoryID != null)
            {
                //  page_size 默认取20条数据
                String param = "album_id=" + album_id + "&category_id=" + CategoryID + "&page_number=1&page_size=20";
                String url = UrlHelper.MakeNextItemUrl(param, App.CurrentContext.Did, NetworkHelper.GetNetWorkType());
                var uri = new Uri(url);
                CommonDataService.GetChannelAlbumCollection(uri, delegate(AlbumPage albumPage, Exception exception)
                {
                    if (null == exception)
                    {
                        // A null page with no error leaves NextItemAlbum untouched and still
                        // completes with a null exception.
                        if (null != albumPage)
                        {

                            try
                            {
                                // Positions past the end clear the slot instead of throwing. With
                                // 20 albums, i = 20 gives 20 > 19 and NextItemAlbum becomes null,
                                // while i = 19 takes the last album. A negative i throws inside
                                // the try and reaches complete as the exception.
                                if (i > albumPage.Albums.Count - 1)
                                {
                                    this.NextItemAlbum = null;
                                }
                                else
                                {
                                    this.NextItemAlbum = albumPage.Albums[i];
                                }
                                this.NotifyPropertyChanged("NextItemAlbum");
                                exception = null;
                            }
                            catch (Exception ex)
                            {
                                exception = ex;
                            }
                        }
                    }
                    complete(exception);
                });
                return;
            }
            complete(new Exception(PromtMessage.NetworkDataError));
        }


        /// <summary>
        /// 获得推荐的数据
        /// </summary>
        public void OnGetRecommendAlbums(string album_id, string CategoryID,int PageSize,string area,Action<Exception> complete)
        {
            // The query carries area and PageSize exactly as given; a null area becomes an empty
            // value in the string concatenation. A null album_id or CategoryID reports
            // NetworkDataError synchronously, as in OnGetNextItem.
            if (album_id != null && CategoryID != null)
            {
                String param = "album_id=" + album_id + "&category_id=" + CategoryID + "&area="+area + "&page_size=" +PageSize;
                String url = UrlHelper.MakeRecommendUrl(param, App.CurrentContext.Did);
                var uri = new Uri(url);
                CommonDataService.GetChannelAlbumCollection(uri, delegate(AlbumPage albumPage, Exception exception)
                {
                    if (null == exception)
                    {
                        if (null != albumPage)
                        {

                            try
                            {
                                // A response of exactly three albums is routed to LoveAlbum. Any
                                // other count, zero included, goes to ResolveRecommendAlbums,
                                // which reads SmallAlbums rather than Albums.
                                if(albumPage.Albums.Count == 3)
                                {
                                    albumPage.Albums.ToList().ForEach(item=>
                                    {
                                        LoveAlbum.Add(item);
                                        NotifyPropertyChanged("LoveAlbum");
                                    });

                                }
                                else{
                                    ResolveRecommendAlbums(albumPage);
                                }
                                exception = null;
                            }
                            catch (Exception ex)
                            {
                                // Errors from either branch, including too few items to fill the
                                // eight slots, are handed to complete instead of escaping the
                                // callback.
                                exception = ex;
                            }
                        }
                    }

                    complete(exception);
                });

                return;
            }
            complete(new Exception(PromtMessage.NetworkDataError));
        }


        /// <summary>
        /// Skips pages whose AlbumCount is zero or less. Otherwise it numbers each item from 0 in
        /// page order, shortens long titles and appends the item, then refreshes the eight slots
        /// from the whole collection.
        /// </summary>
        private void ResolveRecommendAlbums(AlbumPage albumPage)
        {
            if (null != albumPage && albumPage.AlbumCount > 0)
            {
                int i = 0;
                albumPage.SmallAlbums.ToList().ForEach(item =>
                {
                    // The index restarts at 0 on each call, so items from a second page repeat the
                    // indices already used by the first page.
                    item.index = i;
                    i++;
                    // Titles longer than seven characters keep their first six characters and gain
                    // an ellipsis: a ten-character title becomes nine characters, while a
                    // seven-character title is kept whole. A null Title throws, and the exception
                    // surfaces through the caller's catch.
                    if (item.Title.Length > 7)
                    {
                        item.Title = item.Title.Substring(0, 6) + "...";
                    }
                    RecommendAlbums.Add(item);
                    NotifyPropertyChanged("RecommendAlbums");
                });
                // Passes the accumulated collection, not just this page, so the slots always show
                // the earliest eight items loaded.
                InitRecommendAlbumItem(RecommendAlbums);
            }
        }

        /// <summary>
        /// Needs at least eight items. With fewer, indexing throws ArgumentOutOfRangeException, and
        /// the slots before the missing position have already been set by then. A null argument
        /// leaves every slot unchanged.
        /// </summary>
        public void InitRecommendAlbumItem(ObservableCollection<SmallAlbum> SmallAlbums)
        {
            if (null != SmallAlbums)
            {
                RecommendAlbumsItem1 = SmallAlbums[0];
                this.NotifyPropertyChanged("RecommendAlbumsItem1");
                RecommendAlbumsItem2 = SmallAlbums[1];
                this.NotifyPropertyChanged("RecommendAlbumsItem2");
                RecommendAlbumsItem3 = SmallAlbums[2];
                this.NotifyPropertyChanged("RecommendAlbumsItem3");
                RecommendAlbumsItem4 = SmallAlbums[3];
                this.NotifyPropertyChanged("RecommendAlbumsItem4");

                RecommendAlbumsItem5 = SmallAlbums[4];
                this.NotifyPropertyChanged("RecommendAlbumsItem5");
                RecommendAlbumsItem6 = SmallAlbums[5];
                this.NotifyPropertyChanged("RecommendAlbumsItem6");
                RecommendAlbumsItem7 = SmallAlbums[6];
                this.NotifyPropertyChanged("RecommendAlbumsItem7");
                RecommendAlbumsItem8 = SmallAlbums[7];
                this.NotifyPropertyChanged("RecommendAlbumsItem8");
            }
        }

        /// <summary>
        /// Lets outside code raise PropertyChanged for an arbitrary name without assigning any
        /// property.
        /// </summary>
        public void NotificationProtperty(string name)
        {
            this.NotifyPropertyChanged(name);
        }
    }
}
