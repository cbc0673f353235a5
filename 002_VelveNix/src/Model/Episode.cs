/*
 * Holds one episode's data as bindable properties. Each setter stores the new value and then calls
 * NotifyPropertyChanged from PropertyChangeBase, passing the property's own name as a string
 * literal. Setters never compare with the old value, so assigning the same value again still
 * raises a notification. No property validates or derives anything, and the two color strings are
 * the only fields with explicit defaults.
 */
using Newtonsoft.Json;
using VelveNix.Library.Helper;
using System;

namespace VelveNix.Model
{
    /// <summary>
    /// There is no constructor, so the ints start at 0, the strings at null and PlayRecord at
    /// TimeSpan.Zero, apart from the two color fields.
    /// </summary>
    public class Episode : PropertyChangeBase
    {
        private int _titleWidth;
        public int TitleWidth
        {
            get { return _titleWidth; }
            set
            {
                _titleWidth = value;
                // The literal has to match the property name exactly. A typo compiles fine but
                // leaves bound controls showing stale values.
                NotifyPropertyChanged("TitleWidth");
            }
        }

        private string _title;
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                NotifyPropertyChanged("Title");
            }
        }

        private string _vid;
        public string Vid
        {
            get { return _vid; }
            set
            {
                _vid = value;
                NotifyPropertyChanged("Vid");
            }
        }

        private string _fileLen;
        public string FileLen
        {
            get { return _fileLen; }
            set
            {
                _fileLen = value;
                NotifyPropertyChanged("FileLen");
            }
        }

        private string _pid;
        public string Pid
        {
            get { return _pid; }
            set
            {
                _pid = value;
                NotifyPropertyChanged("Pid");
            }
        }

        private string _ptype;
        public string Ptype
        {
            get { return _ptype; }
            set
            {
                _ptype = value;
                NotifyPropertyChanged("Ptype");
            }
        }

        private int _startTime;
        public int StartTime
        {
            get { return _startTime; }
            set
            {
                _startTime = value;
                NotifyPropertyChanged("StartTime");
            }
        }

        private int _endTime;
        public int EndTime
        {
            get { return _endTime; }
            set
            {
                _endTime = value;
                NotifyPropertyChanged("EndTime");
            }
        }

        private int _tvDuration;
        /// <summary>
        /// The int fields StartTime, EndTime and TvDuration are stored exactly as assigned, with no
        /// range check or relation enforced between them.
        /// </summary>
        public int TvDuration
        {
            get { return _tvDuration; }
            set
            {
                _tvDuration = value;
                NotifyPropertyChanged("TvDuration");
            }
        }

        private string _episodeUrl;
        public string EpisodeUrl
        {
            get { return _episodeUrl; }
            set
            {
                _episodeUrl = value;
                NotifyPropertyChanged("EpisodeUrl");
            }
        }

        private int _id;
        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
                NotifyPropertyChanged("Id");
            }
        }

        private TimeSpan _playRecord;
        /// <summary>
        /// TimeSpan is a value type, so an episode whose record was never set reads as zero length
        /// rather than null.
        /// </summary>
        public TimeSpan PlayRecord
        {
            get
            {
                return _playRecord;
            }
            set
            {
                _playRecord = value;
                NotifyPropertyChanged("PlayRecord");
            }
        }

        private int _order;
        public int Order
        {
            get
            {
                return _order;
            }
            set
            {
                _order = value;
                NotifyPropertyChanged("Order");
            }
        }

        private string _name;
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

        private Reslist _reslist;
        /// <summary>
        /// The backing field is _reslist, but the property and its notification use the name
        /// RReslist, and that is the name bindings must use.
        /// </summary>
        public Reslist RReslist
        {
            get
            {
                return _reslist;
            }
            set
            {
                _reslist = value;
                NotifyPropertyChanged("RReslist");
            }
        }

        //当前选中集数的字体以及背景颜色
        private string _fontColor = "#FFFFFF";
        /// <summary>
        /// The color is held as a "#RRGGBB" string and starts as white. Setting it raises only
        /// MyFontColor, so the font and background colors change independently.
        /// </summary>
        public string MyFontColor
        {
            get
            {
                return _fontColor;
            }
            set
            {
                _fontColor = value;
                NotifyPropertyChanged("MyFontColor");
            }
        }

        private string _backColor = "#496F08";
        /// <summary>
        /// The background starts as the hex string "#496F08". Like the font color, it is a plain
        /// string with no format check on assignment.
        /// </summary>
        public string MyBackColor
        {
            get
            {
                return _backColor;
            }
            set
            {
                _backColor = value;
                NotifyPropertyChanged("MyBackColor");
            }
        }
    }
}
