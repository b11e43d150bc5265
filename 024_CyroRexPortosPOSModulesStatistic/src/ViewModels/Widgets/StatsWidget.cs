/*
 * Registers a statistics entry in the home menu, bound to Ctrl+S, whose command navigates the main
 * region to the stats view. The command is enabled only for users in the Statistics or Manager
 * role. Whenever the auth manager reports a user change, the widget asks the UI to re-evaluate
 * that check so the button state follows login and logout.
 */
using CyroRex.mPOS.Core;
using CyroRex.Portos.POS.Common.Helpers;
using CyroRex.Portos.POS.Infrastructure.Extensions;
using CyroRex.Portos.POS.Infrastructure.Models;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Modules.StatisticsModule.Resources;
using Prism.Commands;
using Prism.Regions;
using System;
using System.Collections.Generic;
using KeyBinding = CyroRex.Portos.POS.Infrastructure.Controls.KeyBinding;

namespace CyroRex.Portos.POS.Modules.StatisticsModule.ViewModels.Widgets
{
    public class StatsWidget
    {
        private readonly DelegateCommand command;
        private readonly IAuthManager authManager;
        private readonly IRegionManager regionManager;
        
        public StatsWidget(IMenuManager menuManager, IAuthManager authManager, IRegionManager regionManager)
        {
            // The menu manager is used only to register the item during construction and is not
            // stored.
            if (menuManager == null)
            {
                throw new ArgumentNullException(nameof(menuManager));
            }
            this.authManager = authManager ?? throw new ArgumentNullException(nameof(authManager));
            this.regionManager = regionManager ?? throw new ArgumentNullException(nameof(regionManager));

            command = new DelegateCommand(OnExecute, CanExecute);

            authManager.UserChanged += AuthManager_UserChanged;

            // The item is registered under the menu key "HomeMenu" with sort hint 10. The same
            // command serves both the button and the Ctrl+S key binding.
            menuManager.RegisterMenuItem("HomeMenu", new MenuItemContext(StatsUiMessages.btn_statistics, command, new List<KeyBinding> { new KeyBinding(System.Windows.Input.Key.S, System.Windows.Input.ModifierKeys.Control) })
            {
                SortHint = 10,
                Icon = "icon-graph",
		        Color = "PrimaryButtonBackground",
                ShortcutTooltip = "CTRL + S"
            });
        }

        private void AuthManager_UserChanged(CyroRex.Portos.POS.Infrastructure.Services.Principal user)
        {
            // RaiseCanExecuteChanged is sent through DispatcherHelper to the UI thread, so bound
            // controls query CanExecute again after a user change.
            DispatcherHelper.InvokeOnUI(() =>
            {
                command.RaiseCanExecuteChanged();
            });
        }

        private void OnExecute()
        {
            regionManager.RequestNavigate("MainRegion", "StatsView");
        }

        private bool CanExecute()
        {
            // The check reads the current user at call time, so a role change takes effect as soon
            // as CanExecute is queried again.
            return authManager.User.IsInAnyRole(Roles.Statistics, Roles.Manager);
        }
    }
}
