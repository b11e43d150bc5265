using System.Windows.Input;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels
{
    /// <summary>
    /// The ways the close screen closes a ticket.
    /// </summary>
    internal interface ICloseTicketViewModel
    {
        ICommand SinglePaymentCloseCommand { get; }

        ICommand MultiPaymentsCloseCommand { get; }

        ICommand SingleOrMultiCloseCommand { get; }
    }
}
