/*
 * Holds the state of the main page for data binding: focus and index categories, the channel list,
 * play history, hot search keys, numbered album collections and names, and two status lines. Three
 * commands are created lazily, and each forwards its parameter to a private loader; the other
 * loaders are public methods. Loaders read from CommonDataService, the local history XML and
 * BackgroundFileHelper, then store their results through property setters that raise change
 * notifications. OnGetAllIndexCategories builds IndexSCategories from Focus and IndexCategories,
 * so IndexCategories has to hold a collection by the time its loop runs.
 */
using Microsoft.Expression.Interactivity.Core;
using VelveNix.DataService;
using VelveNix.Library.Helper;
using VelveNix.Model;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Collections.ObjectModel;
using System.Xml.Linq;
using VallaVex;
using System.IO.IsolatedStorage;
using VallaVex.WindowsPhone7Unleashed;

namespace VelveNix.ViewModel
{
    public class MainPageViewModel : PropertyChangeBase
    {
        #region //Fields
        /// <summary>
        /// Focus categories: OnGetIndexCategories fills all three, while OnGetAllIndexCategories
        /// fills only Focus and then rewrites its albums for the focus display.
        /// </summary>
        Category _focus;
        Category _focus1;
        Category _focus2;
        /// <summary>
        /// Not assigned by any method in this class; its value comes from outside through the
        /// public setter.
        /// </summary>
        Channel _currentChannelCategory;
        /// <summary>
        /// 所有父级实体集合
        /// </summary>
        ObservableCollection<Category> _indexCategories;
        /// <summary>
        /// 所有二级分类实体集合
        /// </summary>
        ObservableCollection<Category> _indexSCategories;
        /// <summary>
        /// 当前第二级分类实体
        /// </summary>
        Category _indexSecondCurrentCategory;
        /// <summary>
        /// 所有父级频道集合
        /// </summary>
        ObservableCollection<Channel> _indexChannels;

        /// <summary>
        /// History albums read from the local history document by OnGetPlayRecords.
        /// </summary>
        ObservableCollection<SmallAlbum> _playRecords;
        /// <summary>
        /// 搜索关键字集合
        /// </summary>
        ObservableCollection<String> _searchHotKeys;

        /// <summary>
        /// No method in this class assigns SearchModel or EasyRanks; they only carry values set
        /// from outside.
        /// </summary>
        SearchModel _searchModel;

        ObservableCollection<EasyRankModel> _easyRanks;


        /// <summary>
        /// The thirteen numbered album collections here and the thirteen numbered names below are
        /// never assigned inside this class. Outside code sets them, and their setters notify the
        /// bindings.
        /// </summary>
        ObservableCollection<SmallAlbum> _currentSmallAlbumCollection1;
        ObservableCollection<SmallAlbum> _currentSmallAlbumCollection2;
        ObservableCollection<SmallAlbum> _currentSmallAlbumCollection3;
        ObservableCollection<SmallAlbum> _currentSmallAlbumCollection4;
        ObservableCollection<SmallAlbum> _currentSmallAlbumCollection5;
        ObservableCollection<SmallAlbum> _currentSmallAlbumCollection6;
        ObservableCollection<SmallAlbum> _currentSmallAlbumCollection7;
        ObservableCollection<SmallAlbum> _currentSmallAlbumCollection8;
        ObservableCollection<SmallAlbum> _currentSmallAlbumCollection9;
        ObservableCollection<SmallAlbum> _currentSmallAlbumCollection10;
        ObservableCollection<SmallAlbum> _currentSmallAlbumCollection11;
        ObservableCollection<SmallAlbum> _currentSmallAlbumCollection12;
        ObservableCollection<SmallAlbum> _currentSmallAlbumCollection13;


        String _name1;
        String _name2;
        String _name3;
        String _name4;
        String _name5;
        String _name6;
        String _name7;
        String _name8;
        String _name9;
        String _name10;
        String _name11;
        String _name12;
        String _name13;

        /// <summary>
        /// Both flags are set to false once OnGetAllIndexCategories receives its categories.
        /// </summary>
        Boolean isShow1;

        Boolean isShow2;

        /// <summary>
        /// Status texts built by OnGetFirstRecords and OnGetDownloadVideoCount.
        /// </summary>
        String _titleInHistory;

        String _titleInDownload;

       #endregion

        #region //Properties

