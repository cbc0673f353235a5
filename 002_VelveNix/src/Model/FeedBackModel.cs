/*
 * Holds a feedback submission's message, feed type, phone number and email as bindable properties.
 * Each setter stores the value and then raises a change notification through PropertyChangeBase
 * under the property's own name, even when the value is unchanged.
 */
using VelveNix.Library.Helper;

namespace VelveNix.Model
{
    public class FeedBackModel : PropertyChangeBase
    {
        #region API MODEL

        private string _feedBackMessage;
        private string _cellPhone;
        private string _email;
        /// <summary>
        /// A plain int; nothing here limits its range.
        /// </summary>
        private int _feedType;

        public int FeedType
        {
            get { return _feedType; }
            set
            {
                _feedType = value;
                NotifyPropertyChanged("FeedType");
            }
        }

        public string FeedBackMessage
        {
            get { return _feedBackMessage; }
            set
            {
                _feedBackMessage = value;
                NotifyPropertyChanged("FeedBackMessage");
            }
        }

        public string CellPhone
        {
            get { return _cellPhone; }
            set
            {
                _cellPhone = value;
                NotifyPropertyChanged("CellPhone");
            }
        }

        public string Email
        {
            get { return _email; }
            set
            {
                _email = value;
                NotifyPropertyChanged("Email");
            }
        }

        #endregion
    }
}
