/*
 * Declares the amounts entered per payment type when closing a ticket. It offers a bindable view
 * of them, their total with a change event, and cash and cashless subtotals. It can also copy
 * amounts into or out of a ticket's payment collection, using a currency label for the payments it
 * writes.
 */
using CyroRex.Portos.POS.Modules.PresentationLogicModule.Models;
using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels.Close.Models
{
    /// <summary>
    /// One amount per payment type; the total is their sum.
    /// </summary>
    internal interface IPaymentTypeAmountCollection : INotifyPropertyChanged
    {
        event EventHandler<decimal> TotalAmountChanged;

        ICollectionView CollectionView { get; }

        decimal TotalAmount { get; }

        Task EnsureDataLoaded();

        void Clear();

        decimal GetTotalCashAmount();

        decimal GetTotalCashlessAmount();

        void BindAmountsTo(TicketPaymentViewModelCollection ticketPayments, string currencyLabel);

        void BindAmountsFrom(TicketPaymentViewModelCollection ticketPayments);
    }
}
