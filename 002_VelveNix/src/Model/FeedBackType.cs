/*
 * Represents one selectable feedback category for data binding: Id and Name identify it, and
 * IsChecked tracks selection. Each setter stores the value and then raises NotifyPropertyChanged
 * with its own property name, even when the value is unchanged.
 */
using VelveNix.Library.Helper;
using VelveNix.Library;

namespace VelveNix.Model
{
    public class FeedBackType : PropertyChangeBase
    {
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

        private bool _isChecked;
        /// <summary>
        /// IsChecked starts false. Each instance keeps its own flag, and this class does not limit
        /// how many instances are checked at once.
        /// </summary>
        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                _isChecked = value;
                NotifyPropertyChanged("IsChecked");
            }
        }
    }
}
