using System.Collections.ObjectModel;
using System.Linq;
using Prism.Regions;

namespace CyroRex.Portos.POS.Common.Interactions
{
    /// <summary>
    /// Journal that shows its back history and can go back several steps at once; the program
    /// registers it for IRegionNavigationJournal.
    /// </summary>
    public class RegionNavigationJournalEx : RegionNavigationJournal
    {
        /// <summary>
        /// The entries before the current one, the newest first; the entry at index i is reached
        /// by going back i + 1 steps.
        /// </summary>
        public ReadOnlyCollection<IRegionNavigationJournalEntry> History => BackStack.ToList().AsReadOnly();

        /// <summary>
        /// The entry going back once leads to, or null.
        /// </summary>
        public IRegionNavigationJournalEntry PreviousEntry => BackStack.Count > 0 ? BackStack.Peek() : null;

        /// <summary>
        /// The entry last left by going back, or null.
        /// </summary>
        public IRegionNavigationJournalEntry NextEntry => ForwardStack.Count > 0 ? ForwardStack.Peek() : null;

        public new void GoBack(int steps) => base.GoBack(steps);
    }
}
