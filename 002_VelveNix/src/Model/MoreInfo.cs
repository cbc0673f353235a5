using System.Collections.ObjectModel;
using VelveNix.Library.Helper;

namespace VelveNix.Model
{
    /// <summary>
    /// The help page's content: the questions and answers the server's help interface returns.
    /// </summary>
    public class MoreInfo : PropertyChangeBase
    {
        private ObservableCollection<FAQ> _faqs;

        public ObservableCollection<FAQ> FAQs
        {
            get { return _faqs; }
            set
            {
                _faqs = value;
                NotifyPropertyChanged("FAQs");
            }
        }
    }
}
