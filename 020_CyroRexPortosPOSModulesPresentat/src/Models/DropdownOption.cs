/*
 * One dropdown entry: display name, optional Material Design icon (null for none) and the value it
 * selects.
 */
using MaterialDesignThemes.Wpf;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.Models
{
    public class DropdownOption<T>
    {
        public string Name { get; set; }

        public PackIconKind? Icon { get; set; }

        public T Value { get; set; }
    }
}
