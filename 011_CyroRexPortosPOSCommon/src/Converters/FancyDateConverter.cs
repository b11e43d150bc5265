/*
 * Formats a date relative to today's local date, taking its format strings from a
 * FancyDateConverterSettings passed as the converter parameter. The string.Format call fills the
 * {0} placeholder with the local date.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace CyroRex.Portos.POS.Common.Converters
{
    // Date should be a GMT date
    public class FancyDateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value becomes DateTime's minimum date, which lands in the Past range.
            var dateGMT = (DateTime)(value ?? default(DateTime));
            var localDate = dateGMT.ToLocalTime();
            // Compares calendar days, not elapsed time: yesterday at 23:59 and today at 00:01 are
            // one day apart, giving -1.
            var daysFromToday = (localDate.Date - DateTime.Today).Days;
            var settings = (FancyDateConverterSettings)parameter;

            string formatString;
            switch (daysFromToday)
            {
                case 1: // Tomorrow
                    formatString = settings.Tomorrow;
                    break;
                case 0: // Today
                    formatString = settings.Today;
                    break;
                case -1: // Yesterday
                    formatString = settings.Yesterday;
                    break;
                case -2:
                case -3:
                case -4: // 2-4 days ago
                    formatString = settings.FewDaysAgo;
                    break;
                default:
                    // Five or more days back uses Past; two or more days ahead uses Future.
                    formatString = daysFromToday > 0 ? settings.Future : settings.Past;
                    break;
            }

            // A null format for the matched range yields an empty string, so an unset setting
            // hides dates in that range.
            if (formatString == null)
            {
                return String.Empty;
            }

            return string.Format(culture, formatString, localDate);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert(value, targetType, parameter, culture);
        }

        public static FancyDateConverter Instance { get; } = new FancyDateConverter();
    }
}
