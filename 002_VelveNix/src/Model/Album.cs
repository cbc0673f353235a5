/*
 * Holds the detail data for one title as bindable properties for data bindings. Each setter stores
 * the value in its backing field and then calls NotifyPropertyChanged from PropertyChangeBase with
 * the property's own name. No setter validates its input or compares the old and new value, so
 * assigning the same value again still raises a notification. Three fields start with something
 * other than the type default: ImgWidth is 180, VisibleMultiEpisode is Collapsed and Download is
 * 1. ScoreText is the only derived property, and its getter reads from Score.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using VelveNix.Library.Helper;
using VelveNix.ViewModel;

namespace VelveNix.Model
{
    /// <summary>
    /// 影片实体
    /// </summary>
    public class Album : PropertyChangeBase
    {
        private string _title;

        /// <summary>
        /// 影片标题
        /// </summary>
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                // The string passed to NotifyPropertyChanged must match the property name exactly,
                // because bindings are matched on it. If Title were renamed without changing this
                // literal, bound views would keep showing the old value. The same holds for every
                // setter in this class.
                base.NotifyPropertyChanged("Title");
            }
        }

        /// <summary>
        /// Starts at 180, so an image bound to ImgWidth has a width before any code assigns one. A
        /// new Album reports 180 until the setter runs.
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

        private string _description;

        /// <summary>
        /// 影片描述
        /// </summary>
        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
                base.NotifyPropertyChanged("Description");
            }
        }

        /// <summary>
        /// Stored as a DateTime here, while SmallAlbum keeps CreateTime as a string. Code that
        /// copies between the two types has to format or parse the value.
        /// </summary>
        private DateTime _createTime;

        /// <summary>
        /// 上线时间
        /// </summary>
        public DateTime CreateTime
        {
            get { return _createTime; }
            set
            {
                _createTime = value;
                base.NotifyPropertyChanged("CreateTime");
            }
        }

        /// <summary>
        /// 上映年份
        /// </summary>
        private string _year;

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
        /// 导演
        /// </summary>
        private string _director;

        public string Director
        {
            get { return _director; }
            set
            {
                _director = value;
                base.NotifyPropertyChanged("Director");
            }
        }

        /// <summary>
        /// 已发行集数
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
        /// 总集数
        /// </summary>
        private int _tvSets;

        /// <summary>
        /// TvSets and Tv_sets further down use separate backing fields. Setting one leaves the
        /// other unchanged, so a binding sees only the property it names.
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
        /// 演员
        /// </summary>
        private string _actors;

        public string Actors
        {
            get { return _actors; }
            set
            {
                _actors = value;
                base.NotifyPropertyChanged("Actors");
            }
        }

        /// <summary>
        /// Defaults to 0.0 until assigned, and ScoreText below is built from this field.
        /// </summary>
        private double _score;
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

        private string _scoreText;

        public string ScoreText
        {
            get
            {
                // Formats the current _score with the thread's current culture. For example, 8.5
                // reads as "8.5" or "8,5" depending on the culture, and an unset score reads as
                // "0".
                return _score.ToString(); 
            }
            // The setter is private, so only code inside Album can assign ScoreText. What callers
            // read is always the formatted score.
            private set
            {
                _scoreText = value;
                base.NotifyPropertyChanged("ScoreText");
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
        /// 参与评分的人数
        /// </summary>
        private int _voters;

        public int Voters
        {
            get { return _voters; }
            set
            {
                _voters = value;
                base.NotifyPropertyChanged("Voters");
            }
        }

        /// <summary>
        /// 影片时长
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
        /// IP是否限制
        /// </summary>
        private string _iplimit;

        public string Iplimit
        {
            get { return _iplimit; }
            set
            {
                _iplimit = value;
                base.NotifyPropertyChanged("Iplimit");
            }
        }


        /// <summary>
        /// Null until a collection is assigned. The setter swaps the whole collection and notifies
        /// once. Adding or removing items inside the collection is reported by ObservableCollection
        /// itself.
        /// </summary>
        private ObservableCollection<Episode> _episodeCollection;
        /// <summary>
        /// 影片中的播放集
        /// </summary>
        public ObservableCollection<Episode> EpisodeCollection
        {
            get { return _episodeCollection; }
            set
            {
                _episodeCollection = value;
                base.NotifyPropertyChanged("EpisodeCollection");
            }
        }

        private ObservableCollection<SmallEpisode> _smallEpisodeCollection;
        /// <summary>
        /// 小视频集
        /// </summary>
        public ObservableCollection<SmallEpisode> SmallEpisodeCollection
        {
            get { return _smallEpisodeCollection; }
            set
            {
                _smallEpisodeCollection = value;
                base.NotifyPropertyChanged("SmallEpisodeCollection");
            }
        }

        /// <summary>
        /// 当前播放集
        /// </summary>
        private Episode _currentPlayEpisode;

        /// <summary>
        /// Holds a reference to an Episode. Nothing in this class checks that it is one of the
        /// items in EpisodeCollection.
        /// </summary>
        public Episode CurrentPlayEpisode
        {
            get { return _currentPlayEpisode; }
            set
            {
                _currentPlayEpisode = value;
                base.NotifyPropertyChanged("CurrentPlayEpisode");
            }
        }

        /// <summary>
        /// Starts Collapsed, so whatever is bound to it stays hidden until code sets it to Visible.
        /// </summary>
        private Visibility _visibleMultiEpisode = Visibility.Collapsed ;

        /// <summary>
        /// 是否显示影片中的多集数
        /// </summary>
        public Visibility VisibleMultiEpisode
        {
            get { return _visibleMultiEpisode; }
            set
            {
                _visibleMultiEpisode = value;
                base.NotifyPropertyChanged("VisibleMultiEpisode");
            }
        }

        /// <summary>
        /// Starts at 1 rather than the int default of 0.
        /// </summary>
        private int _download=1;
        /// <summary>
        /// 影片的下载状况
        /// </summary>
        public int Download
        {
            get { return _download; }
            set
            {
                _download = value;
                base.NotifyPropertyChanged("Download");
            }
        }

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
        /// 源数据
        /// 没有川剧定义的片单 传入的是专题的数据
        /// </summary>
        private string _defaultImgUlr;

        /// <summary>
        /// The property is spelled DefautlImgUrl and its field _defaultImgUlr. Bindings and the
        /// notification string must use DefautlImgUrl exactly as written.
        /// </summary>
        public string DefautlImgUrl
        {
            get { return _defaultImgUlr; }
            set
            {
                _defaultImgUlr = value;
                base.NotifyPropertyChanged("DefautlImgUrl");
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

        private int _tv_sets;

        /// <summary>
        /// 主题曲的集数
        /// </summary>
        public int Tv_sets
        {
            get { return _tv_sets; }
            set
            {
                _tv_sets = value;
                base.NotifyPropertyChanged("Tv_sets");
            }
        }

        private string _comTERsult;

        /// <summary>
        /// Here the getter returns whatever was last assigned. In SmallAlbum, the getter of the
        /// same name computes its text from CategoryId, TvSets and EpisodeCount instead.
        /// </summary>
        public string ComTERsult
        {
            get { return _comTERsult; }
            set
            {
                _comTERsult = value;
                base.NotifyPropertyChanged("ComTERsult");
            }
        }

        private string _cutTitle;
        /// <summary>
        /// A plain stored value here, unlike SmallAlbum.CutTitle, which is computed from Title,
        /// CategoryId and FocusVisible on each read.
        /// </summary>
        public string CutTitle
        {
            get { return _cutTitle; }
            set
            {
                _cutTitle = value;
                base.NotifyPropertyChanged("CutTitle");
            }
        }
    }
}
