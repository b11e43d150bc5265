using CyroRex.Portos.POS.Infrastructure.Services;

namespace CyroRex.Portos.POS.Modules.InteractionModule.ViewModels
{
    /// <summary>
    /// The view model of the confirmation dialog; the interaction manager hands it each context.
    /// </summary>
    internal interface IConfirmationViewModel
    {
        IConfirmationContext Confirmation { get; set; }
    }
}
