using CyroRex.Portos.POS.Infrastructure.Services;

namespace CyroRex.Portos.POS.Modules.InteractionModule.ViewModels
{
    /// <summary>
    /// The view model of the notice dialog; the interaction manager hands it each context.
    /// </summary>
    internal interface INotificationViewModel
    {
        INotificationContext Notification { get; set; }
    }
}
