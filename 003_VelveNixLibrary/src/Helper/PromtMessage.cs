/*
 * Holds the user-facing Chinese texts for prompts, dialogs, sharing and version notices as static
 * read-only strings, plus a date-derived build number; there are no methods, and callers read the
 * fields directly. Strings with {0} or {1} placeholders show the braces literally unless passed
 * through a composite-format call, and several embed \n to force a line break in the displayed
 * message.
 */
using System;

namespace VelveNix.Library.Helper
{
    public class PromtMessage
    {
        //网络
        public static readonly string NetworkDataError  = "网络堵车啦，请稍后重试";
        public static readonly string NetworkIsNotVilable  = "请检查网络连接状态";
        //流量提示
        public static readonly string GSMCDMAHint = "流量提醒";
        public static readonly string GSMCDMA = "您确定使用2G/3G网络下观看和离线影片吗？这将耗费流量，建议您改用WLAN网络，流量产生的费由运营商收取。";
        public static readonly string MsgGSMIn = "当前网速较慢，请检查网络状态以保证流畅的观看！";
        public static readonly string MsgGSMIn2 = "当前网速较慢，请检查网络状态以保证流畅的观看！点击确定退出。";
        public static readonly string WiFi = "请检查网络连接状态";
        public static readonly string ExitAppMsg = "确定退出飞影客户端？";
        public static readonly string ExitAppTitle = "飞影影视";
        public static readonly string AppHint = "提示";
        public static readonly string FeedBackMsgCannotBeEmpty = "请填写反馈信息";
        public static readonly string FeedBackEnd = "反馈成功，感谢您的支持";
        public static readonly string NavigationFailed = "程序错误！";
        public static readonly string PauseService = "暂停服务";
        public static readonly string IpLimited = "IP限制";
        public static readonly string ClearHistoryHint = "清空";
        public static readonly string ClearHistory = "您确定要删除选中的播放记录吗？";
        public static readonly string NoHistory = "暂无播放记录";
        public static readonly string ClearDownloadMsg = "您确定要删除选中的视频吗？";
        /// <summary>
        /// The daily limit is only wording here; the remaining count comes in through {0}, and this
        /// class enforces no limit.
        /// </summary>
        public static readonly string NoFullDownloadsMsg = "每天每台设备只能添加三个离线，您现在\n还能离线{0}个";
        public static readonly string FullDownloadsMsg = "每天每台设备只能添加三个离线，后续版本\n将开放更多权限，敬请期待。";
        public static readonly string NoDiskSpaceMsg = "存储空间不足，请清理一些空间后离线吧！";
        public static readonly string GDownloadsMsg = "您确定使用2G/3G网络观看和离线影片吗？这将耗费流量，流量产生的费用由运营商收取，建议您改用wifi网络。";
        public static readonly string SuccessDownloadMsg = "已成功添加到离线观看列表，完成前请勿关闭\n客户端";
        public static readonly string titleDownloadMsg = "{0}已完成离线";
        /// <summary>
        /// The caps named in this and nearby texts (five concurrent tasks, 200, 20 and 120
        /// characters) are wording only; nothing in this class checks them.
        /// </summary>
        public static readonly string tooManyTask = "最多同时进行5个离线任务，请稍后添加";
        public static readonly string MsgIsMail = "请填写真实有效的邮箱！";
        public static readonly string TooManyMsg = "最多只能输入200个字符";
        public static readonly string TooManychar = "最多只能输入20个字符";
        public static readonly string PhoneNumberError = "请输入正确的手机号";
        public static readonly string MsgHistoryDesc = "[手机]已看完";
        public static readonly string MsgLessOneMinuters = "[手机]观看时间小于1分钟";
        /// <summary>
        /// {0} takes a minute count; MsgHourTime takes hours in {0} and leftover minutes in {1},
        /// and MsgFormatData an episode number in {0} and minutes in {1}.
        /// </summary>
        public static readonly string MsgNormalTime = "[手机]观看至{0}分钟";
        public static readonly string MsgHourTime = "[手机]观看至{0}小时{1}分钟";
        public static readonly string MsgFormatData = "观看至第{0}集\n{1}分钟";

        public static readonly string MsgSkipTrailers = "已经自动为您跳过片头，可在设置中进行修改";
        public static readonly string MsgChangVideoLater = "看一会再换片吧";
        public static readonly string MsgShake = "摇一摇可便捷换片哦";
        public static readonly string MsgSingle = "猜您喜欢的视频";
        public static readonly string MsgMulti = "为您加载下一集";
        public static readonly string MsgNoList = "还没有猜到你喜欢什么，让飞影再想想吧";
        public static readonly string MsgGetListError = "获取影片失败，请稍后重试";

        public static readonly string AppName = "飞影影视";
        /// <summary>
        /// The share texts take the title in {0}; FXWeiBo wraps it in # marks, the other two in
        /// Chinese title brackets, and FXEmail appends a second value through {1}.
        /// </summary>
        public static readonly string FXWeiBo = "我在飞影影视Windows Phone客户端看了#{0}#，感觉还不错，推荐大家都来看！@飞影影视移动端 ";
        public static readonly string FXMessage = "我在飞影影视Windows Phone客户端看了《{0}》，感觉还不错，推荐你也来看看！";
        public static readonly string FXEmail = "我在飞影影视Windows Phone客户端看了《{0}》，感觉还不错，推荐你也来看看！{1}";
        public static readonly string TooManyMsgForShare = "最多只能输入120个字符";

        public static readonly string NoSearchResultMessage = "暂无搜索结果。以下内容很火，看看有没有你喜欢的。";
        public static readonly string SearchResultMessage = "共有{0}个搜索结果";

        /// <summary>
        /// Static initializers run once, in textual order, when the class is first initialized, so
        /// month and day are set before buildNumber reads them and all three reflect the clock at
        /// that moment, not at later reads.
        /// </summary>
        private static string month = (DateTime.Now.Month >= 10 ? DateTime.Now.Month.ToString() : "0" + DateTime.Now.Month);
        /// <summary>
        /// Values below 10 get a leading "0", so day 5 becomes "05" and the text is always two
        /// digits.
        /// </summary>
        private static string day = (DateTime.Now.Day >= 10 ? DateTime.Now.Day.ToString() : "0" + DateTime.Now.Day);
        /// <summary>
        /// Concatenates the year, the two-digit month, the two-digit day and the suffix "01"; month
        /// 7 and day 5 give the year followed by "070501".
        /// </summary>
        private static string buildNumber = DateTime.Now.Year.ToString() + month + day+"01";
        public static readonly string AppBuildInfo = "飞影影视客户端WindowsPhone版V2.1（Build 2012060101）";
        public static readonly string IKnowButton = "知道了";
        public static readonly string NoNotifyButton = "不再提醒";
        public static readonly string MsgCurrentVersion = "当前是最新的版本：";
        public static readonly string MsgLatestVersionHint = "版本更新";
        public static readonly string MsgLatestVersion = "检测到更新的版本，升级之后悦享更多高清影片";
        public static readonly string CateName = "同步剧场";
        public static readonly string BackgroundAgentDes = "飞影影视后台程序会定期向您推荐热门视频内容，还能便捷知晓电视剧、动漫的更新状态，悦享高清视频";
    }
}
