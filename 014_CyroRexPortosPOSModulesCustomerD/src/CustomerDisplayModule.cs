/*
 * Turns module settings into a running customer display when the POS loads. Initialize reads the
 * settings and stops early if they are inactive. Otherwise it picks the first factory that accepts
 * them, builds the device, registers the settings in the container and resolves
 * CustomerDisplayService with that device injected. The service is kept in a field so that
 * application closing, or Dispose, can release it.
 */
using Unity;
using Unity.Resolution;
using CyroRex.Portos.POS.Infrastructure.Events;
using CyroRex.Portos.POS.Infrastructure.Models;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Modules.CustomerDisplayModule.CustomerDisplays.Epson;
using CyroRex.Portos.POS.Modules.CustomerDisplayModule.Models;
using CyroRex.Portos.POS.Modules.CustomerDisplayModule.Services;
using Prism.Events;
using Prism.Modularity;
using System;
using System.Linq;

namespace CyroRex.Portos.POS.Modules.CustomerDisplayModule
{
    [Module(ModuleName = "CustomerDisplay")]
    [ModuleDependency("BusinessLogicModule")]
    public class CustomerDisplayModule : PosModule
    {
        private CustomerDisplayService customerDisplayService;

        private readonly IUnityContainer unityContainer;
        private readonly IEventAggregator eventAggregator;

        public CustomerDisplayModule(IUnityContainer unityContainer, IEventAggregator eventAggregator)
        {
            this.unityContainer = unityContainer ?? throw new ArgumentNullException(nameof(unityContainer));
            this.eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
        }

        public override void Initialize()
        {
            ICustomerDisplay customerDisplay;
            var settings = GetSettingsAs(s => new CustomerDisplayModuleSettings(s));
            // An inactive module registers nothing and subscribes to nothing, so
            // customerDisplayService stays null; the null-conditional calls in OnAppClosing and
            // Dispose rely on that.
            if (!settings.IsActive)
            {
                return;
            }

            var customerDisplayFactoryOrDefault = GetCustomerDisplayFactoryOrDefault(settings);
            if (customerDisplayFactoryOrDefault == null)
            {
                throw new InvalidOperationException($"Customer display type '{settings.DisplayType}' is not supported.");
            }

            try
            {
                customerDisplay = customerDisplayFactoryOrDefault.Create(settings);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Customer display cannot be initialized.", ex);
            }

            // The settings must be registered before Resolve, because CustomerDisplayService takes
            // them as a constructor parameter; the display itself is not registered and reaches
            // the service only through the override.
            unityContainer.RegisterInstance(settings);

            this.customerDisplayService = this.unityContainer.Resolve<CustomerDisplayService>(new DependencyOverride<ICustomerDisplay>(customerDisplay));

            // Publisher-thread delivery runs the disposal synchronously inside the closing
            // publish, and keeping the reference alive stops the subscription from lapsing when
            // nothing else holds the module.
            eventAggregator
                .GetEvent<ApplicationClosingEvent>()
                .Subscribe(OnAppClosing, ThreadOption.PublisherThread, keepSubscriberReferenceAlive: true);
        }

        private ICustomerDisplayFactory GetCustomerDisplayFactoryOrDefault(CustomerDisplayModuleSettings settings)
        {
            // Candidates are tried in array order and the first whose CanCreate accepts the
            // settings wins, so a new display type is supported by adding its factory here; the
            // result is null when none match.
            return new[]
            {
                EpsonCustomerDisplayFactory.Instance
            }
            .FirstOrDefault(i => i.CanCreate(settings));
        }

        private void OnAppClosing(Prism.Events.EventContext obj)
        {
            this.customerDisplayService?.Dispose();
        }

        public void Dispose()
        {
            this.customerDisplayService?.Dispose();
        }
    }
}
