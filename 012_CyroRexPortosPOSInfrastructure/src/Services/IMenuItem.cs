/*
 * A bindable menu entry with a command, key bindings, display data, a group and a sort hint. Label
 * is its only settable property, and changes to it can be observed through both property
 * notifications.
 */
namespace CyroRex.Portos.POS.Infrastructure.Services
{
    using System.ComponentModel;
    using System.Windows.Input;

    public interface IMenuItem : INotifyPropertyChanged, INotifyPropertyChanging
    {
        ICommand Command { get; }

        IKeyBindingCollection KeyBindings { get; }

        string Color { get; }

        string Icon { get; }

        string Label { get; set; }

        string GroupName { get; }

        int SortHint { get; }
    }
}
