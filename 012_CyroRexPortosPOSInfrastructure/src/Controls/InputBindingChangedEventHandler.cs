/*
 * Event signature that passes the affected input binding in place of event args.
 */
using System.Windows.Input;

namespace CyroRex.Portos.POS.Infrastructure.Controls
{
    public delegate void InputBindingChangedEventHandler(object sender, InputBinding e);
}
