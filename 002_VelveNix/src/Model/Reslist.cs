/*
 * Bindable model with two integer and two string properties. Every setter stores the value and
 * then raises NotifyPropertyChanged with its own property name, without comparing to the old
 * value. There is no explicit constructor, so a new instance starts with both integers at 0 and
 * both strings null until set.
 */
using System;
using VelveNix.Library.Helper;

namespace VelveNix.Model
{
    public class Reslist:PropertyChangeBase
    {
        private int _res_sort;
        public int Res_sort
        {
            set
            {
                _res_sort = value;
                NotifyPropertyChanged("Res_sort");
            }
            get
            {
                return _res_sort;
            }
        }
        private string _type;
        public string Type
        {
            set
            {
                _type = value;
                NotifyPropertyChanged("Type");
            }
            get
            {
                return _type;
            }
        }
        private string _value;
        public string Value
        {
            set
            {
                _value = value;
                NotifyPropertyChanged("Value");
            }
            get
            {
                return _value;
            }
        }

        private int _res_type;
        public int Res_type
        {
            set
            {
                _res_type = value;
                NotifyPropertyChanged("Res_type");
            }
            get
            {
                return _res_type;
            }
        }
    }
}
