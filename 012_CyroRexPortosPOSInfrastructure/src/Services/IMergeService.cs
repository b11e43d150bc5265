/*
 * Three-way merge that combines local and remote models against a base model.
 */
namespace CyroRex.Portos.POS.Infrastructure.Services
{
    public interface IMergeService<TModel>
    {
        TModel Merge(TModel baseModel, TModel localModel, TModel remoteModel);
    }
}
