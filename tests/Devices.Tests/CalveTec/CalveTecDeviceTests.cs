/*
 * Tests drive a CalveTecDevice over TCP against a FakeCalveTecPrinter that listens on its own host
 * and port and records every command it receives in printer.Commands. xUnit builds a new instance
 * of this class for each test, so every test starts with a fresh printer whose document numbering
 * starts at 1, and Dispose stops that printer. The tests cover state queries, fiscal and
 * non-fiscal receipts, reports, peripherals and card payment. They also check that failures come
 * back as the adapter's own exceptions.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using CalveTec;
using CyroRex.CalveTecAdapter;
using CyroRex.CalveTecAdapter.Exceptions;
using CyroRex.CalveTecAdapter.Models;
using FakeDevices.CalveTec;
using Xunit;

namespace Devices.Tests.CalveTec
{
    public sealed class CalveTecDeviceTests : IDisposable
    {
        /// <summary>
        /// Shared by the device below, which connects to its Host and Port, and by the asserts,
        /// which read what it recorded.
        /// </summary>
        private readonly FakeCalveTecPrinter printer = new FakeCalveTecPrinter();
        private readonly CalveTecDevice device;
        private readonly CancellationToken none = CancellationToken.None;

        public CalveTecDeviceTests() => device = new CalveTecDevice(printer.Host, printer.Port);

        public void Dispose() => printer.Dispose();

        /// <summary>
        /// A single payment, with first argument 1, that covers the whole amount; Sale uses it to
        /// pay exactly the receipt total.
        /// </summary>
        private static Payment[] Cash(decimal amount) => new[] { new Payment(1, amount) };

        private static SaleReceipt Sale()
        {
            var items = new[]
            {
                new SaleReceiptItem(FtItemType.Positive, "Chlieb", 2m, 1.20m, 1) { ExternalId = "101", MeasurementUnit = "ks" },
                new SaleReceiptItem(FtItemType.Positive, "Káva", 1m, 3.50m, 1) { Discount = new Discount("Akcia", 0.50m), TextAfter = "Zľava 0,50" },
                new SaleReceiptItem(FtItemType.Positive, "Mlieko", 3m, 0.99m, 2),
            };
            // The total paid is 7.87. Chlieb is 2 × 1.20 = 2.40, Káva is 3.50 − 0.50 = 3.00 after
            // its item discount, and Mlieko is 3 × 0.99 = 2.97, which makes 8.37. The receipt
            // discount of 0.50 then leaves 7.87.
            return new SaleReceipt(Guid.NewGuid(), items, Cash(7.87m))
            {
                Discount = new Discount("Zľava na nákup", 0.50m),
                Customer = new Customer(new ICO("35757442")),
                HeaderText = "Predajňa 1",
                FooterText = "Ďakujeme",
            };
        }

        [Fact]
        public async Task DeviceStateIsRead()
        {
            Assert.Equal(DeviceMode.ECR, await device.GetDeviceModeAsync(none));
            var status = await device.GetStatusAsync(none);
            Assert.Equal(ReceiptStatus.None, status.ReceiptStatus);
            Assert.False(status.IsDailySalesReportRequired);
            Assert.Equal("Stravné lístky", (await device.GetSettingsAsync(none)).PaymentText3);
            Assert.Equal("CT0001234", await device.GetCashRegisterCodeOrDefaultAsync(none));
            Assert.Equal(365, (await device.GetEKasaStatusAsync(none)).CertificateValidDays);
            Assert.Null(await device.GetEKasaErrorOrDefaultAsync(none));
            // Duration makes the difference absolute, so a device clock that is ahead or behind
            // passes if it is within a minute.
            Assert.True((DateTime.Now - await device.GetDateTimeAsync(none)).Duration() < TimeSpan.FromMinutes(1));
        }

        [Fact]
        public async Task SaleReceiptIsRegisteredWithItsVatSummary()
        {
            var result = await device.RegisterReceiptAsync(Sale(), none);

            // This is the first document of this test's fresh printer, so it is number 1.
            Assert.Equal(1, result.ReceiptSummary.EKasaDocumentNo);
            Assert.StartsWith("O-", result.ReceiptSummary.UID);
            var vat = result.VatSummary.Items;
            // The first two items carry VAT index 1 and Mlieko carries index 2. Summary lines come
            // out in index order.
            Assert.Equal(new[] { 1, 2 }, vat.Select(v => (int)v.VatIndex));
            // 2.40 + 3.00 = 5.40 for index 1, and its VAT of 0.90 is the part above 4.50 in a
            // price that includes 20 %. The receipt-level discount is not spread into these lines.
            Assert.Equal(5.40m, vat[0].PriceWithVat);
            Assert.Equal(0.90m, vat[0].VatAmount);
            Assert.Equal(2.97m, vat[1].PriceWithVat);
            Assert.Equal(ReceiptStatus.Closed, (await device.GetStatusAsync(none)).ReceiptStatus);
        }

        [Fact]
        public async Task InvoiceCashTransferAndNonfiscalReceiptsAreRegistered()
        {
            var invoice = new InvoiceReceipt(Guid.NewGuid(), 120.00m, new[] { new Payment(2, 120.00m) { CardReference = "FA2024001" } })
            {
                Reference = "FA2024001",
                Customer = new Customer(new DIC("2020123456")),
            };
            // The invoice is the first numbered document of this printer. The cash-out that
            // follows is the second.
            Assert.Equal(1, (await device.RegisterReceiptAsync(invoice, none)).ReceiptSummary.EKasaDocumentNo);
            var cashOut = new CashTransferReceipt(Guid.NewGuid(), -50.00m, Cash(-50.00m));
            Assert.Equal(2, (await device.RegisterReceiptAsync(cashOut, none)).ReceiptSummary.EKasaDocumentNo);
            await device.RegisterReceiptAsync(new NonfiscalReceipt(Guid.NewGuid(), "Objednávka č. 12"), none);

            // Each kind of receipt opens with its own FTOPEN code. The non-fiscal text is sent in
            // an FTEXT command behind a %N prefix.
            Assert.Contains("FTOPEN10", printer.Commands);
            Assert.Contains("FTOPEN21", printer.Commands);
            Assert.Contains("FTOPEN30", printer.Commands);
            Assert.Contains("FTEXT%NObjednávka č. 12", printer.Commands);
        }

        [Fact]
        public async Task ReportsAreDoneAndTheDailyReportSummarizesTheDay()
        {
            await device.RegisterReceiptAsync(Sale(), none);
            await device.PrintLastReceiptCopyAsync(none);
            await device.PrintServiceInfoAsync(none);
            await device.PrintOverviewSalesReportAsync(none);
            await device.PrintIntervalSalesReportAsync(DateTime.Today.AddDays(-7), DateTime.Today, none);

            var summary = await device.DoDailySalesReportAsync(none);

            // Only the Sale counts as a sale receipt. Copies, service info and the X and interval
            // reports add nothing to the totals.
            Assert.Equal(DateTime.Today, summary.Date);
            Assert.Equal(1, summary.SaleReceiptsCount);
            Assert.Equal(7.87m, summary.SaleReceiptsAmount);
            // One receipt has an item discount (the coffee). The 0.50 discount below is the
            // receipt-level one.
            Assert.Equal(1, summary.ReceiptsWithItemDiscountCount);
            Assert.Equal(0.50m, summary.ReceiptDiscountAmount);
            Assert.Equal(2, summary.VatSummary.Items.Count);
            // Intersect keeps the order of printer.Commands and drops repeats, so this checks that
            // the four report commands were sent in this order.
            Assert.Equal(new[] { "FDCOPY", "FTFISSTATE", "FXREPF", "FZREP" }, printer.Commands.Intersect(new[] { "FDCOPY", "FTFISSTATE", "FXREPF", "FZREP" }));
        }

        [Fact]
        public async Task DrawerDisplayAndLocationAreDriven()
        {
            await device.OpenDrawerAsync(none);
            await device.WriteToDisplayAsync(2, "Spolu 7,87 €", none);
            await device.RegisterLocationAsync(new Location(new GeoCoordinates(17.1077m, 48.1486m)), none);

            Assert.Equal(1, printer.DrawerOpenings);
            Assert.Contains("FTSIGNAL2", printer.Commands);
            Assert.Equal("Spolu 7,87 €", printer.Display[2]);
            // The fake keeps the location as a leading 1 followed by the two coordinates in
            // constructor order, separated by backslashes.
            Assert.Equal(@"1\17.1077\48.1486", printer.Location);
        }

        [Fact]
        public async Task CardPaymentWaitsForTheTerminalsOutcome()
        {
            var result = await device.CardPaymentAsync(12.50m, "VS2024001", none);

            Assert.Equal(CardPayStatus.Successful, result.Result);
            Assert.Equal("VS2024001", result.FaPurchase.VariableSymbol);
        }

        [Fact]
        public async Task FailuresAreTranslated()
        {
            // The end date is before the start date, so the printer refuses with code 28. The
            // device wraps the printer's CalveTecException in a CommandFailedException.
            var refused = await Assert.ThrowsAsync<CommandFailedException>(() => device.PrintIntervalSalesReportAsync(DateTime.Today, DateTime.Today.AddDays(-1), none));
            Assert.Equal(28, ((CalveTecException)refused.InnerException).Code);
            // The payments of 5 are below the 7.87 total. Record.Exception only sees an exception
            // thrown before a task is returned, because the task is discarded, so this asserts
            // that the check runs synchronously.
            Assert.IsType<InvalidOperationException>(Record.Exception(() => { _ = device.RegisterReceiptAsync(new SaleReceipt(Guid.NewGuid(), Sale().Items, Cash(5m)), none); }));

            // Port 0 lets the system pick a free port. Stopping the listener leaves nothing on
            // that port, so the connection is refused.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int closedPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var unreachable = await Assert.ThrowsAsync<CommunicationException>(() => new CalveTecDevice("127.0.0.1", closedPort).GetStatusAsync(none));
            Assert.Equal("Cash register can't be reached", unreachable.Message);
        }
    }
}
