/*
 * Declares the fiscal-printer picker used when closing a ticket. It offers a bindable collection
 * view and a settable selected printer, with changes reported through PropertyChanged and
 * SelectedFiscalChanged. Selection can follow an identity's device settings, a name, or the next
 * option, and an async EnsureDataLoaded loads the list.
 */
using CyroRex.mPOS.Core.Models;
using CyroRex.Portos.POS.Infrastructure.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels.Close.Models
{
    /// <summary>
    /// Picks the fiscal printer a ticket is closed on.
    /// </summary>
    internal interface IFiscalSelector : INotifyPropertyChanged, IDisposable
    {
        event EventHandler<Fiscal> SelectedFiscalChanged;

        ICollectionView CollectionView { get; }

        Fiscal SelectedFiscal { get; set; }

        bool IsEnabled { get; }

        IReadOnlyList<Fiscal> GetFiscals();

        void SelectByIdentityDeviceSettingsOrFirst(Identity identity);

        bool TrySelectByName(string fiscalName);

        void SelectNextOption();

        Task EnsureDataLoaded();
    }
}
