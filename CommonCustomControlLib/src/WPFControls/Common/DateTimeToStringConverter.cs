/*
 * Formats a DateTime for a WPF binding and parses the text back. Convert returns an empty string
 * for null, the pattern of two-digit year, month, day and 24-hour time for a DateTime, and the
 * marker "UNSET" for anything else. ConvertBack returns the current time for null, non-string or
 * "UNSET" input.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace CommonCustomControlLib.WPFControls.Common
{
    public class DateTimeToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
                              CultureInfo culture)
        {
            if (value == null)
            {
                return string.Empty;
            }

            // Marker for input that is not a DateTime, which ConvertBack maps back to the current
            // time.
            string convertedValue = "UNSET";

            if (value is DateTime)
            {
                convertedValue = ((DateTime)value).ToString("yy-MM-dd HH:mm:ss");
            }

            return convertedValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
                                  CultureInfo culture)
        {
            DateTime convertedValue = DateTime.Now;

            if (value != null && value is string)
            {
                string convertedValueAsString = (string)value;
                if (convertedValueAsString != "UNSET")
                {
                    DateTime exactValue;
                    if (DateTime.TryParseExact(convertedValueAsString, "yy-MM-dd HH:mm:ss",
                                               CultureInfo.CurrentCulture, DateTimeStyles.None,
                                               out exactValue))
                    {
                        convertedValue = exactValue;
                    }
                    else
                    {
                        // Reached when the text does not match the exact pattern; DateTime.Parse
                        // throws FormatException on text it cannot read.
                        convertedValue = DateTime.Parse(convertedValueAsString);
                    }
                }
            }

            return convertedValue;
        }
    }
}
