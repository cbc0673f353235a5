/*
 * Loads ranking lists of small albums for several channels and keeps one bindable collection per
 * channel. OnGetCategorySmallAlbums builds a ranking request from the category id and the public
 * PageNumber and PageSize fields, and when a page arrives ResolveTestAlbumPage routes its items by
 * category id into the matching collection, numbering and shortening display text on the way.
 * Items are appended, so a second call for the same category adds to the list already shown, with
 * numbering starting again at 1. The caller learns the outcome through exactly one call to its
 * completion callback per request.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using VelveNix.Model;
using VelveNix.Library.Helper;
using VelveNix.DataService;

namespace VelveNix.ViewModel
{
    public  class RankCollectionViewModel : PropertyChangeBase
    {
        private int _category_id;
        public int Category_id
        {
            get
            {
                return this._category_id;
            }

            set
            {
                _category_id = value;
                NotifyPropertyChanged("Category_id");
            }
        }

        //当前的频道集合
        private ObservableCollection<SmallAlbum> _currentAlbums;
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


        //当前的频道集合
        private ObservableCollection<SmallAlbum> _AlbumsYuLe;
        /// <summary>
        /// AlbumsYuLe through AlbumsGongKaiKe each hold one channel's ranking; ResolveTestAlbumPage
        /// maps category ids 7, 2, 6, 1, 4, 10, 5, 3, 9 and 11 to them in declaration order.
        /// </summary>
        public ObservableCollection<SmallAlbum> AlbumsYuLe
        {
            get
            {
                return _AlbumsYuLe;
            }

            set
            {
                _AlbumsYuLe = value;
                NotifyPropertyChanged("AlbumsYuLe");
            }
        }

        //当前的频道集合
        private ObservableCollection<SmallAlbum> _AlbumsDianShiJu;
        public ObservableCollection<SmallAlbum> AlbumsDianShiJu
        {
            get
            {
                return _AlbumsDianShiJu;
            }

            set
            {
                _AlbumsDianShiJu = value;
                NotifyPropertyChanged("AlbumsDianShiJu");
            }
        }

        //当前的频道集合
        private ObservableCollection<SmallAlbum> _AlbumsZongYi;
        public ObservableCollection<SmallAlbum> AlbumsZongYi
        {
            get
            {
                return _AlbumsZongYi;
            }

            set
            {
                _AlbumsZongYi = value;
                NotifyPropertyChanged("AlbumsZongYi");
            }
        }

        //当前的频道集合
        private ObservableCollection<SmallAlbum> _AlbumsDianYing;
        public ObservableCollection<SmallAlbum> AlbumsDianYing
        {
            get
            {
                return _AlbumsDianYing;
            }

            set
            {
                _AlbumsDianYing = value;
                NotifyPropertyChanged("AlbumsDianYing");
            }
        }

        //当前的频道集合
        private ObservableCollection<SmallAlbum> _AlbumsDongMan;
        public ObservableCollection<SmallAlbum> AlbumsDongMan
        {
            get
            {
                return _AlbumsDongMan;
            }

            set
            {
                _AlbumsDongMan = value;
                NotifyPropertyChanged("AlbumsDongMan");
            }
        }

        //当前的频道集合
        private ObservableCollection<SmallAlbum> _AlbumsPianHua;
        public ObservableCollection<SmallAlbum> AlbumsPianHua
        {
            get
            {
                return _AlbumsPianHua;
            }

            set
            {
                _AlbumsPianHua = value;
                NotifyPropertyChanged("AlbumsPianHua");
            }
        }

        //当前的频道集合
        private ObservableCollection<SmallAlbum> _AlbumsYinYue;
        public ObservableCollection<SmallAlbum> AlbumsYinYue
        {
            get
            {
                return _AlbumsYinYue;
            }

            set
            {
                _AlbumsYinYue = value;
                NotifyPropertyChanged("AlbumsYinYue");
            }
        }

        //当前的频道集合
        private ObservableCollection<SmallAlbum> _AlbumsJiLuPian;
        public ObservableCollection<SmallAlbum> AlbumsJiLuPian
        {
            get
            {
                return _AlbumsJiLuPian;
            }

            set
            {
                _AlbumsJiLuPian = value;
                NotifyPropertyChanged("AlbumsJiLuPian");
            }
        }

        //当前的频道集合
        private ObservableCollection<SmallAlbum> _AlbumsLvYou;
        public ObservableCollection<SmallAlbum> AlbumsLvYou
        {
            get
            {
                return _AlbumsLvYou;
            }

            set
            {
                _AlbumsLvYou = value;
                NotifyPropertyChanged("AlbumsLvYou");
            }
        }

        //当前的频道集合
        private ObservableCollection<SmallAlbum> _AlbumsGongKaiKe;
        public ObservableCollection<SmallAlbum> AlbumsGongKaiKe
        {
            get
            {
                return _AlbumsGongKaiKe;
            }

            set
            {
                _AlbumsGongKaiKe = value;
                NotifyPropertyChanged("AlbumsGongKaiKe");
            }
        }


        /// <summary>
        /// Every channel collection is created here so ResolveTestAlbumPage can Add to it without a
        /// null check; replacing one later through its setter raises PropertyChanged for that name.
        /// </summary>
        public RankCollectionViewModel()
        {
            this.AlbumsYuLe = new ObservableCollection<SmallAlbum>();
            this.AlbumsDianShiJu = new ObservableCollection<SmallAlbum>();
             this.AlbumsZongYi = new ObservableCollection<SmallAlbum>();
             this.AlbumsDianYing = new ObservableCollection<SmallAlbum>();
             this.AlbumsDongMan = new ObservableCollection<SmallAlbum>();
             this.AlbumsPianHua = new ObservableCollection<SmallAlbum>();
             this.AlbumsYinYue = new ObservableCollection<SmallAlbum>();
             this.AlbumsJiLuPian = new ObservableCollection<SmallAlbum>();
             this.AlbumsLvYou = new ObservableCollection<SmallAlbum>();
             this.AlbumsGongKaiKe = new ObservableCollection<SmallAlbum>();
        }

        /// <summary>
        /// Both are sent with every ranking request; with the defaults the query asks for page 1
        /// holding up to 50 items, and callers can change them before a request since they are
        /// plain public fields.
        /// </summary>
        public   int PageSize = 50;                 //单页显示的记录数
        public   int PageNumber = 1;                 //当前页面数

        /// <summary>
        /// 获取Rank的相册数据
        /// </summary>
        /// <param name="categoryid">频道Id</param>
        /// <param name="complete">结果回调</param>
        public   void OnGetCategorySmallAlbums(int categoryid, Action<Exception> complete)
        {
            // An id of zero or below sends no request and reports NetworkDataError to the callback
            // at once, so complete is still called once.
            if (categoryid > 0)
            {
                // For category 7 with the defaults the string is
                // "category_id=7&page_number=1&page_size=50".
                string param = "category_id=" + categoryid + "&page_number=" + PageNumber + "&page_size=" + PageSize;

                  // The ranking URL also takes the device id and the current network type from
                  // NetworkHelper.
                  string url = UrlHelper.MakeRankUrl ("iface32", param, App.CurrentContext.Did, NetworkHelper.GetNetWorkType ());

                var apiUrl = new Uri(url);
                CommonDataService.GetChannelAlbumCollection(apiUrl, (albumPage, exception) =>
                {
                    // A page is processed only when the service reported no error and returned a
                    // page; otherwise the service's exception is passed on as it is, and when both
                    // are null complete receives null with nothing added.
                    if (exception == null && albumPage != null)
                    {
                        // An error thrown while filling a collection, such as a CreateTime shorter
                        // than ten characters, is caught and handed to complete; items added
                        // before the throw stay in the collection.
                        try
                        {
                            ResolveTestAlbumPage(albumPage,   categoryid);
                            exception = null;
                        }
                        catch (Exception ex)
                        {
                            exception = ex;
                        }

                    }
                    complete(exception);
                });
            }
            else
            {
                complete(new Exception(PromtMessage.NetworkDataError));
            }
        }


        //显示测试数据
        private   void ResolveTestAlbumPage(AlbumPage albumPage,   int categoryid)
        {
            // A null page or an AlbumCount of zero or less adds nothing; SmallAlbums is read only
            // when the count is positive.
            if (albumPage != null && albumPage.AlbumCount > 0)
            {

                // Category ids without a case here, such as 8 or 12, are still requested but their
                // items are not added anywhere.
                switch (categoryid)
                  
                {

                    case 7://娱乐

                        // Each case keeps its own counter starting at 1, captured by the lambda,
                        // so ranks follow the order of SmallAlbums: the third item becomes "NO.3 "
                        // followed by its title.
                        int i = 1;
                        // ToList copies the item references into a list so List.ForEach can be
                        // used; each item is changed in place before it is added.
                        albumPage.SmallAlbums.ToList().ForEach(item =>
                        {
                            item.NewTitle = "NO." + i.ToString() + " " + item.Title;
                            // Keeps the first ten characters of CreateTime, which therefore needs
                            // at least ten characters or Substring throws.
                            item.CreateTime = item.CreateTime.Substring(0, 10);
                            if (item.Tags.Length > 10)
                            {
                                // Tags over 10 characters become their first 9 plus "...", 12 in
                                // all, so an 11-character value also ends up 12 characters long.
                                item.Tags = item.Tags.Substring(0, 9) + "...";
                            }



                            this.AlbumsYuLe.Add(item);
                            i += 1;

                            // PropertyChanged is raised with the collection's own name after each
                            // Add, once per item, besides the collection's own change events.
                            this.NotifyPropertyChanged("AlbumsYuLe");
                        });
                        break 
                    ;
                    case 2:

                        int y = 1;
                        albumPage.SmallAlbums.ToList().ForEach(item =>
                       {
                           // MainActors is compared only with the empty string, so a value of
                           // spaces keeps the cast line visible; it must not be null because its
                           // Length is read next.
                           if (item.MainActors == "")
                           {
                               item.IsMainActorsVisibility = Visibility.Collapsed;
                           }
                           else
                           {
                               item.IsMainActorsVisibility = Visibility.Visible;
                           }
                           if (item.MainActors.Length > 10)
                           {
                               item.MainActors = item.MainActors.Substring(0, 9) + "...";
                           }
                           item.NewTitle = "NO." + y.ToString() + " " + item.Title;

                           // In this channel Tags may run to 16 characters before being cut to
                           // their first 15 plus "...".
                           if (item.Tags.Length > 16) { item.Tags = item.Tags.Substring(0, 15) + "..."; }
                           if (item.MainActors.Length > 16) { item.MainActors = item.MainActors.Substring(0, 15) + "..."; }
                           this.AlbumsDianShiJu.Add(item);
                           y += 1;
                           NotifyPropertyChanged("AlbumsDianShiJu");
                       });
                        break 

                        ;
                    case 6://综艺

                        int m = 1;
                        albumPage.SmallAlbums.ToList().ForEach(item =>
                        {
                            item.NewTitle = "NO." + m.ToString() + " " + item.Title;
                            if (item.MainActors == "")
                            {
                                item.IsMainActorsVisibility = Visibility.Collapsed;
                            }
                            else
                            {
                                item.IsMainActorsVisibility = Visibility.Visible;
                            }
                            if (item.Tags.Length > 16) { item.Tags = item.Tags.Substring(0, 15) + "..."; }
                            // MainActors is cut in two steps here: a 20-character value becomes 18
                            // characters on this line and 12 below, its first nine characters
                            // followed by "..."; a value of 11 to 16 characters is cut only by the
                            // second step.
                            if (item.MainActors.Length > 16) { item.MainActors = item.MainActors.Substring(0, 15) + "..."; }
                            if (item.MainActors.Length > 10)
                            {
                                item.MainActors = item.MainActors.Substring(0, 9) + "...";
                            }
                            this.AlbumsZongYi .Add(item);
                            m += 1;
                            NotifyPropertyChanged("AlbumsZongYi");
                        });
                        break 

                        ;
                    case 1://电影
                        int c = 1;
                        albumPage.SmallAlbums.ToList().ForEach(item =>
                        {
                            item.NewTitle = "NO." + c.ToString() + " " + item.Title;
                            if (item.MainActors == "")
                            {
                                item.IsMainActorsVisibility = Visibility.Collapsed;
                            }
                            else
                            {
                                item.IsMainActorsVisibility = Visibility.Visible;
                            }
                            // This channel uses the 10-character limit for both Tags and
                            // MainActors.
                            if (item.Tags.Length >10) { item.Tags = item.Tags.Substring(0, 9) + "..."; }
                            if (item.MainActors.Length > 10) { item.MainActors = item.MainActors.Substring(0, 9) + "..."; }
                            this.AlbumsDianYing.Add(item);
                            c += 1;
                            NotifyPropertyChanged("AlbumsDianYing");
                        });
                        break 

                        ;
                    case 4://动漫

                        int d = 1;
                        albumPage.SmallAlbums.ToList().ForEach(item =>
                        {
                            if (item.MainActors == "")
                            {
                                item.IsMainActorsVisibility = Visibility.Collapsed;
                            }
                            else
                            {
                                item.IsMainActorsVisibility = Visibility.Visible;
                            }
                            // Text is shortened before numbering in this channel, and the title
                            // itself is never shortened.
                            if (item.Tags.Length >10) { item.Tags = item.Tags.Substring(0, 9) + "..."; }
                            if (item.MainActors.Length > 10) { item.MainActors = item.MainActors.Substring(0, 9) + "..."; }
                            item.NewTitle = "NO." + d.ToString() + " " + item.Title;
                            this.AlbumsDongMan.Add(item);
                            d += 1;
                            NotifyPropertyChanged("AlbumsDongMan");
                        });

                        break 

                        ;
                    case 10:
                        int f = 1;
                        albumPage.SmallAlbums.ToList().ForEach(item =>
                        {
                            // Same ten-character precondition on CreateTime as in category 7.
                            item.CreateTime = item.CreateTime.Substring(0, 10);
                            item.NewTitle = "NO." + f.ToString() + " " + item.Title;
                            // The limit applies after the "NO.n " prefix is added, so the prefix
                            // counts: with "NO.1 " (5 characters) a title longer than 17
                            // characters is cut to 21 characters plus "...", and with "NO.10 " the
                            // threshold drops to 16.
                            if (item.NewTitle.Length > 22) { item.NewTitle = item.NewTitle.Substring(0, 21) + "..."; }
                            if (item.Tags.Length > 10) { item.Tags = item.Tags.Substring(0, 9) + "..."; }
                            this.AlbumsPianHua.Add(item);
                            f += 1;
                            NotifyPropertyChanged("AlbumsPianHua");
                        });

                        break 

                        ;
                    case 5:
                        int l = 1;
                        albumPage.SmallAlbums.ToList().ForEach(item =>
                        {
                            item.NewTitle = "NO." + l.ToString() + " " + item.Title;
                            // Same cut as in category 10: the rank prefix counts toward the
                            // 22-character limit.
                            if (item.NewTitle.Length > 22) { item.NewTitle = item.NewTitle.Substring(0, 21) + "..."; }
                            if (item.Tags.Length > 10) { item.Tags = item.Tags.Substring(0, 9) + "..."; }
                            this.AlbumsYinYue.Add(item);
                            l += 1;
                            NotifyPropertyChanged("AlbumsYinYue");
                        });
                        break 
                           ;
                    case 3:
                        int p = 1;
                        albumPage.SmallAlbums.ToList().ForEach(item =>
                        {
                            item.NewTitle = "NO." + p.ToString() + " " + item.Title;
                            // This channel shortens only Tags, at 16 characters, and leaves
                            // NewTitle whole.
                            if (item.Tags.Length > 16) { item.Tags = item.Tags.Substring(0, 15) + "..."; }
                            this.AlbumsJiLuPian.Add(item);
                            p += 1;
                            NotifyPropertyChanged("AlbumsJiLuPian");
                        });
                        break 

                        ;
                    case 9:
                        int n = 1;
                        albumPage.SmallAlbums.ToList().ForEach(item =>
                        {
                            item.NewTitle = "NO." + n.ToString() + " " + item.Title;
                            if (item.NewTitle.Length > 22) { item.NewTitle = item.NewTitle.Substring(0, 21) + "..."; }
                            if (item.Tags.Length > 16) { item.Tags = item.Tags.Substring(0, 15) + "..."; }
                            this.AlbumsLvYou.Add(item);
                            n += 1;
                            NotifyPropertyChanged("AlbumsLvYou");
                        });

                        break 
                            ;
                    case 11:
                        int w = 1;
                        albumPage.SmallAlbums.ToList().ForEach(item =>
                        {
                            item.NewTitle = "NO." + w.ToString() + " " + item.Title;
                            if (item.NewTitle.Length > 22) { item.NewTitle = item.NewTitle.Substring(0, 21) + "..."; }
                            if (item.Tags.Length > 16) { item.Tags = item.Tags.Substring(0, 15) + "..."; }
                            // A non-empty Column_name gets margin (16, -3, 0, 0) and a
                            // three-character prefix; an empty one gets (16, -30, 0, 0).
                            // Column_name must not be null since its Length is read.
                            if (item.Column_name.Length > 0)
                            {
                                item.EpisodeMargin = new Thickness(16, -3, 0, 0);
                                item.Column_name = "来源：" + item.Column_name;
                            }
                            else
                                item.EpisodeMargin = new Thickness(16, -30, 0, 0);
                            
                            // The prefix is added before this check, so it counts toward the
                            // limit: a 14-character column name becomes 17 characters with the
                            // prefix and is then cut to 15 characters plus "...".
                            if ( item.Column_name.Length > 16) { item.Column_name = item.Column_name.Substring(0, 15) + "..."; }
                            this.AlbumsGongKaiKe.Add(item);
                            w += 1;
                            NotifyPropertyChanged("AlbumsGongKaiKe");
                        });

                        break;

                }

            }
        }

      
        /// <summary>
        /// Lets other code raise PropertyChanged for any property name on this view model; the name
        /// is passed through unchecked.
        /// </summary>
        public void NotificationProtperty(string name)
        {
            NotifyPropertyChanged(name);
        }


    }
}
