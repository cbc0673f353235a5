/*
 * Defines three bindable types. SortType pairs an id with a display name. SmallAlbum holds one
 * title's summary row, plus per-row state for the browsing-history and downloaded-video lists.
 * SmallAlbumPage wraps an ObservableCollection of SmallAlbum together with page size, page number,
 * category, sort type, count and message fields. Every setter stores its value and raises
 * NotifyPropertyChanged with the property's own name. Two SmallAlbum getters compute their result
 * instead of returning a field: ComTERsult builds an episode-status text from CategoryId, TvSets
 * and EpisodeCount, and CutTitle shortens Title by category and focus state, adding ComTERsult for
 * categories 2 and 4.
 */
using System.Collections.ObjectModel;
using System.Windows;
using VelveNix.Library.Helper;

namespace VelveNix.Model
{
    /// <summary>
    /// 排序类型实体
    /// </summary>
    public class SortType : PropertyChangeBase
    {
        private int _id;

        public int Id
        {
            get { return _id; }
            set
            {
                _id = value;
                base.NotifyPropertyChanged("Id");
            }
        }

        private string _sortTypeName;

        public string SortTypeName
        {
            get { return _sortTypeName; }
            set
            {
                _sortTypeName = value;
                base.NotifyPropertyChanged("SortTypeName");
            }
        }
    }

    /// <summary>
    /// 缩小版的影片信息
    /// 用于搜索结果
    /// </summary>
    public class SmallAlbum : PropertyChangeBase
    {
        private string _title;

