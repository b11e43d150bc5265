/*
 * Contract for obtaining a view model object by its name.
 */
namespace CyroRex.Portos.POS.Resolvers
{
    public interface IViewModelResolver
    {
        object Resolve(string viewModelName);
    }
}
