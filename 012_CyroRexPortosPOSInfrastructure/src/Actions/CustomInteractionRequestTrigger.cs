/*
 * Subclasses Prism's interaction request trigger only to make its protected InvokeActions callable
 * from outside as a public method.
 */
using Prism.Interactivity.InteractionRequest;

namespace CyroRex.Portos.POS.Infrastructure.Actions
{
    public sealed class CustomInteractionRequestTrigger : InteractionRequestTrigger
    {
        public new void InvokeActions(object parameter)
        {
            base.InvokeActions(parameter);
        }
    }
}
