/*
 * Prism module that, on Initialize, registers the UI views with the Unity container under string
 * names as type object, and attaches the PLU list and licence toolbar views to named regions. The
 * constructor only stores the container and region manager, and rejects null for either.
 * Registrations that use ContainerControlledLifetimeManager give one shared instance per
 * container, so that view keeps its state across navigations.
 */
using Unity;
using Unity.Lifetime;
using CyroRex.Portos.POS.Modules.UIModule.Views.ClosedTickets;
using CyroRex.Portos.POS.Modules.UIModule.Views.Login;
using Prism.Modularity;
using Prism.Regions;
using System;

namespace CyroRex.Portos.POS.Modules.UIModule
{
    public class UIModule : IModule
    {
        #region Constructors

        public UIModule(IUnityContainer container, IRegionManager regionManager)
        {
            this.container = container ?? throw new ArgumentNullException(nameof(container));
            this.regionManager = regionManager ?? throw new ArgumentNullException(nameof(regionManager));
        }

        #endregion Constructors

        #region Methods

        public void Initialize()
        {
            RegisterViews();
            RegisterWidgets();
        }

        private void RegisterViews()
        {
            // The string name is the key, and a resolution by that name as object returns this
            // view.
            container.RegisterType<object, Views.HomeView>("HomeView", new ContainerControlledLifetimeManager());
            container.RegisterType<object, Views.CustomerDetailView>("CustomerDetailView", new ContainerControlledLifetimeManager());
            // No lifetime manager is given, so each resolution builds a fresh CloseTicketView,
            // unlike the shared views around it.
            container.RegisterType<object, Views.CloseTicketView>("CloseTicketView");
            container.RegisterType<object, Views.SplitView>("SplitView", new ContainerControlledLifetimeManager());

            container.RegisterType<object, Views.SaleView>("SaleView", new ContainerControlledLifetimeManager());
            // Registered by type for view discovery: Prism creates the view and adds it when
            // PluListRegion is created, without a container name.
            regionManager.RegisterViewWithRegion("PluListRegion", typeof(Views.PluListView));

            // Tickets
            container.RegisterType<object, Views.TicketsView>("TicketsView", new ContainerControlledLifetimeManager());
            container.RegisterType<object, ClosedTicketsView>("ClosedTicketsView", new ContainerControlledLifetimeManager());

            // LoginView is transient too, so each login screen starts from a new instance.
            container.RegisterType<object, LoginView>("LoginView");
        }

        private void RegisterWidgets()
        {
            // The licence toolbar appears automatically in BottomLoginWidgetRegion whenever that
            // region is created.
            this.regionManager.RegisterViewWithRegion("BottomLoginWidgetRegion", typeof(Views.LicenceToolbarView));
        }

        #endregion Methods

        #region Fields

        private readonly IUnityContainer container;

        private readonly IRegionManager regionManager;

        #endregion Fields
    }
}
