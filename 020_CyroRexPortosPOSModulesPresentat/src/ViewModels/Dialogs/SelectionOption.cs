/*
 * Pairs a value of any type with a display description, both fixed at construction.
 */
namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels.Dialogs
{
    internal class SelectionOption<T>
    {
        public SelectionOption(T value, string description)
        {
            this.Value = value;
            this.Description = description;
        }

        public T Value { get; }

        public string Description { get; }
    }
}
