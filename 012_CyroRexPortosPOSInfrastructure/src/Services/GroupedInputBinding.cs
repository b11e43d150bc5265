/*
 * Pairs a WPF input binding with a group name.
 */
namespace CyroRex.Portos.POS.Infrastructure.Services
{
    using System.Windows.Input;

    public sealed class GroupedInputBinding : IGroupedInputBinding
    {
        /// <summary>
        /// This convenience constructor wraps the command, key and modifiers in a new KeyBinding
        /// and then delegates to the main constructor.
        /// </summary>
        public GroupedInputBinding(ICommand command, Key key, ModifierKeys modifierKeys, string groupName)
            : this(new KeyBinding(command, key, modifierKeys), groupName)
        {
        }

        public GroupedInputBinding(InputBinding inputBinding, string groupName)
        {
            InputBinding = inputBinding;
            GroupName = groupName;
        }

        public string GroupName { get; }

        public InputBinding InputBinding { get; }
    }
}
