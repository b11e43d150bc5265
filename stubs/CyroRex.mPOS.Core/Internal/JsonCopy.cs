// Stand-in for the product's domain model: the deep copy and model/DTO mapping shared by its types.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CyroRex.mPOS.Core.Internal
{
    internal static class JsonCopy
    {
        private static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            MissingMemberHandling = MissingMemberHandling.Ignore,
        });

        /// <summary>
        /// A copy of the source's data as a new object of the target type, sharing no reference
        /// with the source: properties are matched by name, at every depth.
        /// </summary>
        public static TTarget To<TTarget>(object source)
            where TTarget : class
        {
            return source == null ? null : JToken.FromObject(source, Serializer).ToObject<TTarget>(Serializer);
        }
    }
}