        public Category IndexSecondCurrentCategory
        {
            set
            {
                _indexSecondCurrentCategory = value;
                NotifyPropertyChanged("IndexSecondCurrentCategory");
            }
            get
            {
                return _indexSecondCurrentCategory;
            }
        }
        /// <summary>
        /// The setter only stores and notifies; the per-album changes for the focus display happen
        /// in OnGetAllIndexCategories after the assignment.
        /// </summary>
        public Category Focus 
        {
            get
            {
                return _focus;
            }
            set
            {
                _focus = value;
                NotifyPropertyChanged("Focus");
            }
        }
        public Category Focus1 
        {
            get
            {
                return _focus1;
            }
            set
            {
                _focus1 = value;
                NotifyPropertyChanged("Focus1");
            }
        }
        public Category Focus2
        {
            get
            {
                return _focus2;
            }
            set
            {
                _focus2 = value;
                NotifyPropertyChanged("Focus2");
            }
        }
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
        /// <summary>
        /// Replaced wholesale by the loaders' callbacks, so bindings see a new collection rather
        /// than item changes.
        /// </summary>
        public ObservableCollection<Category> IndexCategories 
        {
            get
            {
                return _indexCategories;
            }
            set
            {
                _indexCategories = value;
                NotifyPropertyChanged("IndexCategories");
            }
        }
        /// <summary>
        /// Focus followed by the index categories; built once by OnGetAllIndexCategories and left
        /// unchanged after that.
        /// </summary>
        public ObservableCollection<Category> IndexSCategories
        {
            get
            {
                return _indexSCategories;
            }
            set
            {
                _indexSCategories = value;
                NotifyPropertyChanged("IndexSCategories");
            }
        }
        /// <summary>
        /// Filled once by InitChannels with fixed entries.
        /// </summary>
        public ObservableCollection<Channel> IndexChannels 
        {
            get
            {
                return _indexChannels;
            }
            set
            {
                _indexChannels = value;
                NotifyPropertyChanged("IndexChannels");
            }
        }

        /// <summary>
        /// Keeps its old value when no history document exists, because OnGetPlayRecords then skips
        /// the assignment.
        /// </summary>
        public ObservableCollection<SmallAlbum> PlayRecords
        {
            get
            {
                return _playRecords;
            }
            set
            {
                _playRecords = value;
                NotifyPropertyChanged("PlayRecords");
            }
        }

        public ObservableCollection<EasyRankModel> EasyRanks
        {
            get
            {
                return _easyRanks;
            }
            set
            {
                _easyRanks = value;
                NotifyPropertyChanged("EasyRanks");
            }
        }

        public ObservableCollection<SmallAlbum> CurrentSmallAlbumCollection1
        {
            get
            {
                return _currentSmallAlbumCollection1;
            }
            set
            {
                _currentSmallAlbumCollection1 = value;
                NotifyPropertyChanged("CurrentSmallAlbumCollection1");
            }
        }

        public ObservableCollection<SmallAlbum> CurrentSmallAlbumCollection2
        {
            get
            {
                return _currentSmallAlbumCollection2;
            }
            set
            {
                _currentSmallAlbumCollection2 = value;
                NotifyPropertyChanged("CurrentSmallAlbumCollection2");
            }
        }

        public ObservableCollection<SmallAlbum> CurrentSmallAlbumCollection3
        {
            get
            {
                return _currentSmallAlbumCollection3;
            }
            set
            {
                _currentSmallAlbumCollection3 = value;
                NotifyPropertyChanged("CurrentSmallAlbumCollection3");
            }
        }

        public ObservableCollection<SmallAlbum> CurrentSmallAlbumCollection4
        {
            get
            {
                return _currentSmallAlbumCollection4;
            }
            set
            {
                _currentSmallAlbumCollection4 = value;
                NotifyPropertyChanged("CurrentSmallAlbumCollection4");
            }
        }
        public ObservableCollection<SmallAlbum> CurrentSmallAlbumCollection5
        {
            get
            {
                return _currentSmallAlbumCollection5;
            }
            set
            {
                _currentSmallAlbumCollection5 = value;
                NotifyPropertyChanged("CurrentSmallAlbumCollection5");
            }
        }

        public ObservableCollection<SmallAlbum> CurrentSmallAlbumCollection6
        {
            get
            {
                return _currentSmallAlbumCollection6;
            }
            set
            {
                _currentSmallAlbumCollection6 = value;
                NotifyPropertyChanged("CurrentSmallAlbumCollection6");
            }
        }

        public ObservableCollection<SmallAlbum> CurrentSmallAlbumCollection7
        {
            get
            {
                return _currentSmallAlbumCollection7;
            }
            set
            {
                _currentSmallAlbumCollection7 = value;
                NotifyPropertyChanged("CurrentSmallAlbumCollection7");
            }
        }

