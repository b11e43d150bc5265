/*
 * Declares the picker for the employee a ticket is closed as. It offers a bindable view, the
 * selected user with a change event, selection by user name or by cycling to the next option, the
 * user list, and an async load.
 */
using CyroRex.mPOS.Core.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels.Close.Models
{
    /// <summary>
    /// Picks the employee a ticket is closed as.
    /// </summary>
    internal interface IUserSelector : INotifyPropertyChanged
    {
        event EventHandler<UserProfile> SelectedUserChanged;

        ICollectionView CollectionView { get; }

        UserProfile SelectedUser { get; set; }

        bool TrySelectByUserName(string userName);

        void SelectNextOption();

        IReadOnlyList<UserProfile> GetUsers();

        Task EnsureDataLoaded();
    }
}
