/*
 * Tests how the daily sales report range picker chooses reports for each range flag, and how the
 * shared menu manager hands registered items to menus that join by name. The report test feeds
 * unordered reports and a reference date to SetData, then sets one flag after another. Each flag
 * replaces the prior selection. The menu test uses a recording menu because the program's menus
 * are WPF controls.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using CyroRex.mPOS.Core.Models;
using CyroRex.Portos.POS.Infrastructure.Controls.Filters;
using CyroRex.Portos.POS.Infrastructure.Models;
using CyroRex.Portos.POS.Infrastructure.Services;
using Xunit;

namespace POS.Tests.Infrastructure
{
    public class InfrastructureTests
    {
        /// <summary>
        /// A report counts as closed only when a close date is given; the close date lives in its
        /// fiscal info.
        /// </summary>
        private static DailySalesReport Report(uint number, DateTime openDate, DateTime? closeDate = null)
        {
            return new DailySalesReport
            {
                Number = number,
                OpenDate = openDate,
                IsClosed = closeDate.HasValue,
                FiscalInfo = closeDate.HasValue ? new DailySalesReportFiscalInfo { CloseDate = closeDate.Value } : null
            };
        }

        [Fact]
        public void DailySalesReportRangesAreTheCurrentAndPreviousReportAndMonth()
        {
            var viewModel = new DsrRangeSelectViewModel();
            // The reports are given out of number order, and report 5 is still open. The second
            // argument is the date the ranges are measured from.
            viewModel.SetData(new[]
            {
                Report(1, new DateTime(2026, 1, 30), new DateTime(2026, 1, 31)),
                Report(3, new DateTime(2026, 2, 27), new DateTime(2026, 2, 28)),
                Report(2, new DateTime(2026, 2, 1), new DateTime(2026, 2, 1, 22, 0, 0)),
                Report(4, new DateTime(2026, 3, 1), new DateTime(2026, 3, 2)),
                Report(5, new DateTime(2026, 3, 9)),
            }, new DateTime(2026, 3, 10));

            uint[] Selected() => viewModel.SelectedDailySalesReports.Select(r => r.Number).ToArray();

            viewModel.ResetSelection();
            // ResetSelection picks the current, open report.
            Assert.Equal(new uint[] { 5 }, Selected());
            viewModel.IsPreviousDailySalesReportSelected = true;
            // The previous report is the newest closed one, 4.
            Assert.Equal(new uint[] { 4 }, Selected());
            viewModel.IsCurrentMonthSelected = true;
            // Only report 4 closed in the reference month; the open report 5 is not included.
            Assert.Equal(new uint[] { 4 }, Selected());
            viewModel.IsPreviousMonthSelected = true;
            // Reports 3 and 2 closed in the month before; report 1 is older still. The earlier
            // selection of 4 is dropped.
            Assert.Equal(new uint[] { 3, 2 }, Selected());
        }

        /// <summary>
        /// A menu as the manager sees it; the program's menus are WPF controls.
        /// </summary>
        private sealed class RecordingMenu : IMenu
        {
            public RecordingMenu(string name) => Name = name;

            public event NotifyCollectionChangedEventHandler ItemsChanged;

            public List<MenuItemContext> Added { get; } = new List<MenuItemContext>();

            public IEnumerable<IMenuItem> Items => Enumerable.Empty<IMenuItem>();

            public string Name { get; }

            /// <summary>
            /// Records the context and raises a Reset change; it returns null, so these tests never
            /// use the returned item.
            /// </summary>
            public IMenuItem AddItem(MenuItemContext menuItemContext)
            {
                Added.Add(menuItemContext);
                ItemsChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                return null;
            }

            public void RemoveItem(IMenuItem item)
            {
            }
        }

        [Fact]
        public void MenuGetsTheItemsRegisteredBeforeAndAfterItJoins()
        {
            // The manager is one shared instance, so a unique menu name keeps this test apart from
            // any other.
            var menuName = "HomeMenu" + Guid.NewGuid().ToString("N");
            var before = new MenuItemContext("Reports", null);
            var after = new MenuItemContext("Transfers", null);

            // Registered while no menu of that name exists, so the manager must hold the item
            // until a menu joins.
            MenuManager.Instance.RegisterMenuItem(menuName, before);
            var menu = new RecordingMenu(menuName);
            MenuManager.Instance.Menus.Add(menu);
            MenuManager.Instance.RegisterMenuItem(menuName, after);

            Assert.Same(menu, MenuManager.Instance.Menus[menuName]);
            // Items arrive in registration order: the held-back one when the menu joins, and the
            // later one directly.
            Assert.Equal(new[] { before, after }, menu.Added);

            // A view made again brings a new menu of the same name, which takes the old one's place.
            var recreated = new RecordingMenu(menuName);
            MenuManager.Instance.Menus.Add(recreated);
            // The replacement receives every item registered for the name so far.
            Assert.Equal(new[] { before, after }, recreated.Added);
            Assert.Single(MenuManager.Instance.Menus, m => m.Name == menuName);
        }
    }
}
