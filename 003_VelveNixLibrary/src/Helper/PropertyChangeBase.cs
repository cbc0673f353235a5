/*
 * Raises INotifyPropertyChanged events for derived classes, which pass the changed property's name
 * to NotifyPropertyChanged.
 */
using System.Net.NetworkInformation;
using System.ComponentModel;

namespace VelveNix.Library.Helper
{
    public class PropertyChangeBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            // Skips raising the event when nothing is subscribed.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
