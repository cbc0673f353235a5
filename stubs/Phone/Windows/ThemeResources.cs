// Stand-in for the phone's theme resources: the Phone* keys the XAML names, as plain values of the
// stand-in (the dark theme's colours, the normal font size and family, the text styles by name).
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace System.Windows
{
    internal static class ThemeResources
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>
        {
            { "PhoneAccentBrush", new SolidColorBrush(Color.FromArgb(255, 27, 161, 226)) },
            { "PhoneBackgroundBrush", new SolidColorBrush(Color.FromArgb(255, 0, 0, 0)) },
            { "PhoneChromeBrush", new SolidColorBrush(Color.FromArgb(255, 31, 31, 31)) },
            { "PhoneDisabledBrush", new SolidColorBrush(Color.FromArgb(102, 255, 255, 255)) },
            { "PhoneForegroundBrush", new SolidColorBrush(Color.FromArgb(255, 255, 255, 255)) },
            { "PhoneFontFamilyNormal", "Segoe WP" },
            { "PhoneFontSizeNormal", 20.0 },
            { "PhoneTextLargeStyle", "PhoneTextLargeStyle" },
            { "PhoneTextNormalStyle", "PhoneTextNormalStyle" },
            { "PhoneTextSubtleStyle", "PhoneTextSubtleStyle" },
        };

        internal static object Find(string key)
        {
            object value;
            return values.TryGetValue(key, out value) ? value : null;
        }
    }
}
