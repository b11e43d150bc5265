/*
 * Helpers on ticket and ticket item view models: a Submit overload with no token, and merge
 * operations that work on the items' underlying TicketItem models. IsMergeable delegates to the
 * TicketItem rule. Merge checks that rule again before adding the other item's quantity, so
 * callers may merge without checking first.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.Models;
using CyroRex.Portos.POS.Common.Extensions;
using CyroRex.mPOS.Core.Models;
using CyroRex.Math;
using CyroRex.Collections.Extensions;
using CyroRex.Validation;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.Extensions
{
    internal static class ITicketViewModelExtensions
    {
        public static Task Submit(this ITicketViewModel self)
        {
            // CancellationToken.None means this submit cannot be cancelled.
            return self.Submit(CancellationToken.None);
        }

        public static bool IsMergeable(this ITicketItemViewModel self, ITicketItemViewModel ticketItemViewModel, decimal maxQuantity)
        {
            if (self is null)
            {
                throw new ArgumentNullException(nameof(self));
            }

            if (ticketItemViewModel is null)
            {
                throw new ArgumentNullException(nameof(ticketItemViewModel));
            }

            var underlyingModel = self.GetUnderlyingModel();
            var otherUnderlyingModel = ticketItemViewModel.GetUnderlyingModel();

            // The decision rests only on the underlying models; no view-model state takes part.
            return underlyingModel.IsMergeable(otherUnderlyingModel, maxQuantity);
        }

        public static void Merge(this ITicketItemViewModel self, ITicketItemViewModel ticketItemViewModel, decimal maxQuantity)
        {
            if (self is null)
            {
                throw new ArgumentNullException(nameof(self));
            }

            if (ticketItemViewModel is null)
            {
                throw new ArgumentNullException(nameof(ticketItemViewModel));
            }

            var underlyingModel = self.GetUnderlyingModel();
            var otherUnderlyingModel = ticketItemViewModel.GetUnderlyingModel();

            // The recheck keeps the combined quantity within maxQuantity; a failed check throws
            // and leaves both items unchanged.
            if (!underlyingModel.IsMergeable(otherUnderlyingModel, maxQuantity))
            {
                throw new InvalidOperationException("Cannot merge non-mergeable ticket items");
            }

            // Only this item changes; the other model keeps its quantity. For example, 2 merged
            // with 3 of the same unit gives 5.
            underlyingModel.Quantity += otherUnderlyingModel.Quantity;
        }
    }
}
