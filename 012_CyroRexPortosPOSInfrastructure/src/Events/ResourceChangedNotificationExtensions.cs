using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CyroRex.Data;

namespace CyroRex.Portos.POS.Infrastructure.Events
{
    public static class ResourceChangedNotificationExtensions
    {
        /// <summary>
        /// The changed resources: those the notification carries, or else each one named in its
        /// ResourceInfo, got by ID through getResource.
        /// </summary>
        public static async Task<IReadOnlyList<TModel>> GetResourcesAsync<TModel>(this ResourceChangedNotification<TModel> self,
            Func<string, CancellationToken, Task<TModel>> getResource, CancellationToken cancellationToken)
            where TModel : class, IModel<string>
        {
            if (self.Resources != null && self.Resources.Count > 0)
            {
                return self.Resources;
            }

            var resources = new List<TModel>();
            foreach (var info in self.ResourceInfo ?? Array.Empty<CyroRex.mPOS.Core.Interfaces.ResourceInfo>())
            {
                resources.Add(await getResource(info.Id, cancellationToken).ConfigureAwait(false));
            }

            return resources;
        }
    }
}
