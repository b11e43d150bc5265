using System.Collections.Generic;
using System.Windows.Input;
using CyroRex.Portos.POS.Infrastructure.Services;

namespace CyroRex.Portos.POS.Infrastructure.Models
{
    /// <summary>
    /// What a menu item is built from: its label, command and shortcuts, plus how it looks and
    /// where it sorts.
    /// </summary>
    public sealed class MenuItemContext
    {
        public MenuItemContext(string title, ICommand command, IEnumerable<IKeyBinding> keyBindings = null)
        {
            Label = title;
            Command = command;
            KeyBindings = keyBindings;
        }

        public string Label { get; set; }

        public ICommand Command { get; set; }

        public IEnumerable<IKeyBinding> KeyBindings { get; set; }

        public string Color { get; set; }

        public string Icon { get; set; }

        public string GroupName { get; set; }

        public int SortHint { get; set; }

        public string ShortcutTooltip { get; set; }
    }
}
