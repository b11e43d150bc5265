/*
 * Runs the fiscal view models as the program does once FiscalModule has registered them. Each test
 * starts its own signed-in ProgramHost and resolves view models from its container. It navigates
 * to them with the host's NavigationContext and executes their commands. It then checks the
 * operator's notifications and the jobs sent to printer F01. The shared xUnit collection makes
 * these tests run one after another.
 */
using System.Linq;
using System.Threading.Tasks;
using CyroRex.mPOS.Core.Models;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Modules.FiscalModule.Models;
using CyroRex.Portos.POS.Modules.FiscalModule.ViewModels;
using CyroRex.Portos.POS.Modules.FiscalModule.ViewModels.Dialogs;
using Prism.Interactivity.InteractionRequest;
using Unity;
using Xunit;

namespace POS.Tests.Fiscal
{
    using FiscalModule = CyroRex.Portos.POS.Modules.FiscalModule.FiscalModule;

    /// <summary>
    /// The fiscal screens' view models, as the program resolves them after FiscalModule is
    /// initialized, with the reports and copies reaching the fiscal printer behind the API.
    /// </summary>
    [Collection(nameof(ProgramHost))]
    public class FiscalModuleTests
    {
        /// <summary>
        /// A new host per test means printer jobs and notifications start empty.
        /// ProgramHost.Initialize keeps what FiscalModule registered even when initialization stops
        /// at a WPF view.
        /// </summary>
        private static async Task<ProgramHost> StartAsync()
        {
            var host = await ProgramHost.StartAsync();
            ProgramHost.Initialize(host.Container.Resolve<FiscalModule>().Initialize);
            return host;
        }

        [Fact]
        public async Task The_daily_closing_and_a_receipt_copy_go_to_the_fiscal_printer()
        {
            var host = await StartAsync();
            var reports = host.Container.Resolve<SalesReportsViewModel>();
            reports.NavigateTo(host.Navigation, () => { });

            await reports.DoDailySalesReportCommand.Execute();

            var copies = host.Container.Resolve<RecordCopyViewModel>();
            copies.NavigateTo(host.Navigation, () => { });
            copies.TicketNumber = 7;
            copies.DailySalesReportNumber = 1;
            await copies.PrintTicketCommand.Execute();

            Assert.Empty(host.Operator.Notifications);
            // Jobs are listed oldest first, so this also checks that the daily report went out
            // before the copy.
            Assert.Equal(new[] { "PrintDailySalesReport", "PrintRecordCopy" }, host.PrinterJobs.Select(j => j.Command));
            // The TicketNumber set on the view model reaches the printer payload as 7.
            Assert.Equal(7, (int)host.PrinterJobs.Last().Payload["TicketNumber"]);
            // After the daily closing, no report is current for F01.
            Assert.Null(await host.Container.Resolve<IDailySalesReportManager>().GetCurrentDailySalesReportOrDefaultAsync("F01", ProgramHost.None));
        }

        [Fact]
        public async Task A_deposit_and_a_withdrawal_are_recorded_in_the_open_daily_sales_report()
        {
            var host = await StartAsync();
            var transfers = host.Container.Resolve<CashTransferListViewModel>();
            var navigated = new TaskCompletionSource<bool>();
            transfers.NavigateTo(host.Navigation, () => navigated.SetResult(true));
            // Waiting for the callback lets the navigation finish before the commands use the view
            // model.
            await navigated.Task;

            // As the view's popup does: the dialog resolves its view model, which gets the
            // confirmation and closes the popup when done.
            var amounts = new[] { "abc", "50", "20" };
            // Counts the amounts typed. The deposit dialog gets "abc", which OkCommand refuses,
            // and then "50". The withdrawal dialog gets "20", which is accepted at once, so typed
            // ends at 3.
            var typed = 0;
            transfers.CreateCashTransferRequest.Raised += async (s, e) =>
            {
                var dialog = host.Container.Resolve<ICashTransferDialogViewModel>();
                ((IInteractionRequestAware)dialog).Notification = e.Context;
                ((IInteractionRequestAware)dialog).FinishInteraction = e.Callback;
                dialog.Amount = amounts[typed++];
                if (!dialog.OkCommand.CanExecute())
                    dialog.Amount = amounts[typed++];
                await dialog.OkCommand.Execute();
            };

            await transfers.DepositCommand.Execute();
            await transfers.WithdrawalCommand.Execute();

            Assert.Equal(3, typed);
            Assert.Equal(new[] { CashTransferType.Deposit, CashTransferType.WithDrawal }, transfers.DailySalesReport.CashTransfers.Select(t => t.Type).ToArray());
            // The deposit of 50 and the withdrawal of 20 give 50 - 20 = 30.
            Assert.Equal(30m, transfers.CashTransfersSum.Amount);
            Assert.Equal(2, host.PrinterJobs.Count(j => j.Command == "PrintCashTransfer"));
        }

        [Fact]
        public async Task The_counted_cash_is_printed_and_without_a_domestic_currency_the_print_tells_its_error()
        {
            var host = await StartAsync();
            var currencies = host.Container.Resolve<ICurrencyManager>();
            // The seeded data already has a domestic currency, so USD becomes a second one.
            await currencies.CreateAsync(new Currency { Label = "USD", Name = "Dolár", IsDomestic = true }, ProgramHost.None);
            var calculation = host.Container.Resolve<CashCalculationViewModel>();
            calculation.NavigateTo(host.Navigation, () => { });

            // Two domestic currencies: the items can't be made, and the print says why.
            await calculation.PrintCommand.Execute();
            // The failed print leaves exactly one notification, at Error level.
            Assert.Equal(NotificationLevel.Error, Assert.Single(host.Operator.Notifications).Level);

            await currencies.DeleteAsync("USD", ProgramHost.None);
            // Leaving and returning makes the view model load its items again, now with a single
            // domestic currency.
            calculation.NavigateFrom(host.Navigation, () => { });
            calculation.NavigateTo(host.Navigation, () => { });
            // Polls up to 100 times at 100 ms, about 10 seconds, because Items are filled after
            // NavigateTo returns.
            for (var i = 0; i < 100 && calculation.Items == null; i++)
                await Task.Delay(100);
            // Ten notes of 20 give 10 × 20 = 200, which the record body shows as 200.00 EUR.
            calculation.Items.Single(item => item.CashValue == 20m).Quantity = 10;
            await calculation.PrintCommand.Execute();

            // This is still the one notification from before: the successful print added none.
            Assert.Single(host.Operator.Notifications);
            Assert.Contains("200.00 EUR", (string)host.PrinterJobs.Last().Payload["RecordBody"]);
        }
    }
}
