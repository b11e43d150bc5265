/*
 * A choice with a label and an optional icon; the generic form adds a typed value, and ToString
 * returns the label.
 */
namespace CyroRex.Portos.POS.Infrastructure.Services
{
    public class SelectionOption : ISelectionOption
    {
        public string Label { get; set; }

        public string IconName { get; set; }

        public override string ToString() => Label;
    }

    public class SelectionOption<T> : SelectionOption, ISelectionOption<T>
    {
        public T Value { get; set; }
    }
}
