/*
 * Tests drive a CalveTecService connected over host and port to a FakeCalveTecPrinter. Each test
 * gets a new printer and an already opened service, and Dispose releases the service first, then
 * the printer. A receipt is sent in a fixed order: FtUid, FtOpen, the FItem lines, FTota, FPay,
 * FtClose. SellTwoItems keeps that order for most tests. Results are then read back through the
 * service's query calls, or from what the printer recorded in Commands and Display.
 */
using System;
using CalveTec;
using FakeDevices.CalveTec;
using Xunit;

namespace Devices.Tests.CalveTec
{
    public sealed class CalveTecServiceTests : IDisposable
    {
        /// <summary>
        /// Built as a field initializer, so the printer is up before the constructor reads its Host
        /// and Port.
        /// </summary>
        private readonly FakeCalveTecPrinter printer = new FakeCalveTecPrinter();
        private readonly CalveTecService service;

        public CalveTecServiceTests()
        {
            service = new CalveTecService(printer.Host, printer.Port, null);
            // Every test sends commands right away, so the connection is opened here rather than
            // in each test.
            service.Open();
        }

        public void Dispose()
        {
            service.Dispose();
            printer.Dispose();
        }

        /// <summary>
        /// Sells 2 × 1.20 = 2.40 at VAT index 1 and 0.99 at VAT index 2, so FTota gets 2.40 + 0.99
        /// = 3.39. Only the cash paid varies, which lets a test pay short of the total.
        /// </summary>
        private void SellTwoItems(decimal cash)
        {
            service.FtUid(Guid.NewGuid());
            service.FtOpen(TransactionType.SalesDocument);
            service.FItem(FtItemType.Positive, "Chlieb", 2, 1.20m, 2.40m, 1, false, "101", null, null, "ks", null, FtItemSpecialRegulation.None);
            service.FItem(FtItemType.Positive, "Mlieko", 1, 0.99m, 0.99m, 2, false, null, "8580000000001", null, null, null, FtItemSpecialRegulation.None);
            service.FTota(3.39m);
            service.FPay(1, cash, FPayType.Payment, null, null);
            service.FtClose();
        }

        [Fact]
        public void SaleReceiptOfTwoItemsPaidInCashIsRegistered()
        {
            SellTwoItems(3.39m);

            var info = service.FtDocInfo();
            // The printer starts fresh for each test, so the first closed receipt is document 1 in
            // both the journal and eKasa numbering.
            Assert.Equal(1, info.JournalDocumentNumber);
            Assert.Equal(1, info.EKasaDocumentNo);
            Assert.Equal(DateTime.Today, info.FiscalDateTime);
            Assert.StartsWith("O-", info.UID);
            var vat = service.FtVatInfo();
            // With VAT index 1 at 20 % (VatValue1 in StatusAndDeviceInfoAreRead), the gross 2.40
            // splits into 2.00 net and 0.40 VAT.
            Assert.Equal(2.40m, vat.PriceWithVat1);
            Assert.Equal(0.40m, vat.VatValue1);
            Assert.Equal(0.99m, vat.PriceWithVat2);
            // A closed receipt leaves DocumentStatus at 3, while a printer that has sent nothing
            // reports 0.
            Assert.Equal(3, service.FrStat().DocumentStatus);
        }

        [Fact]
        public void StatusAndDeviceInfoAreRead()
        {
            var status = service.FrStat();
            Assert.Equal(0, status.DocumentStatus);
            Assert.False(status.ZReport);
            var info = service.FrInfo();
            Assert.Equal("CT0001234", info.SerialNumber);
            Assert.Equal("Hotovosť", info.PaymentText1);
            Assert.Equal(20.00m, info.VatValue1);
            Assert.True(info.Fiscalized);
            // Duration makes the check work whichever clock is ahead; the printer's clock must be
            // within a minute of the local one.
            Assert.True((DateTime.Now - service.FrRtc()).Duration() < TimeSpan.FromMinutes(1));
        }

