/*
 * Copies a count result into a new instance with the same two numbers; since both are read-only
 * values, this is a full copy. A null input throws.
 */
using CyroRex.Data;
using CyroRex.Data.Querying;
using System;
using System.Linq;

namespace CyroRex.Portos.POS.Modules.BusinessLogicModule.Services
{
    internal static class QueryCountResultExtensions
    {
        public static QueryCountResult DeepClone<TModel>(this QueryCountResult self) where TModel : class, IDeepCloneable<TModel>
        {
            if (self == null)
            {
                throw new ArgumentNullException(nameof(self));
            }

            return new QueryCountResult(self.Count, self.TotalCount);
        }
    }
}
