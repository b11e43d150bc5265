// Stand-in for Prism's navigation journal: the entries a region navigated through, to go back to.
using System;
using System.Collections.Generic;

namespace Prism.Regions
{
    public interface IRegionNavigationJournalEntry
    {
        Uri Uri { get; set; }

        NavigationParameters Parameters { get; set; }
    }

    public class RegionNavigationJournalEntry : IRegionNavigationJournalEntry
    {
        public Uri Uri { get; set; }

        public NavigationParameters Parameters { get; set; }
    }

    public interface IRegionNavigationJournal
    {
        bool CanGoBack { get; }

        IRegionNavigationJournalEntry CurrentEntry { get; }

        INavigateAsync NavigationTarget { get; set; }

        void GoBack();

        void RecordNavigation(IRegionNavigationJournalEntry entry);
    }

    public class RegionNavigationJournal : IRegionNavigationJournal
    {
        /// <summary>
        /// The steps back of the navigation the journal itself started, until it is recorded.
        /// </summary>
        private int pendingStepsBack;

        /// <summary>
        /// The entries before the current one, the latest on top.
        /// </summary>
        protected Stack<IRegionNavigationJournalEntry> BackStack { get; } = new Stack<IRegionNavigationJournalEntry>();

        /// <summary>
        /// The entries left by going back, the one left last on top.
        /// </summary>
        protected Stack<IRegionNavigationJournalEntry> ForwardStack { get; } = new Stack<IRegionNavigationJournalEntry>();

        public IRegionNavigationJournalEntry CurrentEntry { get; private set; }

        public INavigateAsync NavigationTarget { get; set; }

        public bool CanGoBack => BackStack.Count > 0;

        public virtual void GoBack()
        {
            if (CanGoBack)
                GoBack(1);
        }

        /// <summary>
        /// Navigates to the entry that many steps back. When the navigation gets there, the
        /// current entry and those passed over move to the forward stack; a failed or refused
        /// navigation changes nothing.
        /// </summary>
        protected void GoBack(int steps)
        {
            if (steps < 1 || steps > BackStack.Count)
                throw new ArgumentOutOfRangeException(nameof(steps));

            var target = BackStack.ToArray()[steps - 1];
            pendingStepsBack = steps;
            NavigationTarget.RequestNavigate(target.Uri, result => pendingStepsBack = 0, target.Parameters);
        }

        /// <summary>
        /// The navigation the journal itself started moves along the journal instead of adding
        /// an entry.
        /// </summary>
        public virtual void RecordNavigation(IRegionNavigationJournalEntry entry)
        {
            if (pendingStepsBack > 0)
            {
                for (var i = 0; i < pendingStepsBack; i++)
                {
                    ForwardStack.Push(CurrentEntry);
                    CurrentEntry = BackStack.Pop();
                }

                pendingStepsBack = 0;
                return;
            }

            if (CurrentEntry != null)
                BackStack.Push(CurrentEntry);

            CurrentEntry = entry;
            ForwardStack.Clear();
        }
    }
}
