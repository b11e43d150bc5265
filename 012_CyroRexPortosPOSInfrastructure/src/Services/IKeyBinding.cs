/*
 * Pairs a WPF Key with a ModifierKeys combination to describe one keyboard shortcut.
 */
namespace CyroRex.Portos.POS.Infrastructure.Services
{
    using System.Windows.Input;

    public interface IKeyBinding
    {
        Key Key { get; }

        ModifierKeys ModifierKeys { get; }
    }
}
