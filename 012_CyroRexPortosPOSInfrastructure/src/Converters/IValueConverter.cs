/*
 * Culture-aware two-way converter contract, separate from WPF's, with a can-convert check for each
 * direction.
 */
using System.Globalization;

namespace CyroRex.Portos.POS.Infrastructure.Converters
{
    public interface IValueConverter
    {
        bool CanConvert(object value, CultureInfo culture);
        object Convert(object value, CultureInfo culture);

        bool CanConvertBack(object value, CultureInfo culture);
        object ConvertBack(object value, CultureInfo culture);
    }
}
