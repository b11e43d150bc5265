/*
 * Unit tests for small shared helpers, each class exercising one helper with no container or host.
 * The command test freezes a token, toggles a predicate and listens for CanExecuteChanged. The
 * lazy tests count factory calls across Reset and across a failing factory. The validator test
 * runs under a temporarily swapped current culture and then restores it. The journal tests wire a
 * recording navigation target to the journal, so that going back is recorded the way the region's
 * navigation service would record it.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using CyroRex.Portos.POS.Common;
using CyroRex.Portos.POS.Common.Commands;
using CyroRex.Portos.POS.Common.Extensions;
using CyroRex.Portos.POS.Common.Interactions;
using CyroRex.Portos.POS.Common.Validators;
using FluentValidation;
using Prism.Regions;
using Xunit;

namespace POS.Tests.Common
{
    public class FreezableDelegateCommandTests
    {
        [Fact]
        public void Runs_only_while_the_token_is_frozen_and_requeries_when_it_changes()
        {
            // A fresh token is not frozen, so the command starts disabled even though its
            // predicate returns true.
            var token = new FreezableToken();
            bool allowed = true;
            // The execute action does nothing; the test watches only CanExecute, which needs both
            // a frozen token and a true predicate.
            var command = new FreezableDelegateCommand(() => { }, () => allowed, token);
            using (var changed = new ManualResetEventSlim())
            {
                // Set from whichever thread raises the event, so the later Wait sees it.
                command.CanExecuteChanged += (s, e) => changed.Set();
                Assert.False(command.CanExecute());
                // The token holds its handlers weakly; the live command's handler stays.
                GC.Collect();
                GC.WaitForPendingFinalizers();

                // Freezing is what must raise CanExecuteChanged on the command.
                token.Freeze();

                // The bounded wait fails the test instead of hanging if the event is never raised.
                Assert.True(changed.Wait(TimeSpan.FromSeconds(30)));
                Assert.True(command.CanExecute());
                // The predicate is still asked after freezing: turning it off disables the command
                // at once, without a new event.
                allowed = false;
                Assert.False(command.CanExecute());
            }
        }
    }

    public class ResettableLazyTests
    {
        [Fact]
        public void Creates_the_value_once_until_reset()
        {
            int calls = 0;
            // The factory returns the running call count, so each value read shows how many times
            // it has run.
            var lazy = new ResettableLazy<int>(() => ++calls);

            Assert.False(lazy.IsValueCreated);
            Assert.Equal(1, lazy.Value);
            Assert.Equal(1, lazy.Value);

            // Reset drops the cached value, so the next read runs the factory again and yields 2.
            lazy.Reset();

            Assert.False(lazy.IsValueCreated);
            Assert.Equal(2, lazy.Value);
        }

        [Fact]
        public void A_failed_factory_leaves_no_value_and_the_next_read_retries()
        {
            bool fail = true;
            // The throw expression lets the same factory fail first and succeed once the flag is
            // cleared.
            var lazy = new ResettableLazy<string>(() => fail ? throw new InvalidOperationException() : "ok");

            Assert.Throws<InvalidOperationException>(() => lazy.Value);
            // A failed factory caches nothing, neither a value nor the exception.
            Assert.False(lazy.IsValueCreated);

            fail = false;
            Assert.Equal("ok", lazy.Value);
        }
    }

    public class DecimalStringPropertyValidatorTests
    {
        private sealed class Amount
        {
            public string Value { get; set; }
        }

        [Theory]
        [InlineData("1 234,50", true)]
        [InlineData("-3", true)]
        [InlineData("1.5", false)]
        [InlineData("abc", false)]
        [InlineData("", false)]
        [InlineData(null, false)]
        public void Accepts_only_amounts_the_current_culture_parses(string text, bool valid)
        {
            var culture = CultureInfo.CurrentCulture;
            // The group separator is set to an ordinary space to match the inline data. The comma
            // stays the decimal separator, so 1 234,50 parses and 1.5 does not.
            CultureInfo.CurrentCulture = new CultureInfo("sk-SK") { NumberFormat = { NumberGroupSeparator = " " } };
            // CurrentCulture belongs to the thread, so it is restored in finally to keep later
            // tests on that thread unaffected.
            try
            {
                var validator = new InlineValidator<Amount>();
                validator.RuleFor(a => a.Value).SetValidator(new DecimalStringPropertyValidator());

                Assert.Equal(valid, validator.Validate(new Amount { Value = text }).IsValid);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }
    }

    public class PluralizeTests
    {
        [Theory]
        [InlineData(1, "1 deň")]
        [InlineData(4, "4 dni")]
        [InlineData(5, "5 dní")]
        [InlineData(0, "0 dní")]
        public void Picks_the_Slovak_form_for_the_count(int count, string expected)
        {
            // Cases: one takes the first form, four the second, and five and zero both take the
            // third.
            Assert.Equal(expected, count.Pluralize("{0} deň", "{0} dni", "{0} dní"));
        }
    }

    public class RegionNavigationJournalExTests
    {
        /// <summary>
        /// Records each navigation in the journal, as the region's navigation service does.
        /// </summary>
        private sealed class NavigationTarget : INavigateAsync
        {
            /// <summary>
            /// Set by Navigate before any request; RequestNavigate writes through it.
            /// </summary>
            public IRegionNavigationJournal Journal { get; set; }

            public Uri Requested { get; private set; }

            public void RequestNavigate(Uri target, Action<NavigationResult> navigationCallback, NavigationParameters navigationParameters)
            {
                // Kept so tests can check which URI, if any, the journal asked for.
                Requested = target;
                Journal.RecordNavigation(new RegionNavigationJournalEntry { Uri = target, Parameters = navigationParameters });
                // Reports success at once, so the callback runs before RequestNavigate returns.
                navigationCallback(new NavigationResult(null, true));
            }
        }

        private static RegionNavigationJournalEx Navigate(NavigationTarget target, params string[] views)
        {
            // Journal and target point at each other, so a navigation the journal asks for comes
            // back to it as a recorded entry.
            var journal = new RegionNavigationJournalEx { NavigationTarget = target };
            target.Journal = journal;
            foreach (var view in views)
            {
                // Each recorded view becomes the current entry and pushes the one before it into
                // history; the last view given ends up current.
                journal.RecordNavigation(new RegionNavigationJournalEntry { Uri = new Uri(view, UriKind.Relative) });
            }

            return journal;
        }

        [Fact]
        public void Going_back_from_a_sale_reaches_the_newest_ticket_list_in_the_history()
        {
            var target = new NavigationTarget();
            var journal = Navigate(target, "LoginView", "TicketsView", "SaleView", "CloseTicketView", "SaleView");

            // History lists the entries behind the current SaleView, newest first, without the
            // current one.
            Assert.Equal(new[] { "CloseTicketView", "SaleView", "TicketsView", "LoginView" },
                journal.History.Select(e => e.Uri.OriginalString));

            // The newest history entry named by either argument wins: TicketsView is found first,
            // and there is no ClosedTicketsView.
            Assert.True(journal.GoBackToFirstHistoricalRecordOf("TicketsView", "ClosedTicketsView"));

            Assert.Equal("TicketsView", target.Requested.OriginalString);
            // After going back, the journal sits on TicketsView, with LoginView behind it and the
            // SaleView that followed it ahead.
            Assert.Equal("TicketsView", journal.CurrentEntry.Uri.OriginalString);
            Assert.Equal("LoginView", journal.PreviousEntry.Uri.OriginalString);
            Assert.Equal("SaleView", journal.NextEntry.Uri.OriginalString);
        }

        [Fact]
        public void Historical_records_match_whole_names_and_first_of_matches_a_prefix()
        {
            var target = new NavigationTarget();
            var journal = Navigate(target, "LoginView", "SaleView?ticketId=1", "HomeView");

            // A historical record must match the whole name, and SaleView?ticketId=1 does not, so
            // nothing is requested.
            Assert.False(journal.GoBackToFirstHistoricalRecordOf("SaleView"));
            Assert.Null(target.Requested);
            // GoBackToFirstOf matches by prefix and lands on the entry with its query intact.
            Assert.True(journal.GoBackToFirstOf("SaleView"));
            Assert.Equal("SaleView?ticketId=1", journal.CurrentEntry.Uri.OriginalString);
        }
    }
}
