/*
 * Declares a picker for a single payment type. It offers a bindable view and the selected type
 * with a change event. Selection can go by type number or take the first entry, each reporting
 * success as a bool, and an async load fills the view.
 */
using CyroRex.mPOS.Core.Models;
using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels.Close.Models
{
    /// <summary>
    /// Picks one payment type.
    /// </summary>
    internal interface IPaymentTypeSelector : INotifyPropertyChanged
    {
        event EventHandler<PaymentType> SelectedPaymentTypeChanged;

        ICollectionView CollectionView { get; }

        PaymentType SelectedPaymentType { get; set; }

        bool TrySelectByPaymentTypeNumber(int paymentTypeNumber);

        bool TrySelectFirst();

        Task EnsureDataLoaded();
    }
}