        /// <summary>
        /// 影片标题 20个字过长时用...
        /// </summary>
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                base.NotifyPropertyChanged("Title");
            }
        }

        /// <summary>
        /// 图片路径
        /// </summary>
        private string _imgUrl;

        public string ImgUrl
        {
            get { return _imgUrl; }
            set
            {
                _imgUrl = value;
                base.NotifyPropertyChanged("ImgUrl");
            }
        }

        /// <summary>
        /// 影片ID
        /// </summary>
        private int _id;

        public int Id
        {
            get { return _id; }
            set
            {
                _id = value;
                base.NotifyPropertyChanged("Id");
            }
        }

        /// <summary>
        /// 分类ID
        /// </summary>
        private int _categoryId;

        /// <summary>
        /// Both ComTERsult and CutTitle branch on this value, reading it at the moment they are
        /// called.
        /// </summary>
        public int CategoryId
        {
            get { return _categoryId; }
            set
            {
                _categoryId = value;
                base.NotifyPropertyChanged("CategoryId");
            }
        }

        /// <summary>
        /// 总集数
        /// </summary>
        private int _tvSets;

        /// <summary>
        /// ComTERsult compares this with EpisodeCount. A total above the released count produces an
        /// "updating to episode N" text; otherwise the total is shown as complete.
        /// </summary>
        public int TvSets
        {
            get { return _tvSets; }
            set
            {
                _tvSets = value;
                base.NotifyPropertyChanged("TvSets");
            }
        }

        /// <summary>
        /// 已发布集数
        /// </summary>
        private int _episodeCount;

        public int EpisodeCount
        {
            get { return _episodeCount; }
            set
            {
                _episodeCount = value;
                base.NotifyPropertyChanged("EpisodeCount");
            }
        }

        private string _comTEResult;

        public string ComTERsult
        {
            // The text is rebuilt from CategoryId, TvSets and EpisodeCount every time the property
            // is read.
            get
            {
                // Only categories 2 and 4 get an episode-status text. Every other category returns
                // an empty string.
                if (this.CategoryId == 2 || this.CategoryId == 4)
                {
                    // Example: TvSets 40 and EpisodeCount 12 gives "更新至第12集". TvSets 40 with
                    // EpisodeCount 40, or with EpisodeCount 45, gives "40集全", because the test is
                    // strictly greater-than.
                    if (this.TvSets > this.EpisodeCount)
                    {
                        return "更新至第" + this.EpisodeCount + "集";
                    }
                    else
                    {
                        return this.TvSets + "集全";
                    }
                }
                return "";
            }
            set
            {
                _comTEResult = value;
                base.NotifyPropertyChanged("ComTERsult");
            }
        }

        private double _txtWidth;
        /// <summary>
        /// 文本框的宽度
        /// </summary>
        public double TxtWidth
        {
            get { return _txtWidth; }
            set
            {
                _txtWidth = value;
                base.NotifyPropertyChanged("TxtWidth");
            }
        }

        /// <summary>
        /// Starts at 180, the same starting width as Album.ImgWidth.
        /// </summary>
        private double _imgWidth = 180;

        public double ImgWidth
        {
            get { return _imgWidth; }
            set
            {
                _imgWidth = value;
                base.NotifyPropertyChanged("ImgWidth");
            }
        }

        /// <summary>
        /// Collapsed by default, like the other Visibility fields in this class, so the related
        /// element stays hidden until it is set to Visible.
        /// </summary>
        private Visibility _isVisibility = Visibility.Collapsed;

        public Visibility IsVisibility
        {
            get { return _isVisibility; }
            set
            {
                _isVisibility = value;
                base.NotifyPropertyChanged("IsVisibility");
            }
        }

        /// <summary>
        /// Starts as an empty string rather than null, so reading NewTitle before any assignment
        /// returns a string.
        /// </summary>
        private string _NewTitle = "";

        private string _focusImgUrl;

        public string FocusImgUrl
        {
            get { return _focusImgUrl; }
            set
            {
                _focusImgUrl = value;
                base.NotifyPropertyChanged("FocusImgUrl");
            }
        }

        private string _orgImgUrl;

        public string OrgImgUrl
        {
            get
            {
                return _orgImgUrl;
            }
            set
            {
                _orgImgUrl = value;
                base.NotifyPropertyChanged("OrgImgUrl");
            }
        }

        private string _orgTitle;

        public string OrgTitle
        {
            get
            {
                return _orgTitle;
            }
            set
            {
                _orgTitle = value;
                base.NotifyPropertyChanged("OrgTitle");
            }
        }

        public string NewTitle
        {
            get { return _NewTitle; }
            set
            {
                _NewTitle = value;
                base.NotifyPropertyChanged("NewTitle");
            }
        }

        /// <summary>
        /// FocusVisible also chooses CutTitle's length rule. When it is Visible, long titles are
        /// cut to 15 characters instead of 6 or 13.
        /// </summary>
        private Visibility _focusVisible = Visibility.Collapsed;

        public Visibility FocusVisible
        {
            get { return _focusVisible; }
            set
            {
                _focusVisible = value;
                base.NotifyPropertyChanged("FocusVisible");
            }
        }

        private string _focusTitle;

        public string FocusTitle
        {
            get { return _focusTitle; }
            set
            {
                _focusTitle = value;
                base.NotifyPropertyChanged("FocusTitle");
            }
        }

        /// <summary>
        /// 首集ID
        /// </summary>
        private int _first_tv_id;

        public int First_Tv_ID
        {
            get { return _first_tv_id; }
            set
            {
                _first_tv_id = value;
                base.NotifyPropertyChanged("First_Tv_ID");
            }
        }

        /// <summary>
        /// 影片长度 带时分秒
        /// </summary>
        private string _duration;

        public string Duration
        {
            get { return _duration; }
            set
            {
                _duration = value;
                base.NotifyPropertyChanged("Duration");
            }
        }

        /// <summary>
        /// 影片的序号
        /// </summary>
        private int _index;

        /// <summary>
        /// The property is named with a lowercase index, and the notification string matches that
        /// casing, so bindings must use index exactly.
        /// </summary>
        public int index
        {
            get { return _index; }
            set
            {
                _index = value;
                base.NotifyPropertyChanged("index");
            }
        }

        private string _cutTitle;

        /// <summary>
        /// 10个字过长时用... 代表省略
        /// </summary>
        public string CutTitle
        {
            // Recomputed on every read from Title, CategoryId, FocusVisible and ComTERsult. Title
            // must be non-null whenever any branch tests Title.Length, because a null Title throws
            // NullReferenceException there.
            get
            {
                if (this.CategoryId == 2 || this.CategoryId == 4)
                {
                    // Categories 2 and 4 when focused: a title longer than 16 characters is cut to
                    // its first 15 with no ellipsis. A title of exactly 16 is returned whole.
                    if (this.FocusVisible == Visibility.Visible)
                    {
                        if (this.Title.Length > 16)
                        {
                            return this.Title.Substring(0, 15);
                        }
                        else
                        {
                            return this.Title;
                        }
                    }
                    else
                    {
                        // Categories 2 and 4 when not focused: a title over 7 characters keeps its
                        // first 6 plus "...", then a line break and the ComTERsult text. Example:
                        // a 9-character title with TvSets 30 and EpisodeCount 10 gives 6
                        // characters, "...", a newline and "更新至第10集".
                        if (this.Title.Length > 7)
                        {
                            return this.Title.Substring(0, 6) + "...\n" + this.ComTERsult;
                        }
                        else
                        {
                            return this.Title + "\n" + this.ComTERsult;
                        }
                    }
                }
                else if (this.CategoryId == 6)
                {
                    // Category 6 is returned unshortened, whatever its length or focus state.
                    return this.Title;
                }
                else
                {
                    // Any other category when focused: a title over 16 characters keeps its first
                    // 15 and adds "...". Categories 2 and 4 add no ellipsis in this case.
                    if (this.FocusVisible == Visibility.Visible)
                    {
                        if (this.Title.Length > 16)
                        {
                            return this.Title.Substring(0, 15) + "...";
                        }
                        else
                        {
                            return this.Title;
                        }
                    }
                    else
                    {
                        // Unfocused categories 1, 3 and 9 use the short limit. A title over 7
                        // characters keeps 6 plus "...", so a 10-character title displays as 9
                        // characters.
                        if (this.CategoryId == 1 || this.CategoryId == 3 || this.CategoryId == 9)
                        {
                            if (this.Title.Length > 7)
                            {
                                return this.Title.Substring(0, 6) + "...";
                            }
                            else
                            {
                                return this.Title;
                            }
                        }
                        else
                        {
                            // All remaining categories allow up to 14 characters. A 20-character
                            // title becomes its first 13 characters plus "...", 16 characters in
                            // all.
                            if (this.Title.Length > 14)
                            {
                                return this.Title.Substring(0, 13) + "...";
                            }
                            else
                            {
                                return this.Title;
                            }
                        }
                    }
                }
            }
            set
            {
                _cutTitle = value;
                base.NotifyPropertyChanged("CutTitle");
            }
        }

        private Visibility _ismainActorsVisibility = Visibility.Collapsed;
        public Visibility IsMainActorsVisibility
        {
            get { return _ismainActorsVisibility; }
            set
            {
                _ismainActorsVisibility = value;
                base.NotifyPropertyChanged("IsMainActorsVisibility");
            }
        }

        /// <summary>
        /// 栏目
        /// </summary>
        private string _column_name;

        public string Column_name
        {
            get { return _column_name; }
            set
            {
                _column_name = value;
                base.NotifyPropertyChanged("Column_name");
            }
        }

        private string _year;

        /// <summary>
        /// 上映年份
        /// </summary>
        public string Year
        {
            get { return _year; }
            set
            {
                _year = value;
                base.NotifyPropertyChanged("Year");
            }
        }

        /// <summary>
        /// 上线时间
        /// </summary>
        private string _createTime;

        public string CreateTime
        {
            get { return _createTime; }
            set
            {
                _createTime = value;
                base.NotifyPropertyChanged("CreateTime");
            }
        }

        /// <summary>
        /// 标签
        /// </summary>
        private string _tags;

        public string Tags
        {
            get { return _tags; }
            set
            {
                _tags = value;
                base.NotifyPropertyChanged("Tags");
            }
        }

        /// <summary>
        /// 主演
        /// </summary>
        private string _mainActors;

        public string MainActors
        {
            get { return _mainActors; }
            set
            {
                _mainActors = value;
                base.NotifyPropertyChanged("MainActors");
            }
        }

        /// <summary>
        /// 显示视频的宽
        /// </summary>
        private int _visibleWidth;

        public int VisibleWidth
        {
            get { return _visibleWidth; }
            set
            {
                _visibleWidth = value;
                base.NotifyPropertyChanged("VisibleWidth");
            }
        }

        /// <summary>
        /// 是否向右滚动
        /// </summary>
        private bool isAlbumpintostart;

        public bool IsAlbumpintostart
        {
            get { return isAlbumpintostart; }
            set
            {
                isAlbumpintostart = value;
                base.NotifyPropertyChanged("IsAlbumpintostart");
            }
        }

        /// <summary>
        /// 工具条的位置
        /// </summary>
        private Thickness _episodeMargin;

        public Thickness EpisodeMargin
        {
            get { return _episodeMargin; }
            set
            {
                _episodeMargin = value;
                base.NotifyPropertyChanged("EpisodeMargin");
            }
        }

        private string _desc;

        /// <summary>
        /// 简介
        /// </summary>
        public string Desc
        {
            get { return _desc; }
            set
            {
                _desc = value;
                base.NotifyPropertyChanged("Desc");
            }
        }

        /// <summary>
        /// 浏览记录的视频名称
        /// </summary>
        private string _playRecordName;
        public string PlayRecordName
        {
            get { return _playRecordName; }
            set
            {
                _playRecordName = value;
                base.NotifyPropertyChanged("PlayRecordName");
            }
        }

        private double _score = 0;
        /// <summary>
        /// 评分
        /// </summary>
        public double Score
        {
            get { return _score; }
            set
            {
                _score = value;
                base.NotifyPropertyChanged("Score");
            }
        }
        private bool _isRecordChecked = false;
        /// <summary>
        /// 浏览记录的列表是否选中
        /// </summary>
        public bool IsRecordChecked
        {
            get { return _isRecordChecked; }
            set
            {
                _isRecordChecked = value;
                base.NotifyPropertyChanged("IsRecordChecked");
            }
        }

        private Visibility _isRecordVisible = Visibility.Collapsed;
        /// <summary>
        /// 浏览记录的列表是否是编辑状态
        /// </summary>
        public Visibility IsRecordVisible
        {
            get { return _isRecordVisible; }
            set
            {
                _isRecordVisible = value;
                base.NotifyPropertyChanged("IsRecordVisible");
            }
        }
        /// <summary>
        /// 已下载的视频名字
        /// </summary>
        private string _downloadedVideoTitle;
        public string DownloadedVideoTitle
        {
            get { return _downloadedVideoTitle; }
            set
            {
                _downloadedVideoTitle = value;
                base.NotifyPropertyChanged("DownloadedVideoTitle");
            }
        }

        /// <summary>
        /// 已下载的视频大小
        /// </summary>
        private string _downloadedVideoSize;
        public string DownloadedVideoSize
        {
            get { return _downloadedVideoSize; }
            set
            {
                _downloadedVideoSize = value;
                base.NotifyPropertyChanged("DownloadedVideoSize");
            }
        }

        /// <summary>
        /// 已下载的视频是否选中
        /// </summary>
        private bool _isDownloadedVideoChecked = false;
        /// <summary>
        /// The downloaded-video list has its own checked flag and edit-mode pair, separate from the
        /// browsing-history pair above. Changing one list's selection does not touch the other's.
        /// </summary>
        public bool IsDownloadedVideoChecked
        {
            get { return _isDownloadedVideoChecked; }
            set
            {
                _isDownloadedVideoChecked = value;
                base.NotifyPropertyChanged("IsDownloadedVideoChecked");
            }
        }

        /// <summary>
        /// Bindings must use the property name as spelled, IsDownloadedVideoVisibe, since the
        /// notification string repeats it exactly.
        /// </summary>
        private Visibility _isDownloadedVideoVisibe = Visibility.Collapsed;
        /// <summary>
        /// 已下载的视频是否是编辑状态
        /// </summary>
        public Visibility IsDownloadedVideoVisibe
        {
            get { return _isDownloadedVideoVisibe; }
            set
            {
                _isDownloadedVideoVisibe = value;
                base.NotifyPropertyChanged("IsDownloadedVideoVisibe");
            }
        }
    }


    /// <summary>
    /// 小影片集合包装实体
    /// 添加了页相关
    /// </summary>
    public class SmallAlbumPage : PropertyChangeBase
    {
        /// <summary>
        /// 每页显示的记录数
        /// </summary>
        private int _pageSize;

        /// <summary>
        /// PageSize, PageNumber, CategoryId and SortType are plain stored values. Nothing in this
        /// class checks their ranges or reloads Albums when they change.
        /// </summary>
        public int PageSize
        {
            get { return _pageSize; }
            set
            {
                _pageSize = value;
                base.NotifyPropertyChanged("PageSize");
            }
        }

        /// <summary>
        /// 第多少页
        /// </summary>
        private int _pageNumber;

        public int PageNumber
        {
            get { return _pageNumber; }
            set
            {
                _pageNumber = value;
                base.NotifyPropertyChanged("PageNumber");
            }
        }


        /// <summary>
        /// 分类ID
        /// </summary>
        private int _categoryId;

        public int CategoryId
        {
            get { return _categoryId; }
            set
            {
                _categoryId = value;
                base.NotifyPropertyChanged("CategoryId");
            }
        }

        /// <summary>
        /// 排序方式
        /// </summary>
        private int _sortType;

        public int SortType
        {
            get { return _sortType; }
            set
            {
                _sortType = value;
                base.NotifyPropertyChanged("SortType");
            }
        }

        /// <summary>
        /// 当前视频数量
        /// </summary>
        private int _albumCount;

        /// <summary>
        /// Stored on its own and not derived from Albums.Count. The two agree only if the code
        /// filling the page sets both.
        /// </summary>
        public int AlbumCount
        {
            get { return _albumCount; }
            set
            {
                _albumCount = value;
                base.NotifyPropertyChanged("AlbumCount");
            }
        }

        private ObservableCollection<SmallAlbum> _currentAlbums;

        /// <summary>
        /// Backed by _currentAlbums and null until assigned. Replacing the collection raises
        /// "Albums", while changes to items inside it are reported by ObservableCollection.
        /// </summary>
        public ObservableCollection<SmallAlbum> Albums
        {
            get { return _currentAlbums; }
            set
            {
                _currentAlbums = value;
                base.NotifyPropertyChanged("Albums");
            }
        }

        private string _searchResultMessage;

        public string SearchResultMessage
        {
            get { return _searchResultMessage; }
            set
            {
                _searchResultMessage = value;
                base.NotifyPropertyChanged("SearchResultMessage");
            }
        }
    }
}
