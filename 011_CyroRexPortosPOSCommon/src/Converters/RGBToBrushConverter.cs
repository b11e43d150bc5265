/*
 * Turns a hex colour string such as #FF8800 or #F80 into a SolidColorBrush, returning a
 * transparent brush for anything else. Input is first screened by a regex, then parsed by WPF's
 * BrushConverter.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Data;
using System.Windows.Media;

namespace CyroRex.Portos.POS.Common.Converters
{
    public class RGBToBrushConverter : IValueConverter
    {
        /// <summary>
        /// Accepts only # plus exactly three or six hex digits, so alpha forms like #80FF8800 and
        /// named colours such as Red fall back to transparent.
        /// </summary>
        private const string RgbHexPattern = @"^#([A-Fa-f0-9]{6}|[A-Fa-f0-9]{3})$";
        private static readonly BrushConverter brushConverter = new BrushConverter();
        /// <summary>
        /// One instance is returned for every rejected input, so those targets all share it.
        /// </summary>
        private static readonly SolidColorBrush defaultResult = new SolidColorBrush(Colors.Transparent);

        public object Convert(object value,
                              Type targetType,
                              object parameter,
                              CultureInfo culture)
        {
            var rgbHexValue = value?.ToString();
            var result = defaultResult;

            if (!string.IsNullOrEmpty(rgbHexValue) &&
                Regex.IsMatch(rgbHexValue, RgbHexPattern))
            {
                try
                {
                    result = (SolidColorBrush)brushConverter.ConvertFromString(rgbHexValue);
                }
                catch (Exception)
                {
                }
            }

            return result;
        }

        public object ConvertBack(object value,
                                  Type targetType,
                                  object parameter,
                                  CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public static RGBToBrushConverter Instance { get; } = new RGBToBrushConverter();
    }
}
