/*
 * Adds a home-menu entry, bound to Ctrl+Z, that navigates the main region to the closed-tickets
 * view and is enabled only for users holding a ticket viewing or modifying role. The command's
 * availability is re-evaluated whenever the signed-in user changes.
 */
using CyroRex.Portos.POS.Infrastructure.Models;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.mPOS.Core;
using CyroRex.Portos.POS.Common.Helpers;
using Prism.Commands;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using KeyBinding = CyroRex.Portos.POS.Infrastructure.Controls.KeyBinding;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.Widgets
{
    public class ClosedTicketsWidget
    {
        private readonly DelegateCommand command;
        private readonly IAuthManager authManager;
        private readonly IRegionManager regionManager;

        public ClosedTicketsWidget(IMenuManager menuManager, IAuthManager authManager, IRegionManager regionManager)
        {
            // menuManager is used only inside this constructor, so it is checked but not kept.
            if (menuManager == null) throw new ArgumentNullException("menuManager");
            this.authManager = authManager ?? throw new ArgumentNullException(nameof(authManager));
            this.regionManager = regionManager ?? throw new ArgumentNullException(nameof(regionManager));

            command = new DelegateCommand(OnExecute, CanExecute);
            authManager.UserChanged += AuthManager_UserChanged;

            menuManager.RegisterMenuItem("HomeMenu", new MenuItemContext("Uzatvorené účty", command, new List<KeyBinding> {
                new KeyBinding(Key.Z, ModifierKeys.Control)
            })
            {
                SortHint = 15,
                Icon = "icon-clock",
                Color = "PrimaryButtonBackground",
                ShortcutTooltip = "CTRL + Z",
            });
        }

        private void AuthManager_UserChanged(Principal user)
        {
            // CanExecute reads the current user, so the command must be told to re-query when the
            // user changes. That notification is routed through DispatcherHelper.InvokeOnUI.
            DispatcherHelper.InvokeOnUI(command.RaiseCanExecuteChanged);
        }

        private void OnExecute()
        {
            regionManager.RequestNavigate("MainRegion", "ClosedTicketsView");
        }

        private bool CanExecute()
        {
            // The command is enabled when the user has at least one of TicketView or TicketModify.
            return authManager.User.IsInAnyRole(new Roles[] { Roles.TicketView, Roles.TicketModify });
        }
    }
}
