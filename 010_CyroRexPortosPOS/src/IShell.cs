/*
 * Contracts for a main shell that can be shown and for its view model's title.
 */
namespace CyroRex.Portos.POS
{
    public interface IShell
    {
        void Show();
    }

    public interface IShellViewModel
    {
        string Title { get; }
    }
}
