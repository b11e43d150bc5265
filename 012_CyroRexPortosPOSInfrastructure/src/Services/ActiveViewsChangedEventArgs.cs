/*
 * Holds the data for a change in one region's active views. It carries the region, the
 * collection-change action, and the views that were added and removed.
 */
namespace CyroRex.Portos.POS.Infrastructure.Services
{
    using System;
    using System.Collections;
    using System.Collections.Specialized;
    using Prism.Regions;

    /// <summary>
    /// A change of the active views of one region.
    /// </summary>
    public sealed class ActiveViewsChangedEventArgs : EventArgs
    {
        public ActiveViewsChangedEventArgs(IRegion region, NotifyCollectionChangedAction action, IList newItems, IList oldItems)
        {
            Region = region;
            Action = action;
            NewItems = newItems;
            OldItems = oldItems;
        }

        public IRegion Region { get; }

        public NotifyCollectionChangedAction Action { get; }

        /// <summary>
        /// NewItems and OldItems are stored as passed and are never checked for null.
        /// </summary>
        public IList NewItems { get; }

        public IList OldItems { get; }
    }
}
