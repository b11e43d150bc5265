/*
 * A Prism module that, when its settings mark it active, registers its settings, voucher service,
 * lookup view model and view as Unity singletons. It then adds a sale-menu button bound to the
 * view model's widget command. The order matters: the settings must be registered before the view
 * model is resolved because its constructor needs them, and the view model must be registered
 * before the menu step resolves it.
 */
using Unity;
using Unity.Lifetime;
using CyroRex.Portos.POS.Infrastructure.Models;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Modules.VoucherModule.Models;
using CyroRex.Portos.POS.Modules.VoucherModule.Services;
using CyroRex.Portos.POS.Modules.VoucherModule.ViewModels;
using CyroRex.Portos.POS.Modules.VoucherModule.Views;
using Prism.Modularity;
using System;

namespace CyroRex.Portos.POS.Modules.VoucherModule
{
    /// <summary>
    /// Prism loads this module only after the module named BusinessLogicModule.
    /// </summary>
    [Module(ModuleName = "Voucher")]
    [ModuleDependency("BusinessLogicModule")]
    public sealed class VoucherModule : PosModule
    {
        #region Fields

        private readonly IUnityContainer container;
        private readonly IMenuManager menuManager;

        #endregion

        #region Constructors

        public VoucherModule(IUnityContainer container, IMenuManager menuManager)
        {
            this.container = container ?? throw new ArgumentNullException(nameof(container));
            this.menuManager = menuManager ?? throw new ArgumentNullException(nameof(menuManager));
        }

        #endregion

        #region Protected methods

        public override void Initialize()
        {
            // Builds the module's settings through the base class's GetSettingsAs with a factory.
            var settings = GetSettingsAs(s => new VoucherModuleSettings(s));

            // An inactive module registers nothing and adds no menu button.
            if (!settings.IsActive)
                return;

            // Registered as an instance so the view model constructor receives this same settings
            // object.
            container.RegisterInstance(settings);

            RegisterServices();
            RegisterViewModels();
            RegisterViews();
            RegisterModuleButtons();
        }

        #endregion

        #region Private methods

        private void RegisterServices()
        {
            // The container keeps one shared voucher service instance.
            container.RegisterType<IVoucherService, VoucherService>(new ContainerControlledLifetimeManager());
        }

        private void RegisterViewModels()
        {
            container.RegisterType<IVoucherLookupViewModel, VoucherLookupViewModel>(new ContainerControlledLifetimeManager());
        }

        private void RegisterViews()
        {
            // Registered as object under the name that the view model's widget action navigates
            // to.
            container.RegisterType<object, VoucherLookupView>(nameof(VoucherLookupView), new ContainerControlledLifetimeManager()); 
        }

        private void RegisterModuleButtons()
        {
            // Resolving here creates the singleton view model right away, so its event
            // subscriptions are active from startup and not only after the view first opens.
            var viewModel = container.Resolve<IVoucherLookupViewModel>();
            var menuItemContext = new MenuItemContext("Poukážka", viewModel.WidgetCommand)
            {
                SortHint = 20,
                Icon = "icon-envelope-letter",
                Color = "PrimaryButtonBackground"
            };
            // The button shares the view model's WidgetCommand, so it is enabled only while an
            // open ticket is tracked.
            menuManager.RegisterMenuItem("SaleMenu", menuItemContext);
        }
        #endregion
    }
}
