/*
 * Gives lists of payment view models their own type, adding no members.
 */
using CyroRex.mPOS.Core.Models;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels
{
    internal sealed class TicketPaymentViewModelList : DomainObjectList<TicketPaymentViewModel>
    {
    }
}
