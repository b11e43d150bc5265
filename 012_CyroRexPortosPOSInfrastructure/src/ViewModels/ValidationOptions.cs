/*
 * None is the default zero value, and FirstError is the only other choice.
 */
namespace CyroRex.Portos.POS.Infrastructure.ViewModels
{
    public enum ValidationOptions
    {
        None,
        FirstError,
    }
}
