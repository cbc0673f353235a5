/*
 * Turns a bool into a Visibility for bindings and back again; a converter parameter of "Collapsed"
 * flips the mapping in both directions.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace VallaVex.WindowsPhone7Unleashed.ValueConverters
{
    /// <summary>
    /// Takes a boolean value and converts it to a visibility type.
    /// </summary>
    public class BooleanToVisibilityConverter : IValueConverter 
    {
        public object Convert(object value, Type targetType, object parameter, 
            System.Globalization.CultureInfo culture)
        {
            string inverted = (string) parameter;

            // A null value is handled like true: Visible normally, Collapsed when inverted.
            if ( value == null || (bool) value )
                return inverted == "Collapsed" ? Visibility.Collapsed : Visibility.Visible;
            else
                return inverted == "Collapsed" ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, 
            System.Globalization.CultureInfo culture)
        {
            string inverted = (string) parameter;

            // The reverse of Convert: Visible or null gives true, or false when inverted, and
            // Collapsed gives the opposite.
            if ( value == null || (Visibility) value == Visibility.Visible )
                return inverted != "Collapsed";
            else
                return inverted == "Collapsed" ;
        }
    }
}
