/*
 * Turns a ticket's payment collection into a Material Design icon for XAML bindings. Payments are
 * grouped by payment type number. A single cash type gives the cash icon and a single credit card
 * type gives the card icon. Several types give a multi-box icon, and any other case gives a
 * receipt icon. Null input or input that is not a payment collection returns null, and the
 * conversion is one-way only.
 */
using MaterialDesignThemes.Wpf;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.Models;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels;
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace CyroRex.Portos.POS.Modules.UIModule.Views.ClosedTickets.Converters
{
    internal sealed class TicketPaymentsCollectionToPaymentTypeIconConverter : IValueConverter
    {
        private const int CashPaymentTypeNumber = 1;
        private const int CreditCardPaymentTypeNumber = 2;

        /// <summary>
        /// A shared stateless instance, so bindings can reference it statically instead of creating
        /// new converters.
        /// </summary>
        public static TicketPaymentsCollectionToPaymentTypeIconConverter Instance { get; } =
            new TicketPaymentsCollectionToPaymentTypeIconConverter();

        #region IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            if (!(value is TicketPaymentViewModelCollection payments))
            {
                return null;
            }

            // Each group is one distinct payment type. For example, two cash payments and one card
            // payment make two groups, so the multi-type icon is chosen.
            var uniquePaymentTypes = payments.GroupBy(i => i.PaymentType.Number).ToList();
            var kind = (uniquePaymentTypes.Count) switch
            {
                0 => (PackIconKind?) null,
                1 => uniquePaymentTypes[0].Key switch
                {
                    CashPaymentTypeNumber => (PackIconKind?) PackIconKind.Cash,
                    CreditCardPaymentTypeNumber => (PackIconKind?) PackIconKind.CreditCard,
                    _ => (PackIconKind?) null,
                },
                _ => (PackIconKind?) PackIconKind.Numeric2BoxMultipleOutline,
            };

            // No payments, or a single type that is neither cash nor credit card, end up as null
            // here and show the receipt icon.
            return kind ?? PackIconKind.Receipt;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion IValueConverter
    }
}
