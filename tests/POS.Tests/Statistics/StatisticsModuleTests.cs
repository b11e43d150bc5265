/*
 * Drives the statistics page end to end. It closes a cash ticket, signs in a second worker to
 * close a card ticket, then opens the page as admin and waits for the calculation to finish. It
 * checks that the saved text file and the printed record match and carry the expected totals. It
 * then narrows the filter to one worker and checks that the total drops to that worker's ticket.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Modules.StatisticsModule.ViewModels;
using POS.Tests.Fiscal;
using Unity;
using Xunit;

namespace POS.Tests.Statistics
{
    using StatisticsModule = CyroRex.Portos.POS.Modules.StatisticsModule.StatisticsModule;

    [Collection(nameof(ProgramHost))]
    public class StatisticsModuleTests
    {
        [Fact]
        public async Task The_statistics_of_two_closed_tickets_are_saved_to_a_text_file_and_printed()
        {
            var host = await ProgramHost.StartAsync();
            var payments = host.Container.Resolve<IPaymentTypeManager>();
            await host.CloseAsync(await host.OpenTicketAsync(1), await payments.GetCashAsync(ProgramHost.None));
            await host.SignInAsync("jana", "1111");
            await host.CloseAsync(await host.OpenTicketAsync(3), await payments.GetCreditCardAsync(ProgramHost.None));
            await host.SignInAsync("admin", "1234");
            ProgramHost.Initialize(host.Container.Resolve<StatisticsModule>().Initialize);

            // Entering the page loads the filter and then the statistics of the open daily sales report,
            // under an activity that ends once every chart has its data.
            var stats = host.Container.Resolve<StatsViewModel>();
            stats.NavigateTo(host.Navigation, () => { });
            // Polls every 100 ms for up to 300 rounds, about 30 seconds; if the activity never
            // ends, the loop simply stops and the test goes on to the assertions.
            for (var i = 0; i < 300 && !host.Operator.HasEnded("Počkajte prosím, prebieha kalkulácia"); i++)
                await Task.Delay(100);

            // A fresh temp file name per run keeps saves apart; the same path is read back and
            // deleted after each save.
            host.Operator.SavePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            await stats.SaveToFileCommand.Execute();
            await stats.PrintStatsCommand.Execute();

            var text = File.ReadAllText(host.Operator.SavePath);
            File.Delete(host.Operator.SavePath);
            Assert.Empty(host.Operator.Notifications);
            // The printer receives exactly the saved text. The expected shares follow from the
            // totals: 15.80 / 18.80 gives 84.04% and 3.00 / 18.80 gives 15.96%.
            Assert.Equal(text, (string)host.PrinterJobs.Last().Payload["RecordBody"]);
            foreach (var line in new[] { "Celkový obrat: 18.80 EUR", "Platobná karta         15.80 EUR  84.04%", "Hotovosť                3.00 EUR  15.96%",
                "10 %      1.44 EUR     15.80 EUR  84.04%", "20 %      0.50 EUR      3.00 EUR  15.96%", "Jana Predavačová       15.80 EUR  84.04%", "Anna Adminová           3.00 EUR  15.96%" })
                Assert.Contains(line + Environment.NewLine, text);

            // A worker picked in the filter narrows the statistics to that worker's tickets.
            stats.UsersFilter.SelectedItems.Add(stats.UsersFilter.Items.Single(user => user.UserName == "jana"));
            // The filter selection takes effect only after reloading; 15.80 EUR is jana's card
            // ticket alone.
            await stats.LoadStatsCommand.Execute();
            await stats.SaveToFileCommand.Execute();
            text = File.ReadAllText(host.Operator.SavePath);
            File.Delete(host.Operator.SavePath);
            Assert.Contains("Celkový obrat: 15.80 EUR" + Environment.NewLine, text);
        }
    }
}
