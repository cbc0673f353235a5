/*
 * Holds one episode's data as a bindable object. Every property stores its value in a private
 * field and then raises a change notification through PropertyChangeBase, using the property's own
 * name, so bound views refresh. Setters don't compare the old and new values, so assigning the
 * same value still notifies. Besides identity and link data, it carries playback positions, the
 * last-played point, a Reslist and two play-list display colours, which start with defaults and
 * need not be set.
 */
using System;
using VelveNix.Library.Helper;
using Newtonsoft.Json;
using System.Windows;

namespace VelveNix.Model
{
    public class SmallEpisode : PropertyChangeBase
    {
        /// <summary>
        /// Backing fields; each is read and written only through its matching property below, so
        /// writing a field directly would skip the notification.
        /// </summary>
        private int _id;
        private string _name;
        private int _order;
        private string _episodeUrl;

        /// <summary>
        /// Plain ints with no range checks; nothing here ties EndTime to StartTime or TvDuration,
        /// so keeping them consistent is up to whoever sets them.
        /// </summary>
        private int _startTime;
        private int _endTime;
        private int _tvDuration;
        private string _vid;
        private string _fileLen;
        private string _pid;
        private string _ptype;
        /// <summary>
        /// Starts at TimeSpan.Zero until a value is assigned.
        /// </summary>
        private TimeSpan _playRecord;

        private Reslist _reslist;

        private string _title;

        /// <summary>
        /// 标题列宽，用于适配不同尺寸的屏幕
        /// </summary>
        private int _titleWidth;
        /// <summary>
        /// Any int is accepted, including zero or negatives; this class doesn't compute the width,
        /// it only stores and announces what a caller supplies.
        /// </summary>
        public int TitleWidth
        {
            get
            {
                return this._titleWidth;
            }
            set
            {
                this._titleWidth = value;
                // The string must stay equal to the property name; if the property is renamed
                // without it, listeners that watch by name stop seeing updates.
                this.NotifyPropertyChanged("TitleWidth");
            }
        }

        /// <summary>
        /// 片名
        /// </summary>
        public String Title
        {
            get
            {
                return this._title;
            }
            set
            {
                this._title = value;
                // Title and the other string properties accept null and empty values unchanged.
                this.NotifyPropertyChanged("Title");

            }
        }

        /// <summary>
        /// Vid
        /// </summary>
        public String Vid
        {
            get
            {
                return this._vid;
            }
            set
            {
                this._vid = value;
                this.NotifyPropertyChanged("Vid");

            }
        }

        /// <summary>
        /// 文件大小
        /// </summary>
        public String FileLen
        {
            get
            {
                return this._fileLen;
            }
            set
            {
                this._fileLen = value;
                this.NotifyPropertyChanged("FileLen");

            }
        }

        /// <summary>
        /// Pid
        /// </summary>
        public String Pid
        {
            get
            {
                return this._pid;
            }
            set
            {
                this._pid = value;
                this.NotifyPropertyChanged("Pid");

            }
        }

        /// <summary>
        /// Ptype
        /// </summary>
        public String Ptype
        {
            get
            {
                return this._ptype;
            }
            set
            {
                this._ptype = value;
                this.NotifyPropertyChanged("Ptype");

            }
        }

        /// <summary>
        /// 视频播放起始位置
        /// </summary>
        public int StartTime
        {
            get
            {
                return this._startTime;
            }
            set
            {
                this._startTime = value;
                this.NotifyPropertyChanged("StartTime");

            }
        }

        /// <summary>
        /// 视频播放结束位置
        /// </summary>
        public int EndTime
        {
            get
            {
                return this._endTime;
            }
            set
            {
                this._endTime = value;
                this.NotifyPropertyChanged("EndTime");

            }
        }

        /// <summary>
        /// 视频总的播放时间
        /// </summary>
        public int TvDuration
        {
            get
            {
                return this._tvDuration;
            }
            set
            {
                this._tvDuration = value;
                this.NotifyPropertyChanged("TvDuration");

            }
        }

        /// <summary>
        /// 链接
        /// </summary>
        public String EpisodeUrl
        {
            get
            {
                return this._episodeUrl;
            }
            set
            {
                this._episodeUrl = value;
                this.NotifyPropertyChanged("EpisodeUrl");

            }
        }

        /// <summary>
        /// Id
        /// </summary>
        public int Id
        {
            get
            {
                return this._id;
            }
            set
            {
                this._id = value;
                this.NotifyPropertyChanged("Id");

            }
        }

        /// <summary>
        /// 记录选集上次播放到的时间
        /// </summary>
        public TimeSpan PlayRecord
        {
            get
            {
                return this._playRecord;
            }
            set
            {
                this._playRecord = value;
                this.NotifyPropertyChanged("PlayRecord");

            }
        }

        /// <summary>
        /// Colours are kept as hex strings and not parsed here; "#FFFFFF" and "#496F08" hold until
        /// MyFontColor or MyBackColor is assigned, so an item left unset still shows these
        /// defaults.
        /// </summary>
        private string _fontColor = "#FFFFFF";
        private string _backColor = "#496F08";
        public int Order
        {
            get
            {
                return this._order;
            }

            set
            {
                this._order = value;
                this.NotifyPropertyChanged("Order");
            }
        }

        public String Name
        {
            get
            {
                return this._name;
            }

            set
            {
                this._name = value;
                this.NotifyPropertyChanged("Name");
            }
        }

        #region ExtensionPropertyFor Json

        /// <summary>
        /// 可用的码率
        /// </summary>
        public Reslist RReslist
        {
            get
            {
                return this._reslist;
            }

            set
            {
                this._reslist = value;
                // Notifies under the property name "RReslist", not the field name, which is the
                // path a binding would use.
                this.NotifyPropertyChanged("RReslist");
            }
        }
        #endregion

        #region ExtensionPropertyFor MyPlayerList
        /// <summary>
        /// 播放列表中已经播完的正在播放剧集的字体颜色，可不提供，默认为白色
        /// </summary>
        public string MyFontColor
        {
            get
            {
                // Returns the field with no null check, so assigning null replaces the default
                // rather than restoring it.
                return _fontColor;
            }

            set
            {
                this._fontColor = value;
                this.NotifyPropertyChanged("MyFontColor");
            }
        }

        /// <summary>
        /// 播放列表中已经播完的正在播放剧集的背景色，可不提供，默认为绿色
        /// </summary>
        public string MyBackColor
        {
            get
            {
                return _backColor;
            }

            set
            {
                this._backColor = value;
                this.NotifyPropertyChanged("MyBackColor");
            }
        }
        #endregion
    }
}
