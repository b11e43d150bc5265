/*
 * Creates ticket view models by resolving ITicketViewModel from the Unity container, with the
 * given Ticket supplied as the constructor parameter named ticket.
 */
using System;
using Unity;
using Unity.Resolution;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels;
using CyroRex.mPOS.Core.Models;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.Factories
{
    internal class TicketViewModelFactory : ITicketViewModelFactory
    {
        private readonly IUnityContainer container;
        public TicketViewModelFactory(IUnityContainer container)
        {
            this.container = container ?? throw new ArgumentNullException(nameof(container));
        }
        public ITicketViewModel Create(Ticket ticket)
        {
            var ticketOverride = new ParameterOverride("ticket", ticket);
            // Resolves through the interface, so ITicketViewModel must be mapped to a concrete
            // type in the container.
            return container.Resolve<ITicketViewModel>(ticketOverride);
        }
    }
}
