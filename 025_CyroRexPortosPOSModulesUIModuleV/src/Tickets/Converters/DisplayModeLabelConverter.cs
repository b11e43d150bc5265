/*
 * Turns a TicketDisplayMode into the localized label text for that mode, for one-way bindings.
 */
namespace CyroRex.Portos.POS.Modules.UIModule.Views.Tickets.Converters
{
    using MaterialDesignThemes.Wpf;
    using CyroRex.Portos.POS.Infrastructure.Models;
    using CyroRex.Portos.POS.Modules.UIModule.Resources;
    using System;
    using System.Windows.Data;

    internal class DisplayModeLabelConverter : IValueConverter
    {
        /// <summary>
        /// The converter holds no state, so this one instance can serve every binding.
        /// </summary>
        public static DisplayModeLabelConverter Instance { get; } = new DisplayModeLabelConverter();

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null or non-TicketDisplayMode value counts as List, and any mode other than Grid
            // or Map also gets the List label.
            var displayMode = value is TicketDisplayMode ? (TicketDisplayMode)value : TicketDisplayMode.List;
            switch (displayMode) {
                case TicketDisplayMode.Grid:
                    return UiMessages.TicketDisplayMode_Grid;

                case TicketDisplayMode.Map:
                    return UiMessages.TicketDisplayMode_Map;

                default:
                    return UiMessages.TicketDisplayMode_List;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A two-way binding that pushes a value back would throw here.
            throw new NotSupportedException();
        }
    }
}
