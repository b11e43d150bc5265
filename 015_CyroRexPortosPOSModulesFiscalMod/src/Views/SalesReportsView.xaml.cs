/*
 * Code-behind for the sales reports view: on load it sets up the toolbar proxy and focus, and a
 * shared chip handler fills the view model's date range with a preset period.
 */
using MaterialDesignThemes.Wpf;
using CyroRex.Common.Extensions;
using CyroRex.Portos.POS.Infrastructure.Extensions;
using CyroRex.Portos.POS.Modules.FiscalModule.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;

namespace CyroRex.Portos.POS.Modules.FiscalModule.Views
{
    public partial class SalesReportsView : UserControl
    {
        /// <summary>
        /// Null when DataContext is unset or of another type, in which case PrefillDateRange does
        /// nothing.
        /// </summary>
        private SalesReportsViewModel ViewModel => DataContext as SalesReportsViewModel;

        public SalesReportsView()
        {
            InitializeComponent();

            Loaded += SalesReportsView_Loaded;
        }

        private void SalesReportsView_Loaded(object sender, RoutedEventArgs e)
        {
            this.SetMenuInputBindingProxy(toolbarMenu);
            initFocusElement.Focus();
        }

        /// <summary>
        /// Handler shared by all six chips; the sender is matched by reference against the named
        /// chip fields.
        /// </summary>
        private void PrefillDateRange(object sender, RoutedEventArgs e)
        {
            if (sender is null)
                throw new ArgumentNullException(nameof(sender));

            var vm = ViewModel;
            if (vm is null)
                return;

            var now = DateTime.Now;

            // Set before the branch, so a sender matching no chip still switches to date mode
            // while leaving the dates as they were.
            vm.IsIntervalSetByDate = true;

            if (sender == chipLastMonth)
            {
                vm.DateFrom = now.StartOfPreviousMonth();
                vm.DateTo = now.EndOfPreviousMonth();
            }
            else if (sender == chipLastWeek)
            {
                // Seven days back always lands inside the previous week, and its bounds are then
                // taken with Monday as the first day.
                var lastWeek = now.AddDays(-7);
                vm.DateFrom = lastWeek.StartOfWeek(DayOfWeek.Monday);
                vm.DateTo = lastWeek.EndOfWeek(DayOfWeek.Monday);
            }
            else if (sender == chipLastYear)
            {
                // On 29 February AddYears gives 28 February of the prior year, which still yields
                // that year's bounds.
                var lastYear = now.AddYears(-1);
                vm.DateFrom = lastYear.StartOfYear();
                vm.DateTo = lastYear.EndOfYear();
            }
            else if (sender == chipThisMonth)
            {
                vm.DateFrom = now.StartOfMonth();
                vm.DateTo = now.EndOfMonth();
            }
            else if (sender == chipThisWeek)
            {
                vm.DateFrom = now.StartOfWeek(DayOfWeek.Monday);
                vm.DateTo = now.EndOfWeek(DayOfWeek.Monday);
            }
            else if (sender == chipThisYear)
            {
                vm.DateFrom = now.StartOfYear();
                vm.DateTo = now.EndOfYear();
            }
        }
    }
}
