/*
 * View model that can hand back the model it wraps.
 */
namespace CyroRex.Portos.POS.Infrastructure.ViewModels
{
    public interface IViewModel<TModel>
    {
        TModel GetUnderlyingModel();
    }
}
