/*
 * Static holder for a shared StringToDecimalValueConverter, a separate object from
 * StringToDecimalValueConverter.Instance.
 */
namespace CyroRex.Portos.POS.Infrastructure.Converters
{
    public static class ValueConverters
    {
        #region Static public properties

        public static StringToDecimalValueConverter StringToDecimalValueConverter { get; } = new StringToDecimalValueConverter();

        #endregion
    }
}
