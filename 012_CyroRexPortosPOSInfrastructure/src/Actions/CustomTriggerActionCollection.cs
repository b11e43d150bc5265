/*
 * Concrete list of trigger actions; InteractionRequestBehavior uses it to store its actions.
 */
using System.Collections.ObjectModel;
using System.Windows.Interactivity;

namespace CyroRex.Portos.POS.Infrastructure.Actions
{
    public sealed class CustomTriggerActionCollection : Collection<TriggerAction>
    {
    }
}
