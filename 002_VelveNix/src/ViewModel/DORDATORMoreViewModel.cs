/*
 * Backs a page that loads an information block from the server and submits user feedback.
 * OnGetDORDATORMoreInfo keeps the raw XML reply in the application-wide App.DORDATORMoreInfo, so
 * only the first successful call goes to the network and later calls, from any instance, parse the
 * stored document again. OnSubmitFeedBackMessage turns a FeedBackModel into a query string, sends
 * it and shows a message box once the server reports success. FeedTypes supplies the fixed list of
 * feedback categories the user picks from.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using VelveNix.DataService;
using VelveNix.Model;
using VelveNix.Library.Helper;

namespace VelveNix.ViewModel
{
    public class DORDATORMoreViewModel : PropertyChangeBase
    {

        #region Fields
        private MoreInfo _dordatorMoreInfo;
        private FeedBackModel _feedBackInfo;
     
        private ObservableCollection<FeedBackType> _feedTypes;

        #endregion

        #region Property
        /// <summary>
        /// The getter rebuilds the default list whenever the field is null or empty, so it never
        /// returns null or an empty collection; the default holds five types, Id 1 to 5, with only
        /// Id 1 checked, and building it here raises no PropertyChanged.
        /// </summary>
        public ObservableCollection<FeedBackType> FeedTypes
        {
            get 
            {
                if (_feedTypes != null)
                {
                    if (_feedTypes.Count == 0)
                    {
                        _feedTypes = new ObservableCollection<FeedBackType>();

                        _feedTypes.Add(new FeedBackType() { Id = 1, Name = "问题反馈", IsChecked = true });
                        _feedTypes.Add(new FeedBackType() { Id = 2, Name = "改善建议", IsChecked = false });
                        _feedTypes.Add(new FeedBackType() { Id = 3, Name = "内容需求", IsChecked = false });
                        _feedTypes.Add(new FeedBackType() { Id = 4, Name = "新手咨询", IsChecked = false });
                        _feedTypes.Add(new FeedBackType() { Id = 5, Name = "其他", IsChecked = false });
                    }
                }
                else
                {
                    _feedTypes = new ObservableCollection<FeedBackType>();
                    _feedTypes.Add(new FeedBackType() { Id = 1, Name = "问题反馈", IsChecked = true });
                    _feedTypes.Add(new FeedBackType() { Id = 2, Name = "改善建议", IsChecked = false });
                    _feedTypes.Add(new FeedBackType() { Id = 3, Name = "内容需求", IsChecked = false });
                    _feedTypes.Add(new FeedBackType() { Id = 4, Name = "新手咨询", IsChecked = false });
                    _feedTypes.Add(new FeedBackType() { Id = 5, Name = "其他", IsChecked = false });
                }
               
                return _feedTypes; 
                
            }
            set 
            {
                _feedTypes = value;
                NotifyPropertyChanged("FeedTypes");
            }
        }

        /// <summary>
        /// VelveNix更多的信息
        /// </summary>
        public MoreInfo DORDATORMoreInfo
        {
            get { return _dordatorMoreInfo; }

            set
            {
                _dordatorMoreInfo = value;
                NotifyPropertyChanged("DORDATORMoreInfo");
            }
        }

        public FeedBackModel FeedBackInfo
        {
            get { return _feedBackInfo; }

            set
            {
                _feedBackInfo = value;
                NotifyPropertyChanged("FeedBackInfo");
            }
        }
        #endregion


        public void OnGetDORDATORMoreInfo(object param)
        {
            //如果视频的基本信息不为null则直接使用
            if (App.DORDATORMoreInfo == null)
            {
                // The request carries the device id, the application version and a ua value made
                // of the device manufacturer and the device name joined by one space.
                Uri requestUrl = new Uri(UrlHelper.MakeSimpleRequestUrl("iface15", App.CurrentContext.Did) + "&version=" + App.Version + "&ua=" + DeviceInfo.GetDeviceManufacturer() + " " + DeviceInfo.GetDeviceName());


                CommonDataService.GetXmlData(requestUrl, (xDoc, exception) =>
                {
                    // A failed request leaves nothing stored, so the next call asks again.
                    if (exception != null)
                    {
                        return;
                    }
                    // The raw document is stored before parsing, so the cached copy stays even if
                    // parsing it into MoreInfo throws afterwards.
                    App.DORDATORMoreInfo = xDoc;
                    XElement result = XmlDataPraser.GetResultNode(xDoc);
                    this.DORDATORMoreInfo = XmlDataPraser.GetDORDATORMoreInfo(result);
                });
            }
            else //使用保存的
            {
                // Parsing the stored document again gives this instance its own MoreInfo without
                // another request.
                XElement result = XmlDataPraser.GetResultNode(App.DORDATORMoreInfo);
                this.DORDATORMoreInfo = XmlDataPraser.GetDORDATORMoreInfo(result);
            }
        }


        public void OnSubmitFeedBackMessage(object param)
        {
            // Any other argument type, and a model with an empty message, send nothing and raise
            // no error.
            if (param is FeedBackModel)
            {
                FeedBackModel feedBack = param as FeedBackModel;
                if (feedBack.FeedBackMessage.Length > 0)
                {
                    //将中文转换未UTF-8格式
                    string feedBackMessage = Utility.ToUTF8(feedBack.FeedBackMessage);

                    // Fields are appended as name=value pairs joined by '&': for a message "hi"
                    // with FeedType 2 and no email or phone the string is "msg=" plus the
                    // converted message plus "&feedback_type=2".
                    StringBuilder param2 = new StringBuilder();
                    param2.Append("msg=");
                    param2.Append(feedBackMessage);
                    // A FeedType of 0 leaves feedback_type out, just as an empty email or phone
                    // leaves that pair out.
                    if (feedBack.FeedType != 0)
                    {
                        param2.Append("&feedback_type=");
                        param2.Append(feedBack.FeedType.ToString());
                    }
                    if (!string.IsNullOrEmpty(feedBack.Email))
                    {
                        param2.Append("&email=");
                        param2.Append(Utility.ToUTF8(feedBack.Email));
                    }
                    if (!string.IsNullOrEmpty(feedBack.CellPhone))
                    {
                        param2.Append("&phone=");
                        param2.Append(Utility.ToUTF8(feedBack.CellPhone));
                    }

                     string url = UrlHelper.MakeRequestUrl("iface16", param2.ToString(), App.CurrentContext.Did);

                    var requestUrl = new Uri(url);

                    // The message box appears only when the service reports true and no exception;
                    // otherwise the result is dropped without telling the user.
                    InitInfoService.SubmitFeedBackInfo(requestUrl, (feedResult, exception) =>
                    {
                        if (feedResult &&  exception == null )
                        {
                            System.Windows.MessageBox.Show(PromtMessage.FeedBackEnd);
                        }
                    });
                }
            }
        }




    }
}
