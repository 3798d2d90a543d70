/*
 * Formats an int millisecond count as whole minutes followed by one apostrophe, adding seconds
 * with two apostrophes only when they are nonzero; any other input gives an empty string, and
 * converting back throws.
 */
using System;
using System.Windows.Data;

namespace MediaIntegration.Converters
{
    public class MsToStringTimeConverter : IValueConverter
    {
        public object Convert(object? value, Type target_type, object? parameter, System.Globalization.CultureInfo culture)
        {
            if (value is not int ms)
                return "";

            var ts = TimeSpan.FromMilliseconds(ms);
            // For example, 95000 ms gives 1'35''.
            var text = $"{(int)ts.TotalMinutes}'";

            if (ts.Seconds != 0)
                text += $"{ts.Seconds}''";

            return text;
        }

        public object ConvertBack(object? value, Type target_type, object? parameter, System.Globalization.CultureInfo culture) =>
            throw new NotSupportedException();
    }
}
