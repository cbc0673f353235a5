/*
 * Keeps the full episode list of an album in DetailData and shows it page by page in DetailAlbums,
 * next to the current album, play position, play address and selected index used for binding. The
 * FetchMoreDataCommandAlbums command is built in the constructor. It sets Busy, waits briefly on a
 * pool thread and then calls OnGetDetailAlbums on the UI thread. That method appends the next page
 * and clears Busy. Each property setter raises a change notification through
 * NotifyPropertyChanged.
 */
using VelveNix.Library.Helper;
using System;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using VelveNix.Model;
using System.Windows;

using VelveNix.DataService;
using VelveNix.ViewModel;
using System.IO.IsolatedStorage;
using System.Linq;
using Microsoft.Xna.Framework.Media;
using Microsoft.Phone.BackgroundTransfer;
using VallaVex.WindowsPhone7Unleashed;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace VelveNix.ViewModel
{
    public class AlbumViewModel : PropertyChangeBase
    {
        public AlbumViewModel()
        {
            fetchMoreDataCommandAlbums = new DelegateCommand((obj) =>
            {
                // Does nothing while DetailData is null or empty, so DetailData has to be set
                // before paging can start.
                if (_detailData != null && _detailData.Count > 0)
                {
                    Busy = true;
                    // When every episode is already shown, Busy is cleared at once, because the
                    // dispatched step below will not call OnGetDetailAlbums and so would never
                    // clear it.
                    if (_detailAlbums !=null && _detailAlbums.Count == _detailData.Count)
                    {
                        Busy = false;
                    }
                    // The 300 ms sleep runs on a pool thread, and BeginInvoke moves the paging
                    // back to the UI thread, where the bound collection can be changed.
                    ThreadPool.QueueUserWorkItem((a) => {
                        Thread.Sleep(300);
                        Deployment.Current.Dispatcher.BeginInvoke(() => 
                        {
                            // Loads a page only when nothing is shown yet or some episodes are
                            // still missing from DetailAlbums.
                            if (_detailAlbums == null || _detailAlbums.Count == 0)
                            {
                                OnGetDetailAlbums();
                            }
                            else if (_detailAlbums.Count != _detailData.Count)
                            {
                                OnGetDetailAlbums();
                            }
                        });
                    });
                }
            });
        }
        #region //Fields
        /// <summary>
        /// _detailData holds every episode, and _detailAlbums holds the part shown so far; after a
        /// short list is loaded both fields refer to the same collection instance.
        /// </summary>
        ObservableCollection<SmallEpisode> _detailAlbums;
        ObservableCollection<SmallEpisode> _detailData;
        /// <summary>
        /// 当前视频实集合
        /// </summary>
        public ObservableCollection<SmallEpisode> DetailAlbums
        {
            get
            {
                return _detailAlbums;
            }
            set
            {
                _detailAlbums = value;
                NotifyPropertyChanged("DetailAlbums");
            }
        }

        /// <summary>
        /// 剧集集合
        /// </summary>
        public ObservableCollection<SmallEpisode> DetailData
        {
            get
            {
                return _detailData;
            }
            set
            {
                _detailData = value;
                NotifyPropertyChanged("DetailData");
            }
        }
        /// <summary>
        /// Built once in the constructor; the property below always returns this same instance.
        /// </summary>
        readonly DelegateCommand fetchMoreDataCommandAlbums;//继承Command
        public ICommand FetchMoreDataCommandAlbums
        {
            get { return fetchMoreDataCommandAlbums; }
        }

        private bool busy;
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

        /// <summary>
        /// Number of episodes appended per page once the list is longer than the short-list
        /// threshold.
        /// </summary>
        public int PageSize = 54;
        /// <summary>
        /// Lets other code raise a change notification for any property name of this view model.
        /// </summary>
        public void NotificationProtperty(String name)
        {
            NotifyPropertyChanged(name);
        }

        /// <summary>
        /// Appends the next page of DetailData to DetailAlbums and clears Busy. With 130 episodes,
        /// the first call adds items 0 to 53. The second adds 54 to 107, since 54 + 54 = 108 is not
        /// above 130. The third takes the rest, 108 to 129. DetailData must not be null.
        /// </summary>
        public void OnGetDetailAlbums()
        {
            if (DetailAlbums == null) DetailAlbums = new ObservableCollection<SmallEpisode>();
 
            // A short list is shared, not copied: DetailAlbums then points at DetailData itself,
            // so the counts match and the command stops paging. The threshold is the literal 54,
            // so a change to PageSize leaves it as is.
            if (DetailData.Count <= 54 && DetailAlbums.Count == 0)
            {
                DetailAlbums = DetailData;
            }
            else if (DetailAlbums.Count == 0)
            {
                for (int i = 0; i < PageSize; i++)
                {
                    DetailAlbums.Add(DetailData[i]);
                }
            }
            else if (DetailAlbums.Count + PageSize > DetailData.Count)
            {
                // Last page: copies only what is left, so the index stops at the end of
                // DetailData.
                for (int i = DetailAlbums.Count; i < DetailData.Count; i++)
                {
                    DetailAlbums.Add(DetailData[i]);
                }
            }
            else
            {
                // Holds the start fixed, since DetailAlbums.Count grows with each Add and would
                // otherwise move the loop bound.
                int k = DetailAlbums.Count;
                for (int i = k; i < k + PageSize; i++)
                {
                    DetailAlbums.Add(DetailData[i]);
                }
            }

            // Clears the flag that the command set, for every branch above.
            Busy = false;
        }
        #endregion

        Nullable<TimeSpan> _currentPosition;
        public Nullable<TimeSpan> CurrentPosition
        {
            get
            {
                return _currentPosition;
            }
            set
            {
                _currentPosition = value;
                NotifyPropertyChanged("CurrentPosition");
            }
        }
        Uri _realPlayUrl;
        public Uri RealPlayUrl
        {
            get
            {
                return _realPlayUrl;
            }
            set
            {
                _realPlayUrl = value;
                NotifyPropertyChanged("RealPlayUrl");
            }
        }

        Album _currentAlbum;
        /// <summary>
        /// 当前专辑实体
        /// </summary>
        public Album CurrentAlbum
        {
            get
            {
                return _currentAlbum;
            }
            set
            {
                _currentAlbum = value;
                NotifyPropertyChanged("CurrentAlbum");
            }
        }

        /// <summary>
        /// 当前小专辑类别
        /// </summary>
        SmallAlbum _smallCurrentAlbum;
        public SmallAlbum SmallCurrentAlbum
        {
            get
            {
                return _smallCurrentAlbum;
            }
            set
            {
                _smallCurrentAlbum = value;
                NotifyPropertyChanged("SmallCurrentAlbum");
            }
        }


        Int32 _selectedIndex;
        public Int32 SelectedIndex
        {
            get
            {
                return _selectedIndex;
            }
            set
            {
                _selectedIndex = value;
                NotifyPropertyChanged("SelectedIndex");
            }
        }
    }
}
