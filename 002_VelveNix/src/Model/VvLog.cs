/*
 * Holds one playback log record as a set of string fields, each with a default value and a change
 * notification on set. Counters, timings and 0|1 flags are all kept as text. Most fields default
 * to "0", ResType defaults to "1", and creation time, passport id and first-level source default
 * to empty. No setter validates or converts its input. Any assigned string, including null, is
 * stored and announced, even when it equals the current value.
 */
using VelveNix.Library.Helper;
namespace VelveNix.Model
{
    public class VvLog:PropertyChangeBase
    {
        /// <summary>
        /// The default "0" selects the first page type listed in the comment.
        /// </summary>
        private string _PlayLog_Type = "0";         //播放器嵌入页PV类型 0-威力剧场1-离线视频
        public string PlayLog_Type
        {
            get { return _PlayLog_Type; }
            set {
                _PlayLog_Type = value;
                NotifyPropertyChanged("PlayLog_Type");
            }
        }
        /// <summary>
        /// Empty until assigned; no time is captured automatically.
        /// </summary>
        private string _PlayLog_Create_Time = "";    //客户端发起播放请求的时间
        public string PlayLog_Create_Time
        {
            get { return _PlayLog_Create_Time; }
            set
            {
                _PlayLog_Create_Time = value;
                NotifyPropertyChanged("PlayLog_Create_Time");
            }
        }
        private string _PlayLog_PassportID = "";   //用户mUID
        public string PlayLog_PassportID
        {
            get { return _PlayLog_PassportID; }
            set
            {
                _PlayLog_PassportID = value;
                NotifyPropertyChanged("PlayLog_PassportID");
            }
        }
        /// <summary>
        /// Unlike the sub-type, this defaults to empty rather than "0".
        /// </summary>
        private string _PlayLog_From_Type = "";      //一级来源
        public string PlayLog_From_Type
        {
            get { return _PlayLog_From_Type; }
            set
            {
                _PlayLog_From_Type = value;
                NotifyPropertyChanged("PlayLog_From_Type");
            }
        }
        private string _PlayLog_From_Sub_Type = "0";  //二级来源
        public string PlayLog_From_Sub_Type
        {
            get { return _PlayLog_From_Sub_Type; }
            set
            {
                _PlayLog_From_Sub_Type = value;
                NotifyPropertyChanged("PlayLog_From_Sub_Type");
            }
        }
        /// <summary>
        /// Stored as one string, so a two-level value keeps its comma inside the text.
        /// </summary>
        private string _PlayLog_Category_ID = "0";    //频道ID 上传频道ID两级父ID，以逗号分隔(父频道ID，二级频道ID)，无则为-1
        public string PlayLog_Category_ID
        {
            get { return _PlayLog_Category_ID; }
            set
            {
                _PlayLog_Category_ID = value;
                NotifyPropertyChanged("PlayLog_Category_ID");
            }
        }
        private string _PlayLog_Leaf_Category_Id = "0";//专辑在页面播出频道的叶子节点Id
        public string PlayLog_Leaf_Category_Id
        {
            get { return _PlayLog_Leaf_Category_Id; }
            set
            {
                _PlayLog_Leaf_Category_Id = value;
                NotifyPropertyChanged("PlayLog_Leaf_Category_Id");
            }
        }
        /// <summary>
        /// The three IsVideo fields are independent strings; setting one does not change the
        /// others.
        /// </summary>
        private string _PlayLog_IsVideo1 = "0";  //是否有视频信号 取值：0 | 1
        public string PlayLog_IsVideo1
        {
            get { return _PlayLog_IsVideo1; }
            set
            {
                _PlayLog_IsVideo1 = value;
                NotifyPropertyChanged("PlayLog_IsVideo1");
            }
        }
        /// <summary>
        /// Holds an interval as text, so any unit or rounding is whatever the caller writes.
        /// </summary>
        private string _PlayLog_AD_Req_Time = "0";       //视频播放请求时间至链接播放时间的间隔
        public string PlayLog_AD_Req_Time
        {
            get { return _PlayLog_AD_Req_Time; }
            set
            {
                _PlayLog_AD_Req_Time = value;
                NotifyPropertyChanged("PlayLog_AD_Req_Time");
            }
        }
        /// <summary>
        /// IsVV2 and IsVV1 are separate flags with different second thresholds, and each must be
        /// set on its own.
        /// </summary>
        private string _PlayLog_IsVV2 = "0";    //1秒播放大于等于0播放时长的VV取值：0 | 1
        public string PlayLog_IsVV2
        {
            get { return _PlayLog_IsVV2; }
            set
            {
                _PlayLog_IsVV2 = value;
                NotifyPropertyChanged("PlayLog_IsVV2");
            }
        }
        private string _PlayLog_IsVideo2 = "0";  //是否有视频信号 取值：0 | 1
        public string PlayLog_IsVideo2
        {
            get { return _PlayLog_IsVideo2; }
            set
            {
                _PlayLog_IsVideo2 = value;
                NotifyPropertyChanged("PlayLog_IsVideo2");
            }
        }
        private string _PlayLog_Load_Time = "0";   //视频播放请求时间至2秒播放时间的间隔
        public string PlayLog_Load_Time
        {
            get { return _PlayLog_Load_Time; }
            set
            {
                _PlayLog_Load_Time = value;
                NotifyPropertyChanged("PlayLog_Load_Time");
            }
        }
        private string _PlayLog_IsVideo3 = "0";   //是否有视频信号 取值：0 | 1
        public string PlayLog_IsVideo3
        {
            get { return _PlayLog_IsVideo3; }
            set
            {
                _PlayLog_IsVideo3 = value;
                NotifyPropertyChanged("PlayLog_IsVideo3");
            }
        }
        /// <summary>
        /// Not clamped to the range in its comment; the setter accepts any text.
        /// </summary>
        private string _PlayLog_Play_Duration = "0";  //播放时长  取值区间[0,剧集时长-上一个检测点播放时间)，播放器标准倍率下的播放时长
        public string PlayLog_Play_Duration
        {
            get { return _PlayLog_Play_Duration; }
            set
            {
                _PlayLog_Play_Duration = value;
                NotifyPropertyChanged("PlayLog_Play_Duration");
            }
        }
        /// <summary>
        /// The only numeric field whose default is "1" instead of "0".
        /// </summary>
        private string _PlayLog_ResType = "1";  //当前请求视频清晰度
        public string PlayLog_ResType
        {
            get { return _PlayLog_ResType; }
            set
            {
                _PlayLog_ResType = value;
                NotifyPropertyChanged("PlayLog_ResType");
            }
        }
        /// <summary>
        /// A text count: increasing it means parsing, adding and assigning the string again, which
        /// raises one notification.
        /// </summary>
        private string _PlayLog_Buffer_Cnt="0";    //视频缓冲次数
        public string PlayLog_Buffer_Cnt
        {
            get { return _PlayLog_Buffer_Cnt; }
            set
            {
                _PlayLog_Buffer_Cnt = value;
                NotifyPropertyChanged("PlayLog_Buffer_Cnt");
            }
        }
        private string _PlayLog_IsVV1 = "0";     //10秒播放大于等于0播放时长的VV取值：0 | 1
        public string PlayLog_IsVV1
        {
            get { return _PlayLog_IsVV1; }
            set
            {
                _PlayLog_IsVV1 = value;
                NotifyPropertyChanged("PlayLog_IsVV1");
            }
        }
        /// <summary>
        /// The two load-time fields default to "0" and are set independently of Load_Time.
        /// </summary>
        private string _PlayLog_Api_LoadTime = "0";     //Api一级页面耗时
        public string PlayLog_Api_LoadTime
        {
            get { return _PlayLog_Api_LoadTime; }
            set
            {
                _PlayLog_Api_LoadTime = value;
                NotifyPropertyChanged("PlayLog_Api_LoadTime");
            }
        }
        private string _PlayLog_Addr_LoadTime = "0"; //视频地址一级页面耗时
        public string PlayLog_Addr_LoadTime
        {
            get { return _PlayLog_Addr_LoadTime; }
            set
            {
                _PlayLog_Addr_LoadTime = value;
                NotifyPropertyChanged("PlayLog_Addr_LoadTime");
            }
        }
    }
}
