/*
 * Adds Confirm to message box contexts; it passes the chosen result straight to the context's
 * Callback.
 */
using CyroRex.Portos.POS.Infrastructure.Services;

namespace CyroRex.Portos.POS.Modules.InteractionModule.ViewModels
{
    public static class IMessageBoxContextExtensions
    {
        internal static void Confirm(this IMessageBoxContext self, MessageBoxResult result)
        {
            self.Callback(result);
        }
    }
}