        public ObservableCollection<SmallAlbum> CurrentSmallAlbumCollection8
        {
            get
            {
                return _currentSmallAlbumCollection8;
            }
            set
            {
                _currentSmallAlbumCollection8 = value;
                NotifyPropertyChanged("CurrentSmallAlbumCollection8");
            }
        }
        public ObservableCollection<SmallAlbum> CurrentSmallAlbumCollection9
        {
            get
            {
                return _currentSmallAlbumCollection9;
            }
            set
            {
                _currentSmallAlbumCollection9 = value;
                NotifyPropertyChanged("CurrentSmallAlbumCollection9");
            }
        }
        public ObservableCollection<SmallAlbum> CurrentSmallAlbumCollection10
        {
            get
            {
                return _currentSmallAlbumCollection10;
            }
            set
            {
                _currentSmallAlbumCollection10 = value;
                NotifyPropertyChanged("CurrentSmallAlbumCollection10");
            }
        }

        public ObservableCollection<SmallAlbum> CurrentSmallAlbumCollection11
        {
            get
            {
                return _currentSmallAlbumCollection11;
            }
            set
            {
                _currentSmallAlbumCollection11 = value;
                NotifyPropertyChanged("CurrentSmallAlbumCollection11");
            }
        }

        public ObservableCollection<SmallAlbum> CurrentSmallAlbumCollection12
        {
            get
            {
                return _currentSmallAlbumCollection12;
            }
            set
            {
                _currentSmallAlbumCollection12 = value;
                NotifyPropertyChanged("CurrentSmallAlbumCollection12");
            }
        }
        public ObservableCollection<SmallAlbum> CurrentSmallAlbumCollection13
        {
            get
            {
                return _currentSmallAlbumCollection13;
            }
            set
            {
                _currentSmallAlbumCollection13 = value;
                NotifyPropertyChanged("CurrentSmallAlbumCollection13");
            }
        }

        /// <summary>
        /// Keeps its old value when the hot-key request reports an exception.
        /// </summary>
        public ObservableCollection<String> SearchHotKeys
        {
            get
            {
                return _searchHotKeys;
            }
            set
            {
                _searchHotKeys = value;
                NotifyPropertyChanged("SearchHotKeys");
            }
        }
        public String Name1
        {
            get
            {
                return _name1;
            }
            set
            {
                _name1 = value;
                NotifyPropertyChanged("Name1");
            }
        }
        public String Name2
        {
            get
            {
                return _name2;
            }
            set
            {
                _name2 = value;
                NotifyPropertyChanged("Name2");
            }
        }

        public String Name3
        {
            get
            {
                return _name3;
            }
            set
            {
                _name3 = value;
                NotifyPropertyChanged("Name3");
            }
        }

        public String Name4
        {
            get
            {
                return _name4;
            }
            set
            {
                _name4 = value;
                NotifyPropertyChanged("Name4");
            }
        }

        public String Name5
        {
            get
            {
                return _name5;
            }
            set
            {
                _name5 = value;
                NotifyPropertyChanged("Name5");
            }
        }

        public String Name6
        {
            get
            {
                return _name6;
            }
            set
            {
                _name6 = value;
                NotifyPropertyChanged("Name6");
            }
        }
        public String Name7
        {
            get
            {
                return _name7;
            }
            set
            {
                _name7 = value;
                NotifyPropertyChanged("Name7");
            }
        }

        public String Name8
        {
            get
            {
                return _name8;
            }
            set
            {
                _name8 = value;
                NotifyPropertyChanged("Name8");
            }
        }
        public String Name9
        {
            get
            {
                return _name9;
            }
            set
            {
                _name9 = value;
                NotifyPropertyChanged("Name9");
            }
        }

        public String Name10
        {
            get
            {
                return _name10;
            }
            set
            {
                _name10 = value;
                NotifyPropertyChanged("Name10");
            }
        }

        public String Name11
        {
            get
            {
                return _name11;
            }
            set
            {
                _name11 = value;
                NotifyPropertyChanged("Name11");
            }
        }

        public String Name12
        {
            get
            {
                return _name12;
            }
            set
            {
                _name12 = value;
                NotifyPropertyChanged("Name12");
            }
        }
        public String Name13
        {
            get
            {
                return _name13;
            }
            set
            {
                _name13 = value;
                NotifyPropertyChanged("Name13");
            }
        }

