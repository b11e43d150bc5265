/*
 * Turns a TicketDisplayMode into the Material Design icon kind shown for it, with the same List
 * fallback as the label converter.
 */
namespace CyroRex.Portos.POS.Modules.UIModule.Views.Tickets.Converters
{
    using MaterialDesignThemes.Wpf;
    using CyroRex.Portos.POS.Infrastructure.Models;
    using System;
    using System.Windows.Data;

    internal class DisplayModeToPackIconConverter : IValueConverter
    {
        /// <summary>
        /// Stateless, so one shared instance serves every binding.
        /// </summary>
        public static DisplayModeToPackIconConverter Instance { get; } = new DisplayModeToPackIconConverter();

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null or other types fall back to List and so give ViewList; Grid gives ViewGrid and
            // Map gives Map.
            var displayMode = value is TicketDisplayMode ? (TicketDisplayMode)value : TicketDisplayMode.List;
            switch (displayMode) {
                case TicketDisplayMode.Grid:
                    return PackIconKind.ViewGrid;

                case TicketDisplayMode.Map:
                    return PackIconKind.Map;

                default:
                    return PackIconKind.ViewList;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only one-way conversion is supported.
            throw new NotSupportedException();
        }
    }
}
