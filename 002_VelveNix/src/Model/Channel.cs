/*
 * Bindable channel model with an id, a name and a pin flag. Each setter stores its value and then
 * calls NotifyPropertyChanged with the property name, even when the value is unchanged; the
 * two-argument constructor sets through these setters, so it raises Id and Name notifications too.
 */
using VelveNix.Library.Helper;

namespace VelveNix.Model
{
    public class Channel:PropertyChangeBase
    {
        private int _id;
        public int Id
        {
            set
            {
                _id = value;
                NotifyPropertyChanged("Id");
            }
            get
            {
                return _id;
            }
        }

        private string _name;
        public string Name
        {
            set
            {
                _name = value;
                NotifyPropertyChanged("Name");
            }
            get
            {
                return _name;
            }
        }

        private bool isChannelpintostart;
        public bool IsChannelpintostart
        {
            set
            {
                isChannelpintostart = value;
                NotifyPropertyChanged("IsChannelpintostart");
            }
            get
            {
                return isChannelpintostart;
            }
        }

        public Channel(int id, string name)
        {
            this.Id = id;
            this.Name = name;
        }

        public Channel()
        { }
    }
}
