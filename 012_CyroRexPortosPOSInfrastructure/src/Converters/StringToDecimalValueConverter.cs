/*
 * Two ValueConverter subclasses convert between text and decimal, both parsing with
 * NumberStyles.Number and the culture they are given. StringToDecimalValueConverter turns text
 * into decimals and formats them back. DecimalToStringValueConverter goes the other way and caches
 * its last parse, so when the base class calls CanConvertBack and then ConvertBack with the same
 * arguments, the string is parsed only once.
 */
using System;
using System.Globalization;

namespace CyroRex.Portos.POS.Infrastructure.Converters
{
    public class StringToDecimalValueConverter : ValueConverter<string, decimal>
    {
        private readonly NumberStyles numberStyle;

        #region Converter Properties

        public static StringToDecimalValueConverter Instance { get; } = new StringToDecimalValueConverter();

        #endregion

        #region Constructors

        public StringToDecimalValueConverter()
        {
            // NumberStyles.Number accepts surrounding whitespace, a leading or trailing sign, a
            // decimal point and group separators, but no currency symbol or exponent. For example,
            // "1,234.5" under en-US parses to 1234.5.
            numberStyle = NumberStyles.Number;
        }

        #endregion

        #region ValueConverter methods

        public override bool CanConvert(string value, CultureInfo culture)
        {
            decimal convertedValue;
            return decimal.TryParse(value, numberStyle, culture, out convertedValue);
        }

        /// <summary>
        /// Unlike CanConvert, this method throws FormatException for a string that does not parse.
        /// </summary>
        public override decimal Convert(string value, CultureInfo culture)
        {
            decimal convertedValue;
            if (!decimal.TryParse(value, numberStyle, culture, out convertedValue))
            {
                throw new FormatException("Invalid format.");
            }

            return convertedValue;
        }

        public override bool CanConvertBack(decimal value, CultureInfo culture)
        {
            // Every decimal can be converted to a string for further edit
            return true;
        }

        public override string ConvertBack(decimal value, CultureInfo culture)
        {
            // Uses the culture's default decimal format, which writes no group separators, so
            // 1234.5 becomes "1234.5" under en-US.
            return value.ToString(culture);
        }

        #endregion
    }

    public class DecimalToStringValueConverter : ValueConverter<decimal, string>
    {
        private NumberStyles NumberStyle { get { return NumberStyles.Number; } }

        #region ValueConverter methods

        public override bool CanConvert(decimal value, CultureInfo culture)
        {
            // Every decimal can be converted to a string for presentation
            return true;
        }

        public override string Convert(decimal value, CultureInfo culture)
        {
            return value.ToString(culture);
        }

        /// <summary>
        /// Cache of the last parsed string and culture, shared by CanConvertBack and ConvertBack;
        /// the culture is compared by reference.
        /// </summary>
        private string lastValue;
        private CultureInfo lastCulture;
        private decimal lastConvertedValue;
        private bool canConvertLastValue;

        public override bool CanConvertBack(string value, CultureInfo culture)
        {
            // Parses only when the string or culture differs from the cached pair; otherwise the
            // stored result is returned.
            if (value != lastValue || culture != lastCulture)
            {
                lastValue = value;
                lastCulture = culture;
                canConvertLastValue = decimal.TryParse(value, this.NumberStyle, culture, out lastConvertedValue);
            }

            return canConvertLastValue;
        }

        public override decimal ConvertBack(string value, CultureInfo culture)
        {
            // On a cache hit the stored value is returned without parsing again, which is the path
            // taken after CanConvertBack was called with the same arguments.
            if (value == lastValue && culture == lastCulture)
            {
                return lastConvertedValue;
            }
            else
            {
                lastValue = value;
                lastCulture = culture;
                canConvertLastValue = decimal.TryParse(value, this.NumberStyle, culture, out lastConvertedValue);

                // On a cache miss, a failed parse is recorded in the cache and then throws.
                if (!canConvertLastValue)
                {
                    throw new FormatException("");
                }
                return lastConvertedValue;
            }
        }


        #endregion
    }
}
