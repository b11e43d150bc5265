// Stand-in for the product's CyroRex.mPOS.Core.Interfaces: the signed-in identity the model reads, and the resources a change names.
using System;
using System.Security.Principal;
using CyroRex.Data;
using CyroRex.mPOS.Core.Models;
using CyroRex.mPOS.Core.Models.Security;

namespace CyroRex.mPOS.Core.Interfaces
{
    /// <summary>The identity of a user signed in at a cash register; Name is the user's full name.</summary>
    public interface IPortosIdentity : IIdentity
    {
        string UserName { get; }

        string DeviceName { get; }
    }

    public static class PortosIdentityExtensions
    {
        public static UserIdentity ToUserIdentity(this IPortosIdentity identity)
        {
            if (identity == null)
                throw new ArgumentNullException(nameof(identity));
            return new UserIdentity(identity.UserName, identity.DeviceName);
        }
    }

    /// <summary>A resource a change names: the resource's name ("tickets"), the model's ID and its version.</summary>
    public class ResourceInfo
    {
        public ResourceInfo(string name, string id, long version)
        {
            Name = name;
            Id = id;
            Version = version;
        }

        public string Name { get; }

        public string Id { get; }

        public long Version { get; }

        public static ResourceInfo Create<TModel>(string resourceName, TModel model)
        {
            if (model == null)
                throw new ArgumentNullException(nameof(model));
            var id = model is IModel<string> m ? m.GetId() : (model as IModel)?.GetId()?.ToString();
            var version = model is IVersionableObject v ? v.GetVersion() : 0L;
            return new ResourceInfo(resourceName, id, version);
        }
    }
}
