using CyroRex.mPOS.Core.Models;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Threading.Tasks;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels.Close.Models
{
    /// <summary>
    /// The active payment types, loaded once and kept up to date from change notifications.
    /// </summary>
    internal interface IPaymentTypeNotificationAwareCollection : INotifyCollectionChanged, IDisposable
    {
        IReadOnlyCollection<PaymentType> GetItems();

        ICollectionView CreateDefaultView();

        Task EnsureDataLoaded();

        bool TryGetByCategory(PaymentTypeCategory category, out PaymentType paymentType);
    }
}
