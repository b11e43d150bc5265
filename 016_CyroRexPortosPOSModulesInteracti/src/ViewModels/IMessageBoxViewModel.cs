using CyroRex.Portos.POS.Infrastructure.Services;

namespace CyroRex.Portos.POS.Modules.InteractionModule.ViewModels
{
    /// <summary>
    /// The view model of the message box; the interaction manager hands it each context.
    /// </summary>
    internal interface IMessageBoxViewModel
    {
        IMessageBoxContext Context { get; set; }
    }
}