        [Fact]
        public void ReportsArePrintedAndZReportClosesTheDay()
        {
            SellTwoItems(3.39m);
            service.FxRepContinuous();
            service.FxRepInterval(DateTime.Today.AddDays(-7), DateTime.Today);
            service.FzRep();

            var zData = service.FtGetLastZData().Data;
            // Z data field 1 counts the one receipt and field 5 carries its 3.39 total, both
            // written as text.
            Assert.Equal("1", zData[1]);
            Assert.Equal("3.39", zData[5]);
            Assert.Contains("FXREPF", printer.Commands);
            // The interval report command carries the end date in yyyyMMdd form.
            Assert.Contains("FXREPT" + DateTime.Today.ToString("yyyyMMdd"), printer.Commands);
        }

        [Fact]
        public void TextIsWrittenOnTheDisplay()
        {
            service.FDisp(2, "Spolu 3,39 €");

            Assert.Equal("Spolu 3,39 €", printer.Display[2]);
        }

        [Fact]
        public void EKasaStateIsRead()
        {
            var state = service.FtEKasaState();

            Assert.Equal(1, state.Status);
            Assert.Equal(365, state.CertificateValidDays);
            Assert.Equal(new DateTime(2027, 12, 31), state.CertificateValidTo);
            Assert.Equal(0, state.OfflineDocumentCount);
        }

        [Fact]
        public void CardPaymentIsStartedAndItsOutcomeRead()
        {
            var uid = Guid.NewGuid();
            service.FtUid(uid);

            // The card payment takes the uid set by FtUid just before it and a variable symbol,
            // which is echoed back in the result.
            Assert.Equal(CardPayStatus.Successful, service.FtCardStart(12.50m, "2024001"));
            // The first poll reports InProgress and the next one Successful, so callers must keep
            // polling FtCardInfo.
            Assert.Equal(CardPayStatus.InProgress, service.FtCardInfo(uid.ToString()).Result);
            var result = service.FtCardInfo(uid.ToString());
            Assert.Equal(CardPayStatus.Successful, result.Result);
            Assert.Equal(uid.ToString(), result.FaPurchase.UID);
            Assert.Equal("2024001", result.FaPurchase.VariableSymbol);
        }

        [Fact]
        public void CommandRefusedByThePrinterThrowsWithItsCode()
        {
            // The only change from a passing sale is cash of 3.00 against the 3.39 total, and the
            // printer refuses it with code 15.
            var ex = Assert.Throws<CalveTecException>(() => SellTwoItems(3.00m));

            Assert.Equal(15, ex.Code);
        }

        [Fact]
        public void ReplyWithAWrongChecksumIsAskedForAgainOnceThenThrows()
        {
            // One corrupt reply is asked for again and the call still succeeds. Two in a row give
            // up with code -2, so there is exactly one retry.
            printer.CorruptReplies = 1;
            service.FtUid(Guid.NewGuid());

            printer.CorruptReplies = 2;
            var ex = Assert.Throws<CalveTecException>(() => service.FtUid(Guid.NewGuid()));

            Assert.Equal(-2, ex.Code);
        }

        [Fact]
        public void VatInfoHoldsAllFiveVatIndexes()
        {
            service.FtUid(Guid.NewGuid());
            service.FtOpen(TransactionType.SalesDocument);
            service.FItem(FtItemType.Positive, "Kniha", 1, 9.90m, 9.90m, 5, false, "102", null, null, "ks", null, FtItemSpecialRegulation.None);
            service.FTota(9.90m);
            service.FPay(1, 9.90m, FPayType.Payment, null, null);
            service.FtClose();

            // Data is indexed by VAT index, and Item1 holds the gross amount sold at that index.
            // Here that is the 9.90 book at index 5.
            Assert.Equal(9.90m, service.FtVatInfo().Data[5].Item1);
        }
    }
}
