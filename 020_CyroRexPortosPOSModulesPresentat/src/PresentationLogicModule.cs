/*
 * Registers the module's factories, controllers, view models, dialog view models and services in
 * the Unity container when Prism initializes the module, then builds the widget that adds a menu
 * entry. Initialize runs the registration steps in a fixed order, and the controller and widget
 * steps resolve objects right away, so the types registered before them are already known to the
 * container when those objects are built. Most registrations use
 * ContainerControlledLifetimeManager, which gives one shared instance per container. The ticket
 * view model and the dialog view models are built anew on each resolve.
 */
using Unity;
using Unity.Lifetime;
using CyroRex.Portos.POS.Infrastructure.Controllers;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.Controllers;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.Factories;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.Services;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels.Close.Models;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels.Dialogs;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.Widgets;
using CyroRex.Portos.POS.Infrastructure.Services;
using Prism.Modularity;
using System;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule
{
    public class PresentationLogicModule : IModule
    {
        private readonly IUnityContainer container;

        public PresentationLogicModule(IUnityContainer container)
        {
            // Fails at construction on a null container, because every registration step depends
            // on it.
            this.container = container ?? throw new ArgumentNullException(nameof(container));
        }

        public void Initialize()
        {
            RegisterFactories();
            RegisterControllers();
            RegisterViewModels();
            RegisterDialogViewModels();
            RegisterServices();
            RegisterModuleButtons();
        }

        private void RegisterFactories()
        {
            container.RegisterType<ITicketItemViewModelFactory, TicketItemViewModelFactory>(new ContainerControlledLifetimeManager());
            container.RegisterType<ITicketViewModelFactory, TicketViewModelFactory>(new ContainerControlledLifetimeManager());
            container.RegisterType<ITicketItemPluFactory, TicketItemPluFactory>(new ContainerControlledLifetimeManager());
            container.RegisterType<ITicketViewModelCache, TicketViewModelCache>(new ContainerControlledLifetimeManager());
        }

        private void RegisterControllers()
        {
            // Unity builds the concrete ApplicationController directly, and registering that one
            // instance makes every IApplicationController resolve return the same object rather
            // than a fresh one.
            var applicationController = container.Resolve<ApplicationController>();
            container.RegisterInstance<IApplicationController>(applicationController, new ContainerControlledLifetimeManager());
        }

        private void RegisterViewModels()
        {
            container.RegisterType<IPaymentTypeAmountCollection, PaymentTypeAmountCollection>(new ContainerControlledLifetimeManager());
            container.RegisterType<IPaymentTypeSelector, PaymentTypeSelector>(new ContainerControlledLifetimeManager());
            container.RegisterType<IPaymentTypeNotificationAwareCollection, PaymentTypeNotificationAwareCollection>(new ContainerControlledLifetimeManager());

            container.RegisterType<IFiscalSelector, FiscalSelector>(new ContainerControlledLifetimeManager());
            container.RegisterType<IFiscalNotificationAwareCollection, FiscalNotificationAwareCollection>(new ContainerControlledLifetimeManager());

            container.RegisterType<IUserSelector, UserSelector>(new ContainerControlledLifetimeManager());
            container.RegisterType<IUserNotificationAwareCollection, UserNotificationAwareCollection>(new ContainerControlledLifetimeManager());

            container.RegisterType<ICloseTicketOptionsViewModel, CloseTicketOptionsViewModel>(new ContainerControlledLifetimeManager());
            container.RegisterType<ICloseTicketAmountsViewModel, CloseTicketAmountsViewModel>(new ContainerControlledLifetimeManager());

            // With no lifetime manager, each resolve of ITicketViewModel yields a new
            // TicketViewModel, unlike the shared selectors and collections above.
            container.RegisterType<ITicketViewModel, TicketViewModel>();
        }

        private void RegisterDialogViewModels()
        {
            // Dialog view models are registered against object under a string name, so they are
            // looked up by that name rather than by an interface, and each resolve creates a new
            // instance.
            container.RegisterType<object, SelectTicketDialogViewModel>("SelectTicketDialogViewModel");
            container.RegisterType<object, TicketNameDialogViewModel>("TicketNameDialogViewModel");
            container.RegisterType<object, TicketItemDialogViewModel>("TicketItemDialogViewModel");
            container.RegisterType<object, CreditTicketItemDialogViewModel>("CreditTicketItemDialogViewModel");
            container.RegisterType<object, CustomerCardIdDialogViewModel>("CustomerCardIdDialogViewModel");
            container.RegisterType<object, TicketDiscountDialogViewModel>("TicketDiscountDialogViewModel");
            container.RegisterType<object, MoveTicketItemDialogViewModel>("MoveTicketItemDialogViewModel");
            container.RegisterType<object, SelectTicketDialogViewModel>("SelectEmployeeDialogViewModel");
        }

        private void RegisterServices()
        {
            // These are singletons per container, so every consumer is handed the same service
            // instance.
            container.RegisterType<IRoundingService, RoundingService>(new ContainerControlledLifetimeManager());
            container.RegisterType<ITicketMergeService, TicketMergeService>(new ContainerControlledLifetimeManager());
            container.RegisterType<ITicketMergeResolverFactory, TicketMergeResolverFactory>(new ContainerControlledLifetimeManager());
        }

        private void RegisterModuleButtons()
        {
            // The resolved widget is not stored. Its constructor registers the menu item and
            // subscribes to the auth manager's UserChanged event, and that subscription keeps the
            // widget referenced after this call returns.
            container.Resolve<ClosedTicketsWidget>();
        }
    }
}