        public Boolean IsShow1
        {
            get
            {
                return isShow1;
            }
            set
            {
                isShow1 = value;
                NotifyPropertyChanged("IsShow1");
            }
        }

        public Boolean IsShow2
        {
            get
            {
                return isShow2;
            }
            set
            {
                isShow2 = value;
                NotifyPropertyChanged("IsShow2");
            }
        }

        public String TitleInHistory
        {
            get
            {
                return _titleInHistory;
            }
            set
            {
                _titleInHistory = value;
                NotifyPropertyChanged("TitleInHistory");
            }
        }

        public String TitleInDownload
        {
            get
            {
                return _titleInDownload;
            }
            set
            {
                _titleInDownload = value;
                NotifyPropertyChanged("TitleInDownload");
            }
        }
        #endregion

        #region //Fields

        /// <summary>
        /// Backing fields for the lazily created commands; each stays null until its property is
        /// first read.
        /// </summary>
        ICommand _getIndexCategories;
        ICommand _getPlayRecords;
        ICommand _getSearchHotKeys;


        #endregion

        #region //Command
        /// <summary>
        /// Creates the command on first read and returns the same instance afterwards, so every
        /// binding holds one object. The binding's parameter is forwarded, but OnGetIndexCategories
        /// does not use it.
        /// </summary>
        public ICommand GetIndexCategories
        {
            get
            {
                if (_getIndexCategories == null)
                    _getIndexCategories = new ActionCommand((param) => { OnGetIndexCategories(param); });
                return _getIndexCategories;
            }
        }

        /// <summary>
        /// Same lazy pattern; OnGetPlayRecords ignores the forwarded parameter.
        /// </summary>
        public ICommand GetPlayRecords
        {
            get
            {
                if (_getPlayRecords == null)
                    _getPlayRecords = new ActionCommand((param) => { OnGetPlayRecords(param); });
                return _getPlayRecords;
            }
        }

        /// <summary>
        /// Same lazy pattern; OnGetSearchHotKeys ignores the forwarded parameter.
        /// </summary>
        public ICommand GetSearchHotKeys
        {
            get
            {
                if (_getSearchHotKeys == null)
                    _getSearchHotKeys = new ActionCommand((param) => { OnGetSearchHotKeys(param); });
                return _getSearchHotKeys;
            }
        }
        #endregion

        #region //Method
        /// <summary>
        /// Requests the hot search keywords. The result is stored only on success; when the
        /// callback reports an exception, SearchHotKeys keeps whatever it held.
        /// </summary>
        void OnGetSearchHotKeys(object param)
        {
            // The URL is the base request for "iface11" with the device id, then the app version,
            // then a ua value of manufacturer and device name. The char ' ' is joined as a space
            // because the left side is already a string.
            String url = UrlHelper.MakeSimpleRequestUrl("iface11", App.CurrentContext.Did) + "&version=" + App.Version + "&ua=" + DeviceInfo.GetDeviceManufacturer() + ' ' + DeviceInfo.GetDeviceName();
            Uri uri = new Uri(url);

            CommonDataService.GetSearchHotKeys(uri, (hotKeys, exception) =>
            {
                if (exception == null)
                {
                    SearchHotKeys = hotKeys;
                }
            });
        }
        /// <summary>
        /// 视频播放记录
        /// </summary>
        /// <param name="param"></param>
        void OnGetPlayRecords(object param)
        {

            // When GetHistoryDoc returns null, PlayRecords keeps its previous collection rather
            // than being cleared.
            XElement elem = LocalFileHelper.GetHistoryDoc();
            if (elem != null)
            {
                // XmlDataPraser turns the history document into a collection that replaces the
                // current one.
                PlayRecords = XmlDataPraser.GetHisSmallAlbumCollection(elem);
            }
           
        }

        /// <summary>
        /// Builds the last-watched line from the history document. A missing or empty document and an
        /// empty name all fall back to the same placeholder text.
        /// </summary>
        public void OnGetFirstRecords()
        {
            XElement elem = LocalFileHelper.GetHistoryDoc();
            // A document whose albums have all been deleted counts as missing.
            if (elem != null && elem.Element("album") != null)
            {
                // Only the first album and its first episode are read. If episodes, episode or
                // tv_name is absent, Element returns null and the next call throws.
                String name = elem.Elements("album").First().Element("episodes").Element("episode").Element("tv_name").Value;
                if (name != null && name != "")
                {
                    // Names longer than 8 characters are cut to 7 plus an ellipsis, and a name of
                    // exactly 8 is shown whole. For a 10-character name, characters 0 to 6 are
                    // kept and "..." goes inside the closing quote.
                    if (name.Length > 8)
                    {
                        TitleInHistory = "上次观看“" + name.Substring(0, 7) + "...”";
                    }
                    else
                    {
                        TitleInHistory = "上次观看“" + name + "”";
                    }
                }
                else
                {
                    TitleInHistory = "暂无播放记录";
                }
            }
            else
            {
                TitleInHistory = "暂无播放记录";
            }
        }


