/*
 * Registers the module's views, view models and services in the Unity container when Prism
 * initializes the module. Initialize runs three passes. Views are registered as object under
 * string names, view models under their interfaces, and then services. Every registration except
 * the file interaction service uses ContainerControlledLifetimeManager, so the container hands out
 * one shared instance for each of those. FileInteractionService keeps Unity's default lifetime and
 * gets a new instance on each resolve.
 */
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Modules.InteractionModule.Services;
using CyroRex.Portos.POS.Modules.InteractionModule.ViewModels;
using CyroRex.Portos.POS.Modules.InteractionModule.Views;
using Prism.Modularity;
using Unity;
using Unity.Lifetime;

namespace CyroRex.Portos.POS.Modules.InteractionModule
{
    public class InteractionModule : IModule
    {
        private readonly IUnityContainer container;

        public InteractionModule(IUnityContainer container)
        {
            this.container = container;
        }

        /// <summary>
        /// Nothing is resolved here, only registered, so the order of the three calls does not
        /// change which types are built later.
        /// </summary>
        public void Initialize()
        {
            RegisterViews();
            RegisterViewModels();
            RegisterServices();
        }

        private void RegisterServices()
        {
            container.RegisterType<IFileInteractionService, FileInteractionService>();
            // Singleton lifetime, so every consumer of IInteractionService shares one
            // InteractionManager.
            container.RegisterType<IInteractionService, InteractionManager>(new ContainerControlledLifetimeManager());
        }

        private void RegisterViews()
        {
            // Registered against object under a name, so each view is resolved by that string, for
            // example Resolve<object>("ToastView"). Each view is one shared instance that is
            // reused on every resolve.
            container.RegisterType<object, ToastView>("ToastView", new ContainerControlledLifetimeManager());
            container.RegisterType<object, ActivityView>("ActivityView", new ContainerControlledLifetimeManager());
            container.RegisterType<object, ProgressActivityView>("ProgressActivityView", new ContainerControlledLifetimeManager());
            container.RegisterType<object, NotificationView>("NotificationView", new ContainerControlledLifetimeManager());
            container.RegisterType<object, ConfirmationView>("ConfirmationView", new ContainerControlledLifetimeManager());
            container.RegisterType<object, MessageBoxView>("MessageBoxView", new ContainerControlledLifetimeManager());
            container.RegisterType<object, SelectionView>("SelectionView", new ContainerControlledLifetimeManager());
        }

        private void RegisterViewModels()
        {
            // Each dialog view model is a singleton, so showing a new dialog reuses the same
            // instance and overwrites its state when a new context is assigned.
            container.RegisterType<INotificationViewModel, NotificationViewModel>(new ContainerControlledLifetimeManager());
            container.RegisterType<IConfirmationViewModel, ConfirmationViewModel>(new ContainerControlledLifetimeManager());
            container.RegisterType<IMessageBoxViewModel, MessageBoxViewModel>(new ContainerControlledLifetimeManager());
            container.RegisterType<ISelectionViewModel, SelectionViewModel>(new ContainerControlledLifetimeManager());
        }
    }
}
