using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace VelveNix.Library.Helper
{
    /// <summary>
    /// Text conversions used across the app, callable as Utility.ToInt32(s) or s.ToInt32().
    /// </summary>
    public static class Utility
    {
        /// <summary>
        /// Whole or fractional text gives its whole part ("1500.7" gives 1500); empty or
        /// unreadable text gives 0.
        /// </summary>
        public static int ToInt32(this string value)
        {
            return (int)ToDouble(value);
        }

        /// <summary>
        /// Reads the number with a point as decimal separator; empty or unreadable text gives 0.
        /// </summary>
        public static double ToDouble(this string value)
        {
            double result;
            if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
            {
                return result;
            }
            return 0;
        }

        /// <summary>
        /// URL-encodes the text as UTF-8 so it can stand in a query string.
        /// </summary>
        public static string ToUTF8(this string value)
        {
            return Uri.EscapeDataString(value ?? string.Empty);
        }

        public static string StreamToString(Stream stream)
        {
            using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
