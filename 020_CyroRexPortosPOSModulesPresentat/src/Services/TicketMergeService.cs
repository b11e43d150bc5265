using Microsoft.Extensions.Logging;
using CyroRex.mPOS.Core.Models;
using CyroRex.mPOS.Core.Models.Deltas;
using CyroRex.Portos.POS.Infrastructure.Extensions;
using CyroRex.Portos.POS.Infrastructure.Services;
using System;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.Services
{
    internal sealed class TicketMergeService : ITicketMergeService
    {
        private readonly ILogger logger;

        public TicketMergeService(ILoggerFactory loggerFactory)
        {
            if (loggerFactory == null)
            {
                throw new ArgumentNullException(nameof(loggerFactory));
            }

            logger = loggerFactory.CreateLogger<TicketMergeService>();
        }

        /// <summary>
        /// Only when the local ticket is older than the remote one is a merged copy built from the
        /// remote version.
        /// </summary>
        public Ticket Merge(Ticket baseModel, Ticket localModel, Ticket remoteModel)
        {
            if (localModel.HasLowerVersionThan(remoteModel))
            {
                // Seems the user is committing based on remote version (already exists)
                // Let's deep clone the remote version and update it with the delta
                var merged = remoteModel.DeepClone();

                var baseVersion = baseModel.GetVersion();
                var remoteVersion = remoteModel.GetVersion();
                // A mismatch is only logged; the merge goes on either way.
                if (remoteVersion + 1 != baseVersion) // should be next version of the base model
                {
                    logger.LogWarning("Merging remote model (v{remoteVersion}) that is not ahead of base model version (v{baseVersion})", remoteVersion, baseVersion);
                }

                // Ticket items
                var itemsDelta = new TicketItemsDelta(
                    baseModel.Items,
                    localModel.Items
                );

                // Only items new in the local ticket relative to base are carried over; changed or
                // removed items are not.
                foreach (var itemDelta in itemsDelta)
                {
                    if (itemDelta.IsNew)
                    {
                        merged.Items.Add(itemDelta.Instance);
                    }
                }

                return merged;
            }

            // A local ticket that is not older is left to the remote model.
            return remoteModel;
        }
    }
}
