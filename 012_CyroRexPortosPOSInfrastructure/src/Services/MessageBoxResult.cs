/*
 * Answers of a message box. None is the default zero value.
 */
namespace CyroRex.Portos.POS.Infrastructure.Services
{
    public enum MessageBoxResult
    {
        None,
        OK,
        Cancel,
        Yes,
        No,
    }
}
