// Stand-in for the product's domain model: the base of the models the server stores, found by a string ID and copied whole.
using CyroRex.Data;
using CyroRex.Data.DomainModel;
using CyroRex.mPOS.Core.Internal;

namespace CyroRex.mPOS.Core.Models
{
    public abstract class ModelBase<T> : DomainObject, IModel<string>, IDeepCloneable<T>, IVersionableObject
        where T : ModelBase<T>
    {
        public string Id { get; set; }

        public long Version { get; set; }

        public virtual string GetId() => Id;

        object IModel.GetId() => GetId();

        public long GetVersion() => Version;

        /// <summary>A copy that shares no object with this one.</summary>
        public T DeepClone() => JsonCopy.To<T>(this);

        object IDeepCloneable.DeepClone() => DeepClone();
    }
}
