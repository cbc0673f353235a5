/*
 * Holds search state for data binding: the current search key, the original search key and the
 * search URI. Each setter stores the value and raises PropertyChanged with its own property name
 * through PropertyChangeBase. Bound views therefore refresh on every assignment, even when the new
 * value equals the old one.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using VelveNix.Library.Helper;

namespace VelveNix.Model
{
    public class SearchModel : PropertyChangeBase
    {
        private string _searchKey;

        public string SearchKey
        {
            get { return _searchKey; }
            set
            {
                _searchKey = value;
                NotifyPropertyChanged("SearchKey");
            }
        }

        private string _orgSearchKey;
        public string OrgSearchKey
        {
            get { return _orgSearchKey; }
            set
            {
                _orgSearchKey = value;
                NotifyPropertyChanged("OrgSearchKey");
            }
        }

        private Uri _searchUri;

        public Uri SearchUri
        {
            get { return _searchUri; }
            set 
            { 
                _searchUri = value;
                NotifyPropertyChanged("SearchUri");
            }
        }
    }
}
