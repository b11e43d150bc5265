/*
 * Home-screen view model that puts a "Menu" entry (F1 or Ctrl+M) into the "OpenedTicketsMenu" menu
 * group and lets the user go back through region navigation history. It is exported as one shared
 * instance that is registered manually. When the view is navigated to, it takes the region's
 * navigation journal, subscribes to user changes and re-evaluates its commands. When the view is
 * navigated away from, it drops that subscription. The back command is enabled only while the
 * journal reports that going back is possible.
 */
using System;
using System.ComponentModel.Composition;
using CyroRex.Portos.POS.Common.Composition;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using CyroRex.Portos.POS.Infrastructure.ViewModels;
using System.Collections.Generic;
using CyroRex.Portos.POS.Infrastructure.Models;
using CyroRex.Portos.POS.Common.Helpers;
using CyroRex.Portos.POS.Infrastructure.Services;
using System.Windows.Input;
using CyroRex.Common.Extensions;
using KeyBinding = CyroRex.Portos.POS.Infrastructure.Controls.KeyBinding;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels
{
    [ExportViewModel(nameof(HomeViewModel))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    [PartRegistrationPolicy(RegistrationPolicy.Manual)]
    class HomeViewModel
        : ViewModelBase, IAsyncNavigationAware
    {
        /// <summary>
        /// Null until the first NavigateTo assigns the region's journal through the
        /// NavigationJournal property.
        /// </summary>
        private IRegionNavigationJournal navigationJournal;
        private readonly IEventAggregator eventAggregator;
        private readonly IRegionManager regionManager;
        private readonly IAuthManager authManager;
        private readonly IMenuManager menuManager;

        public HomeViewModel(IEventAggregator eventAggregator, IRegionManager regionManager, IAuthManager authManager, IMenuManager menuManager)
        {
            this.eventAggregator = eventAggregator;
            this.regionManager = regionManager;
            this.authManager = authManager;
            this.menuManager = menuManager;

            // The CanGoBack predicate reads the journal, so this command must be refreshed
            // whenever the journal or the user changes.
            GoBackCommand = new DelegateCommand(GoBack, CanGoBack);
            MenuWidgetCommand = new DelegateCommand(NavigateToMenu);

            // Must run after MenuWidgetCommand is assigned, because the menu item captures the
            // command instance at registration time.
            RegisterMenuButtons();
        }

        public DelegateCommand MenuWidgetCommand { get; private set; }
        public DelegateCommand GoBackCommand { get; private set; }

        /// <summary>
        /// The setter does nothing when the same journal is assigned again, so GoBackCommand is
        /// re-evaluated only on a real change.
        /// </summary>
        private IRegionNavigationJournal NavigationJournal
        {
            get => navigationJournal;
            set
            {
                if (value != navigationJournal)
                {
                    var old = navigationJournal;
                    navigationJournal = value;
                    OnNavigationJournalChanged(old, value);
                }
            }
        }

        private void RegisterMenuButtons()
        {
            menuManager.RegisterMenuItem(
                "OpenedTicketsMenu",
                new MenuItemContext(
                    "Menu",
                    MenuWidgetCommand,
                    new List<KeyBinding>
                    {
                        new KeyBinding(Key.F1, ModifierKeys.None),
                        new KeyBinding(Key.M, ModifierKeys.Control)
                    }
                )
                {
                    SortHint = 10,
                    Icon = "IconMore",
                    Color = "PrimaryButtonBackground",
                    ShortcutTooltip = $"F1",
                }
            );
        }

        private void NavigateToMenu()
        {
            // Requests the "HomeView" view in "MainRegion"; because IsNavigationTarget returns
            // true, Prism reuses the existing view instead of creating a new one.
            regionManager.RequestNavigate(
                "MainRegion",
                "HomeView"
            );
        }

        private void GoBack()
        {
            NavigationJournal.GoBack();
        }

        private bool CanGoBack()
        {
            // Before the first NavigateTo there is no journal, so the check goes through IfNotNull
            // rather than reading CanGoBack directly.
            return NavigationJournal.IfNotNull(nav => nav.CanGoBack);
        }

        private void authManager_UserContextChanged(Principal user)
        {
            // Moves the command refresh onto the UI thread, so the CanExecuteChanged notifications
            // reach the bound controls on the dispatcher thread.
            DispatcherHelper.InvokeOnUI(() =>
            {
                OnUserContextChanged(user);
            });
        }

        private void OnNavigationJournalChanged(IRegionNavigationJournal oldValue, IRegionNavigationJournal value)
        {
            GoBackCommand.RaiseCanExecuteChanged();
        }

        private void OnUserContextChanged(Principal principal)
        {
            GoBackCommand.RaiseCanExecuteChanged();
            MenuWidgetCommand.RaiseCanExecuteChanged();
        }

        #region IAsyncNavigationAware

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void NavigateTo(NavigationContext navigationContext, Action continuationCallback)
        {
            NavigationJournal = navigationContext.NavigationService.Journal;
            // The subscription lasts only while this view is active; NavigateFrom removes it.
            authManager.UserChanged += authManager_UserContextChanged;

            // Applies the current user at once, since the event reports only later changes.
            OnUserContextChanged(authManager.User);

            // Tells Prism that navigation to this view has finished.
            continuationCallback();
        }

        public void NavigateFrom(NavigationContext navigationContext, Action continuationCallback)
        {
            authManager.UserChanged -= authManager_UserContextChanged;
            continuationCallback();
        }

        #endregion IAsyncNavigationAware
    }
}
