// Stand-in for the product's CyroRex.mPOS.Core.DTOs: the shape in which the server sends and takes each resource, and its conversion to the model.
using CyroRex.mPOS.Core.Internal;

namespace CyroRex.mPOS.Core.DTOs
{
    /// <summary>
    /// A resource as the server sends it. ToModel and Create copy every field by name, at every
    /// depth, so the model and its DTO never share an object.
    /// </summary>
    public abstract class Dto<TDto, TModel>
        where TDto : Dto<TDto, TModel>
        where TModel : class
    {
        public TModel ToModel() => JsonCopy.To<TModel>(this);

        public static TDto Create(TModel model) => JsonCopy.To<TDto>(model);
    }
}
