/*
 * Shows or collapses a dialog button depending on whether the dialog's button set includes that
 * button's result. MessageBoxResultExtensions.Contains maps each button set to the results it
 * offers. The converter calls it with the bound MessageBoxButton as the value and the
 * MessageBoxResult passed as the converter parameter.
 */
using CyroRex.Portos.POS.Infrastructure.Services;
using System;
using System.Globalization;
using System.Windows.Data;

namespace CyroRex.Portos.POS.Infrastructure.Converters
{
    internal static class MessageBoxResultExtensions
    {
        public static bool Contains(this MessageBoxButton self, MessageBoxResult messageBoxResult)
        {
            bool retval = false;
            // Any value outside the listed cases leaves retval false. For example, OKCancel
            // contains Cancel, but YesNo does not.
            switch (self)
            {
                case MessageBoxButton.OK:
                    retval = (messageBoxResult == MessageBoxResult.OK);
                    break;
                case MessageBoxButton.OKCancel:
                    retval = (messageBoxResult == MessageBoxResult.OK) || (messageBoxResult == MessageBoxResult.Cancel);
                    break;
                case MessageBoxButton.YesNo:
                    retval = (messageBoxResult == MessageBoxResult.Yes) || (messageBoxResult == MessageBoxResult.No);
                    break;
                case MessageBoxButton.YesNoCancel:
                // YesNoAbort shares the YesNoCancel branch, so it reports Yes, No and Cancel as
                // contained.
                case MessageBoxButton.YesNoAbort:
                    retval = (messageBoxResult == MessageBoxResult.Yes) || (messageBoxResult == MessageBoxResult.No) || (messageBoxResult == MessageBoxResult.Cancel);
                    break;
            }

            return retval;
        }
    }

    public sealed class DialogBoxButtonToVisibilityConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value and parameter must be of these two types, or the cast fails; a match gives
            // Visible and anything else gives Collapsed.
            return ((MessageBoxButton)value).Contains((MessageBoxResult)parameter) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
