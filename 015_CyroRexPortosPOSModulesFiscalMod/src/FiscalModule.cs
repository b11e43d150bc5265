/*
 * Plugs the fiscal features into the POS shell as a Prism module: Initialize registers a
 * cash-transfer dialog view model, four views keyed by their class names, and four home-menu
 * buttons. Each button's command asks the region manager to navigate "MainRegion" to one of those
 * names, so the name used at registration and in the command must match for navigation to find the
 * view. The container, region manager and menu manager arrive through the constructor and are kept
 * for later use.
 */
using Unity;
using Unity.Lifetime;
using CyroRex.Portos.POS.Infrastructure.Models;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Modules.FiscalModule.Resources;
using CyroRex.Portos.POS.Modules.FiscalModule.ViewModels.Dialogs;
using CyroRex.Portos.POS.Modules.FiscalModule.Views;
using Prism.Commands;
using Prism.Modularity;
using Prism.Regions;
using System.Windows.Input;
using KeyBinding = CyroRex.Portos.POS.Infrastructure.Controls.KeyBinding;

namespace CyroRex.Portos.POS.Modules.FiscalModule
{
    public class FiscalModule : IModule
    {
        private readonly IUnityContainer container;
        private readonly IRegionManager regionManager;
        private readonly IMenuManager menuManager;

        public FiscalModule(IUnityContainer container, IMenuManager menuManager, IRegionManager regionManager)
        {
            this.container = container;
            this.regionManager = regionManager;
            this.menuManager = menuManager;
        }

        /// <summary>
        /// Notifies the module that it has be initialized.
        /// </summary>
        public void Initialize()
        {
            // The menu commands capture only the region manager and a view name, so each view is
            // resolved by name later, when its button or shortcut is used.
            RegisterViewModels();
            RegisterViews();
            RegisterModuleButtons();
        }

        /// <summary>
        /// Registers this module's view models.
        /// </summary>
        private void RegisterViewModels()
        {
            // Registered without a lifetime manager, so Unity's default applies and each resolve
            // of the interface creates a new view model.
            container.RegisterType<ICashTransferDialogViewModel, CashTransferDialogViewModel>();
        }

        /// <summary>
        /// Registers this module's views.
        /// </summary>
        private void RegisterViews()
        {
            // Each view is keyed as object under its class name, which is how Prism navigation
            // resolves a target by name; the container-controlled lifetime makes each one a
            // singleton, so returning to a view reuses the same instance and any state it holds.
            container.RegisterType<object, CashTransferListView>(nameof(CashTransferListView), new ContainerControlledLifetimeManager());
            container.RegisterType<object, RecordCopyView>(nameof(RecordCopyView), new ContainerControlledLifetimeManager());
            container.RegisterType<object, SalesReportsView>(nameof(SalesReportsView), new ContainerControlledLifetimeManager());
            container.RegisterType<object, CashCalculationView>(nameof(CashCalculationView), new ContainerControlledLifetimeManager());
        }

        /// <summary>
        /// Registers the module button.
        /// </summary>
        private void RegisterModuleButtons()
        {
            // reports
            menuManager.RegisterMenuItem("HomeMenu", new MenuItemContext(
                FiscalUiMessages.btn_salesReports,
                new DelegateCommand(() => regionManager.RequestNavigate("MainRegion", nameof(SalesReportsView))),
                new[] { new KeyBinding(Key.U, ModifierKeys.Control) })
            {
                // The tooltip text is written separately from the KeyBinding array, so changing a
                // shortcut means updating both; SortHint is 20 here and 40, 50 and 500 on the
                // other buttons.
                SortHint = 20,
                Icon = "icon-calendar",
                Color = "PrimaryButtonBackground",
                ShortcutTooltip = "CTRL + U",
            });

            // cash transfers
            menuManager.RegisterMenuItem("HomeMenu", new MenuItemContext(
                FiscalUiMessages.btn_cashTransfers,
                new DelegateCommand(() => regionManager.RequestNavigate("MainRegion", nameof(CashTransferListView))),
                new[]
                {
                    new KeyBinding(Key.V, ModifierKeys.Control),
                    new KeyBinding(Key.H, ModifierKeys.Control),
                })
            {
                // Two shortcuts, Ctrl+V and Ctrl+H, run the same navigation command, while the
                // tooltip names only the first.
                SortHint = 40,
                Icon = "icon-drawer",
                Color = "PrimaryButtonBackground",
                ShortcutTooltip = "CTRL + V",
            });

            // record copy
            menuManager.RegisterMenuItem("HomeMenu", new MenuItemContext(
                FiscalUiMessages.btn_recordCopy,
                new DelegateCommand(() => regionManager.RequestNavigate("MainRegion", nameof(RecordCopyView))),
                new[] { new KeyBinding(Key.K, ModifierKeys.Control) })
            {
                SortHint = 50,
                Icon = "icon-printer",
                Color = "PrimaryButtonBackground",
                ShortcutTooltip = "CTRL + K",
            });

            // cash calculation
            menuManager.RegisterMenuItem("HomeMenu", new MenuItemContext(
                FiscalUiMessages.btn_cashCalculation,
                new DelegateCommand(() => regionManager.RequestNavigate("MainRegion", nameof(CashCalculationView))),
                new[] { new KeyBinding(Key.M, ModifierKeys.Control) })
            {
                SortHint = 500,
                Icon = "icon-calculator",
                Color = "PrimaryButtonBackground",
                ShortcutTooltip = "CTRL + M",
            });
        }
    }
}
