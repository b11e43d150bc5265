using CyroRex.mPOS.Core.Models;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Threading.Tasks;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels.Close.Models
{
    /// <summary>
    /// The fiscal printers, loaded once and kept up to date from change notifications.
    /// </summary>
    internal interface IFiscalNotificationAwareCollection : INotifyCollectionChanged, IDisposable
    {
        IReadOnlyList<Fiscal> GetItems();

        ICollectionView CreateDefaultView();

        Task EnsureDataLoaded();
    }
}