        /// <summary>
        /// Any non-zero count of finished albums, including a negative one, goes into the text, and
        /// zero gives the placeholder. The helper is called a second time to build the text.
        /// </summary>
        public void OnGetDownloadVideoCount()
        {
           
            if (BackgroundFileHelper.TotalAlbumInDownloadFile() != 0)
            {
                TitleInDownload = "已离线完" + BackgroundFileHelper.TotalAlbumInDownloadFile() + "部影片";
            }
            else
            {
                TitleInDownload = "暂无离线完成记录";
            }
        }


        /// <summary>
        /// Loads the three focus categories first, then hands a callback to
        /// GetFirstIndexCategoriesSync; IndexCategories changes only when that callback runs.
        /// </summary>
        void OnGetIndexCategories(object param)
        {

            Focus = CommonDataService.GetZeroIndexFocus();
            Focus1 = CommonDataService.GetFirstIndexFocus();
            Focus2 = CommonDataService.GetSecondIndexFocus();
            CommonDataService.GetFirstIndexCategoriesSync((categories) =>
            {
                IndexCategories = categories;
            });

            
        }

        /// <summary>
        /// The body runs only while IndexChannels is null, so repeated calls neither reset nor
        /// duplicate the list.
        /// </summary>
        public void InitChannels() {
            if (IndexChannels == null)
            {
                IndexChannels = new ObservableCollection<Channel>();
                    if (IndexChannels.Count == 0)
                    {
                        // Twelve channels in display order; the ids are not in sequence, so look
                        // channels up by id rather than by position.
                        IndexChannels.Add(new Channel(1, "电影"));
                        IndexChannels.Add(new Channel(2, "电视剧"));
                        IndexChannels.Add(new Channel(4, "动漫"));
                        IndexChannels.Add(new Channel(7, "娱乐"));
                        IndexChannels.Add(new Channel(10, "片花"));
                        IndexChannels.Add(new Channel(5, "音乐"));
                        IndexChannels.Add(new Channel(102, "原创出品"));
                        IndexChannels.Add(new Channel(6, "综艺"));
                        IndexChannels.Add(new Channel(3, "纪录片"));
                        IndexChannels.Add(new Channel(9, "旅游"));
                        IndexChannels.Add(new Channel(11, "公开课"));
                        IndexChannels.Add(new Channel(4999, "排行榜"));
                    }
            }
        }

        public void OnGetAllIndexCategories()
        {
            // Focus comes from GetIndexFocus here, not from the three per-slot getters used by
            // OnGetIndexCategories.
            Focus = CommonDataService.GetIndexFocus();
            // The callback hides both IsShow flags and replaces IndexCategories with the received
            // collection.
            CommonDataService.GetIndexCategoriesSync((categories) =>
            {
                IsShow1 = false;
                IsShow2 = false;
                IndexCategories = categories;
           
            });
            // Switches each focus album to the focus look: width 420, focus parts visible, focus
            // image and focus title. OrgImgUrl is saved before ImgUrl is overwritten, since the
            // other order would lose the original image address. Focus and its
            // SmallAlbumCollection must not be null here.
            foreach (var albumItem in Focus.SmallAlbumCollection)
            {
                albumItem.ImgWidth = 420;
                albumItem.FocusVisible = Visibility.Visible;
                albumItem.OrgImgUrl = albumItem.ImgUrl;
                albumItem.ImgUrl = albumItem.FocusImgUrl;
                albumItem.Title = albumItem.FocusTitle;
            }

            // Built only on the first call; later calls keep the first list even if
            // IndexCategories has been replaced since.
            if (IndexSCategories == null)
            {
                IndexSCategories = new ObservableCollection<Category>();

                // Focus goes in first so it heads the combined list.
                IndexSCategories.Add(Focus);

                // Reads IndexCategories as it stands at this point, so it relies on the callback
                // above having stored a collection; a null value makes the foreach throw.
                foreach (var item in IndexCategories)
                {
                    IndexSCategories.Add(item);
                }
            }
        }
        #endregion
    }
}
