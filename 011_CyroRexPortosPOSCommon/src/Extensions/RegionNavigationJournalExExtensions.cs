/*
 * Helpers that search a RegionNavigationJournalEx History for an entry matching view names and
 * navigate back to it. The Candidate searches try names in the given order and return the first
 * entry whose URI string starts with that name. The FirstCandidate searches return the earliest
 * entry whose whole URI string equals any name. GoBackTo turns the found entry's position into a
 * step count for GoBack, and both GoBack methods return false when nothing matches.
 */
using CyroRex.Portos.POS.Common.Interactions;
using Prism.Regions;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace CyroRex.Portos.POS.Common.Extensions
{
	public static class RegionNavigationJournalExExtensions
	{
		/// <summary>
		/// These two only look up the entry; they never navigate.
		/// </summary>
		public static IRegionNavigationJournalEntry FindCandidateOrDefault(this RegionNavigationJournalEx self, params string[] viewNames) =>
			FindCandidateOrDefault(self.History, viewNames);

		public static IRegionNavigationJournalEntry FindFirstCandidateOrDefault(this RegionNavigationJournalEx self, params string[] viewNames) =>
			FindFirstCandidateOrDefault(self.History, viewNames);

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Maintainability", "CA1062: Sprawdź argumenty dla możliwego braku możliwości odwołania", Justification = "<Oczekujące>")]
		public static bool GoBackToFirstOf(this RegionNavigationJournalEx self, string viewName) => GoBackToFirstOf(self, new[] { viewName });

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Maintainability", "CA1062: Sprawdź argumenty dla możliwego braku możliwości odwołania", Justification = "<Oczekujące>")]
		public static bool GoBackToFirstOf(this RegionNavigationJournalEx self, params string[] viewNames)
		{
			// Name order is priority: with {"A","B"}, an A entry wins even when a B entry comes
			// earlier in History.
			var candidate = FindCandidateOrDefault(self.History, viewNames);
			if (candidate == null) { return false; }

			return GoBackTo(self, candidate);
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Maintainability", "CA1062: Sprawdź argumenty dla możliwego braku możliwości odwołania", Justification = "<Oczekujące>")]
		public static bool GoBackToFirstHistoricalRecordOf(this RegionNavigationJournalEx self, string viewName) => GoBackToFirstHistoricalRecordOf(self, new[] { viewName });

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Maintainability", "CA1062: Sprawdź argumenty dla możliwego braku możliwości odwołania", Justification = "<Oczekujące>")]
		public static bool GoBackToFirstHistoricalRecordOf(this RegionNavigationJournalEx self, params string[] viewNames)
		{
			// Here any name may match and the earliest matching entry in History wins.
			var candidate = FindFirstCandidateOrDefault(self.History, viewNames);
			if (candidate == null) { return false; }

			return GoBackTo(self, candidate);
		}

		private static bool GoBackTo(this RegionNavigationJournalEx self, IRegionNavigationJournalEntry candidate)
		{
			var candidateIndex = self.History.IndexOf(candidate);
			if (candidateIndex != -1)
			{
				// The entry at index 0 is one step back, so an entry at index 2 is reached with
				// GoBack(3).
				var stepsBack = candidateIndex + 1;
				self.GoBack(stepsBack);
				return true;
			}

			return false;
		}

		private static IRegionNavigationJournalEntry FindCandidateOrDefault(ReadOnlyCollection<IRegionNavigationJournalEntry> history, string[] targetNames)
		{
			if (history == null) { throw new ArgumentNullException(nameof(history)); }

			// An empty names array yields null.
			if (targetNames == null) { throw new ArgumentNullException(nameof(targetNames)); }

			IRegionNavigationJournalEntry candidate = null;
			foreach (var targetName in targetNames)
			{
				candidate = FindCandidateOrDefault(history, targetName);
				if (candidate != null) { break; }
			}

			return candidate;
		}

		private static IRegionNavigationJournalEntry FindCandidateOrDefault(ReadOnlyCollection<IRegionNavigationJournalEntry> history, string targetName) =>
			history.FirstOrDefault(i => i.Uri.OriginalString.StartsWith(targetName));

		private static IRegionNavigationJournalEntry FindFirstCandidateOrDefault(ReadOnlyCollection<IRegionNavigationJournalEntry> history, string[] targetNames)
		{
			if (history == null) { throw new ArgumentNullException(nameof(history)); }

			if (targetNames == null) { throw new ArgumentNullException(nameof(targetNames)); }

			// Whole-string, case-sensitive equality, so a URI with a query string or different
			// casing does not match.
			return history.FirstOrDefault(i => targetNames.Contains(i.Uri.OriginalString));
		}
	}
}
