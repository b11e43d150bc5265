// Stand-in for the product's CyroRex.mPOS.Core.Models.Deltas: what changed between two versions of a ticket's lines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace CyroRex.mPOS.Core.Models.Deltas
{
    /// <summary>
    /// The changes from the base lines to the local ones: a local line that is not among the base
    /// lines (by Id, or by instance for a line not yet saved) is new; a base line missing from
    /// the local ones is removed.
    /// </summary>
    public class TicketItemsDelta : IEnumerable<TicketItemDelta>
    {
        private readonly List<TicketItemDelta> deltas;

        public TicketItemsDelta(IEnumerable<TicketItem> baseItems, IEnumerable<TicketItem> localItems)
        {
            var baseList = (baseItems ?? throw new ArgumentNullException(nameof(baseItems))).ToList();
            var localList = (localItems ?? throw new ArgumentNullException(nameof(localItems))).ToList();

            bool Same(TicketItem a, TicketItem b) => a.Id.HasValue ? a.Id == b.Id : ReferenceEquals(a, b);

            deltas = localList.Where(l => !baseList.Any(b => Same(l, b))).Select(l => new TicketItemDelta(l, isNew: true, isRemoved: false))
                .Concat(baseList.Where(b => !localList.Any(l => Same(b, l))).Select(b => new TicketItemDelta(b, isNew: false, isRemoved: true)))
                .ToList();
        }

        public IEnumerator<TicketItemDelta> GetEnumerator() => deltas.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class TicketItemDelta
    {
        public TicketItemDelta(TicketItem instance, bool isNew, bool isRemoved)
        {
            Instance = instance;
            IsNew = isNew;
            IsRemoved = isRemoved;
        }

        public TicketItem Instance { get; }

        public bool IsNew { get; }

        public bool IsRemoved { get; }
    }
}
