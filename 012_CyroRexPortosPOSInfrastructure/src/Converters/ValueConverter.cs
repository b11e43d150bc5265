using System;
using System.Globalization;
using System.Windows.Markup;

namespace CyroRex.Portos.POS.Infrastructure.Converters
{
    /// <summary>
    /// Typed base for converters from T to U, exposing both a custom non-WPF interface and the WPF
    /// binding interface.
    /// </summary>
    public abstract class ValueConverter<T, U> : IValueConverter, System.Windows.Data.IValueConverter
    {
        public Type ConvertFromType { get { return typeof(T); } }

        public Type ConvertToType { get { return typeof(U); } }

        #region IValueConverter methods
        public abstract bool CanConvert(T value, CultureInfo culture);

        /// <summary>
        /// Values that are not T, including null for reference types, are reported as not
        /// convertible.
        /// </summary>
        private bool CanConvert(object value, CultureInfo culture)
        {
            return (value is T) ? this.CanConvert((T)value, culture) : false;
        }

        #endregion

        #region IValueConverter methods

        public abstract U Convert(T value, CultureInfo culture);

        #endregion

        #region IValueConverter methods
        public abstract bool CanConvertBack(U value, CultureInfo culture);

        /// <summary>
        /// Values that are not U, including null, are reported as not convertible back.
        /// </summary>
        private bool CanConvertBack(object value, CultureInfo culture)
        {
            return (value is U) ? this.CanConvertBack((U)value, culture) : false;
        }

        #endregion

        #region IValueConverter methods

        public abstract T ConvertBack(U value, CultureInfo culture);

        #endregion

        #region IValueConverter methods

        bool IValueConverter.CanConvert(object value, CultureInfo culture)
        {
            return CanConvert(value, culture);
        }

        object IValueConverter.Convert(object value, CultureInfo culture)
        {
            return Convert((T)value, culture);
        }

        bool IValueConverter.CanConvertBack(object value, CultureInfo culture)
        {
            return CanConvertBack(value, culture);
        }

        object IValueConverter.ConvertBack(object value, CultureInfo culture)
        {
            return ConvertBack((U)value, culture);
        }

        #endregion

        #region Implementation of System.Windows.Data.IValueConverter

        /// <summary>
        /// Converts a value from object type T to object type U. 
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="targetType">
        /// The target type to convert the value to. 
        /// This parameter must equal to <see cref="ConvertToType"/>.
        /// </param>
        /// <param name="parameter">Converter parameter. Parameters are not supported by this converter.</param>
        /// <param name="culture">The culture to use when converting the value.</param>
        /// <returns>
        /// A value converted from type T to type U. If the value of parameter <paramref name="value"/> cannot
        /// be converted, then the value of <paramref name="value"/> is returned.
        /// </returns>
        object System.Windows.Data.IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be exactly T or null: a subclass of T is rejected, and targetType
            // must match U exactly.
            if (parameter != null) throw new ArgumentException("Converter does not support parameter");
            if (value != null && value.GetType() != typeof(T)) throw new ArgumentException("");
            if (targetType != typeof(U)) throw new ArgumentException("");

            // When CanConvert is false the input is returned unchanged rather than
            // DependencyProperty.UnsetValue.
            return this.CanConvert(value, culture) ? this.Convert((T)value, culture) : value;
        }

        /// <summary>
        /// Converts a value from object type U to object type T. 
        /// </summary>
        /// <param name="value">The value to convert back.</param>
        /// <param name="targetType">
        /// The target type to convert the value back to. 
        /// This parameter must equal to <see cref="ConvertFromType"/>.
        /// </param>
        /// <param name="parameter">Converter parameter. Parameters are not supported by this converter.</param>
        /// <param name="culture">The culture to use when converting the value back.</param>
        /// <returns>
        /// A value converted from type U to type T. If the value of parameter <paramref name="value"/> cannot
        /// be converted back, then the value of <paramref name="value"/> is returned.
        /// </returns>
        object System.Windows.Data.IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter != null) throw new ArgumentException("Converter does not support parameter");
            if (value != null && value.GetType() != typeof(U)) throw new ArgumentException("");
            // Rejects any targetType other than exactly T, so a binding to a nullable or object
            // property throws.
            if (targetType != typeof(T)) throw new ArgumentException();

            // Input that cannot be converted back goes out unchanged as the original U value.
            return CanConvertBack(value, culture) ? ConvertBack((U)value, culture) : value;
        }

        #endregion
    }
}
