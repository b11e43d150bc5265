/*
 * Creates ticket item view models through the Unity container, so their other constructor
 * dependencies are injected, with the given TicketItem passed as the constructor parameter named
 * ticketItem.
 */
using System;
using Unity;
using Unity.Resolution;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels;
using CyroRex.mPOS.Core.Models;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.Factories
{
    internal class TicketItemViewModelFactory : ITicketItemViewModelFactory
    {
        private readonly IUnityContainer container;

        public TicketItemViewModelFactory(IUnityContainer container)
        {
            this.container = container ?? throw new ArgumentNullException(nameof(container));
        }

        public ITicketItemViewModel Create(TicketItem ticketItem)
        {
            if (ticketItem is null)
            {
                throw new ArgumentNullException(nameof(ticketItem));
            }

            // The override matches by parameter name; if TicketItemViewModel's constructor
            // parameter were renamed, this value would no longer be supplied.
            var parameterOverride = new ParameterOverride("ticketItem", ticketItem);

            // Resolves the concrete TicketItemViewModel type rather than the interface.
            return container.Resolve<TicketItemViewModel>(parameterOverride);
        }
    }
}
