// Stand-in for a CalveTec fiscal printer on TCP: reads each framed command and answers from it and from its own state (open document, items, totals, counters).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace FakeDevices.CalveTec
{
    /// <summary>
    /// Request frame <c>01 01 LEN_HI LEN_LO payload LRC</c>, reply frame <c>LEN_HI LEN_LO payload LRC</c>,
    /// LRC = XOR of the payload, text in code page 1250. A command without data is answered with 06,
    /// a refused one with the error code.
    /// </summary>
    public sealed class FakeCalveTecPrinter : IDisposable
    {
        private const byte Ack = 0x06;
        private const byte NotSupported = 3, NotAllowed = 12, PaymentsMismatch = 15, InvalidVatIndex = 27,
            EmptyInterval = 28, InvalidAmount = 36, InvalidCustomerId = 43;
        private static readonly decimal[] VatRates = { 20m, 10m, 0m, 0m, 0m };

        private readonly TcpListener listener;
        private readonly Encoding encoding;
        private readonly object sync = new object();
        private readonly List<string> commands = new List<string>();
        private readonly Dictionary<string, CardTransaction> cardTransactions = new Dictionary<string, CardTransaction>();

        private string uid, cardReference, intervalFrom;
        private Document document;
        private int documentStatus, journalNumber, eKasaNumber, fiscalDayNumber = 1, displayLine;
        private string lastDocumentInfo, lastVatInfo, lastZData;
        private Day day = new Day();

        public FakeCalveTecPrinter()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            encoding = Encoding.GetEncoding(1250);
            listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Task.Run(AcceptAsync);
        }

        public string Host => "127.0.0.1";

        public int Port { get; }

        /// <summary>Every command received, in order.</summary>
        public IReadOnlyList<string> Commands { get { lock (sync) return commands.ToList(); } }

        /// <summary>The six lines of the customer display.</summary>
        public string[] Display { get; } = new string[7];

        /// <summary>The last location registered with FSGPS.</summary>
        public string Location { get; private set; }

        public int DrawerOpenings { get; private set; }

        /// <summary>How many of the next replies go out with a wrong checksum.</summary>
        public int CorruptReplies { get; set; }

        public void Dispose() => listener.Stop();

        private async Task AcceptAsync()
        {
            while (true)
            {
                TcpClient client;
                try { client = await listener.AcceptTcpClientAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Serve(client));
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                try
                {
                    while (true)
                    {
                        var head = ReadExactly(stream, 4);
                        if (head == null) return;
                        var payload = ReadExactly(stream, head[2] * 256 + head[3]);
                        ReadExactly(stream, 1);
                        byte[] reply;
                        lock (sync)
                        {
                            var command = encoding.GetString(payload);
                            commands.Add(command);
                            reply = Answer(command);
                        }
                        var frame = Frame(reply);
                        if (CorruptReplies > 0)
                        {
                            CorruptReplies--;
                            frame[frame.Length - 1] ^= 0xFF;
                        }
                        stream.Write(frame, 0, frame.Length);
                    }
                }
                catch (IOException) { }
            }
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            var buffer = new byte[count];
            for (int pos = 0; pos < count;)
            {
                int read = stream.Read(buffer, pos, count - pos);
                if (read == 0) return null;
                pos += read;
            }
            return buffer;
        }

        private static byte[] Frame(byte[] payload)
        {
            var frame = new byte[payload.Length + 3];
            frame[0] = (byte)(payload.Length / 256);
            frame[1] = (byte)(payload.Length % 256);
            payload.CopyTo(frame, 2);
            frame[frame.Length - 1] = payload.Aggregate((byte)0, (lrc, b) => (byte)(lrc ^ b));
            return frame;
        }

        private byte[] Answer(string command)
        {
            var data = Data(command);
            if (data != null) return encoding.GetBytes(data);
            return new[] { Execute(command) };
        }

        /// <summary>Replies of the commands that return data; null for the others.</summary>
        private string Data(string command)
        {
            switch (command)
            {
                case "FRRTC": return DateTime.Now.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture);
                case "FRDPK": return DateTime.Now.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture);
                case "FRMODEINFO": return "ECR";
                case "FRSTAT": return $"{documentStatus}\r\n0\r\n0\r\n0\r\n\r\n0";
                case "FRINFO": return "CT0001234\nHotovosť\nKarta\nStravné lístky\nŠek\nÚver\n20.00\n10.00\n0.00\n0.00\n0.00\n1";
                case "FTFISSTATE": return "1";
                case "FTDOCINFO": return lastDocumentInfo ?? "0\n0\n00010101\n0\n\n";
                case "FTVATINFO": return lastVatInfo ?? "0\n0\n0\n0\n0\n0\n0\n0\n0\n0";
                case "FTEKASASTATE": return $@"1\365\2027-12-31\2020123456\ECR\0";
                case "FTERRUID": return @"\";
                case "FTGETLASTZDATA": return lastZData ?? "";
            }
            if (command.StartsWith("FTCARDSTART"))
                return CardStart(Decimal(command.Substring(11)));
            if (command.StartsWith("FTCARDINFO"))
                return CardInfo(command.Substring(10));
            if (command.StartsWith("FTEKASAGETOKP"))
                return $@"{Okp(command.Substring(14))}\{command.Substring(14)}";
            return null;
        }

        /// <summary>Commands without data: 06, or the code the printer refuses them with.</summary>
        private byte Execute(string command)
        {
            if (command.StartsWith("FTUID"))
            {
                // A new document UID drops whatever an unfinished document left behind.
                uid = command.Substring(5);
                document = null;
                return Ack;
            }
            if (command.StartsWith("FTOPEN"))
            {
                if (document != null || !int.TryParse(command.Substring(6), out var type)) return NotAllowed;
                document = new Document { Type = type };
                documentStatus = 1;
                return Ack;
            }
            if (command.StartsWith("FTCUSTID"))
                return new[] { "ICO", "DIC", "IC_DPH", "INE" }.Contains(command.Substring(8)) ? Ack : InvalidCustomerId;
            if (command.StartsWith("FPAYC"))
            {
                cardReference = command.Substring(5);
                return Ack;
            }
            if (command == "FZREP") return ZReport();
            if (command == "FDCOPY") return journalNumber > 0 ? Ack : NotAllowed;
            if (command.StartsWith("FXREPF"))
            {
                intervalFrom = command.Substring(6);
                return Ack;
            }
            if (command.StartsWith("FXREPT"))
                return string.CompareOrdinal(intervalFrom, command.Substring(6)) > 0 ? EmptyInterval : Ack;
            if (command.StartsWith("FTSIGNAL"))
            {
                if (!int.TryParse(command.Substring(8), out var signal) || signal < 0 || signal > 3) return NotAllowed;
                DrawerOpenings++;
                return Ack;
            }
            if (command.StartsWith("FSGPS"))
            {
                if (!"123".Contains(command.Substring(5, 1))) return NotAllowed;
                Location = command.Substring(5);
                return Ack;
            }
            if (command.StartsWith("FDISPR"))
            {
                return int.TryParse(command.Substring(6), out displayLine) && displayLine >= 1 && displayLine <= 6 ? Ack : NotAllowed;
            }
            if (command.StartsWith("FDISPT"))
            {
                Display[displayLine] = command.Substring(6);
                return Ack;
            }
            if (command.StartsWith("FSBON") || command.StartsWith("FTDOC") || command.StartsWith("FTCUSTOMER")
                || command.StartsWith("FTEKASA") || command.StartsWith("FTREFNR"))
                return Ack;
            return document == null ? NotAllowed : ExecuteInDocument(command);
        }

        private byte ExecuteInDocument(string command)
        {
            var item = document.Item;
            if (command.StartsWith("FTHEAD") || command.StartsWith("FTEXT") || command.StartsWith("FTFOOTER")
                || command.StartsWith("FITEMP") || command.StartsWith("FITEMH") || command.StartsWith("FITEMT")
                || command.StartsWith("FITEMQ") || command.StartsWith("FITEMN") || command.StartsWith("FITEMI")
                || command.StartsWith("FITEMB") || command.StartsWith("FITEMS") || command.StartsWith("FITEMU")
                || command.StartsWith("FITEMO") || command.StartsWith("FITEMG") || command.StartsWith("FIDIST")
                || command.StartsWith("FDDIST"))
                return Ack;
            if (command.StartsWith("FITEMA"))
            {
                document.Item = new Item { Amount = Decimal(command.Substring(6)) };
                return Ack;
            }
            if (command.StartsWith("FITEMV"))
            {
                if (item == null) return NotAllowed;
                if (!int.TryParse(command.Substring(6), out var vat) || vat < 1 || vat > 5) return InvalidVatIndex;
                item.VatIndex = vat;
                document.Items.Add(item);
                return Ack;
            }
            if (command.StartsWith("FIDISA"))
            {
                if (item == null) return NotAllowed;
                item.Discount = Decimal(command.Substring(6));
                document.ItemDiscounts++;
                return Ack;
            }
            if (command.StartsWith("FIDISV")) return Ack;
            if (command.StartsWith("FSUBA"))
                return Decimal(command.Substring(5)) == document.ItemsTotal ? Ack : InvalidAmount;
            if (command.StartsWith("FDDISA"))
            {
                document.Discount = Decimal(command.Substring(6));
                return Ack;
            }
            if (command.StartsWith("FTOTA"))
            {
                var total = Decimal(command.Substring(5));
                if (document.Items.Count > 0 && total != document.ItemsTotal - document.Discount) return InvalidAmount;
                document.Total = total;
                return Ack;
            }
            if (command.StartsWith("FPAYI") || command.StartsWith("FPAYR")) return Ack;
            if (command.StartsWith("FPAYA"))
            {
                if (document.Total == null) return InvalidAmount;
                document.LastPayment = Decimal(command.Substring(5));
                document.Paid += document.LastPayment;
                documentStatus = 2;
                return Ack;
            }
            if (command.StartsWith("FPAYB"))
            {
                if (command == "FPAYB1") document.Paid -= 2 * document.LastPayment;
                return Ack;
            }
            if (command == "FTCLOSE") return Close();
            return NotSupported;
        }

        private byte Close()
        {
            bool fiscal = document.Type < 30;
            if (fiscal && document.Total == null) return InvalidAmount;
            if (fiscal && document.Paid != document.Total) return PaymentsMismatch;

            journalNumber++;
            day.Documents++;
            if (fiscal)
            {
                eKasaNumber++;
                day.Add(document);
                var receiptUid = "O-" + Guid.NewGuid().ToString("N").ToUpperInvariant();
                lastDocumentInfo = string.Join("\n", journalNumber, fiscalDayNumber,
                    DateTime.Today.ToString("yyyyMMdd", CultureInfo.InvariantCulture), eKasaNumber, Okp(receiptUid), receiptUid);
                lastVatInfo = VatFields(document.Items.Select(i => i.VatIndex).Distinct()
                    .ToDictionary(index => index, index => document.Items.Where(i => i.VatIndex == index).Sum(i => i.Amount - i.Discount)));
            }
            document = null;
            documentStatus = 3;
            return Ack;
        }

        private byte ZReport()
        {
            if (document != null) return NotAllowed;
            lastZData = string.Join(";", DateTime.Today.ToString("yyyyMMdd", CultureInfo.InvariantCulture), fiscalDayNumber,
                day.Documents, day.FiscalReceipts, day.Count(0), Text(day.Amount(0)), day.Count(1), Text(day.Amount(1)),
                day.Count(10), Text(day.Amount(10)), day.Count(11), Text(day.Amount(11)), 0,
                day.ReceiptDiscounts, Text(day.ReceiptDiscount), day.ItemDiscounts, Text(day.ItemDiscount),
                day.ReturnedItems, Text(day.ReturnedAmount), 0) + ";" + VatFields(day.Vat).Replace('\n', ';');
            fiscalDayNumber++;
            day = new Day();
            return Ack;
        }

        /// <summary>Five gross amounts, then the five VAT amounts in them, one per VAT index.</summary>
        private static string VatFields(IDictionary<int, decimal> gross)
        {
            var amounts = Enumerable.Range(1, 5).Select(i => gross.TryGetValue(i, out var a) ? a : 0m).ToArray();
            var vat = amounts.Select((a, i) => Math.Round(a * VatRates[i] / (100 + VatRates[i]), 2, MidpointRounding.AwayFromZero));
            return string.Join("\n", amounts.Concat(vat).Select(Text));
        }

        private string CardStart(decimal amount)
        {
            if (uid == null || amount <= 0) return "\x0C";
            cardTransactions[uid] = new CardTransaction { Amount = amount, Reference = cardReference };
            cardReference = null;
            return "\x06";
        }

        /// <summary>The first query finds the payment still in progress; the next gets the terminal's record.</summary>
        private string CardInfo(string transactionUid)
        {
            if (!cardTransactions.TryGetValue(transactionUid, out var transaction))
                return $"fa_resp\n{transactionUid}\nnot found";
            if (transaction.Queries++ == 0) return "\x10";
            return string.Join("\n", "fa_purchase", transactionUid, "1", "************1234", "A0000000041010", "MASTERCARD",
                "T0000001", "A" + ((int)(transaction.Amount * 100) % 100000).ToString("D5", CultureInfo.InvariantCulture),
                transactionUid.GetHashCode().ToString("X8"), transaction.Reference ?? "",
                DateTime.Now.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture), "0", "0", "", "");
        }

        private static string Okp(string receiptUid) => receiptUid.GetHashCode().ToString("X8");

        private static decimal Decimal(string text) => decimal.Parse(text, NumberStyles.Number, CultureInfo.InvariantCulture);

        private static string Text(decimal value) => value.ToString("0.00", CultureInfo.InvariantCulture);

        private sealed class Item
        {
            public decimal Amount, Discount;
            public int VatIndex;
        }

        private sealed class Document
        {
            public int Type, ItemDiscounts;
            public Item Item;
            public readonly List<Item> Items = new List<Item>();
            public decimal Discount, Paid, LastPayment;
            public decimal? Total;
            public decimal ItemsTotal => Items.Sum(i => i.Amount - i.Discount);
        }

        private sealed class CardTransaction
        {
            public decimal Amount;
            public string Reference;
            public int Queries;
        }

        /// <summary>The counters of the fiscal day, printed and cleared by the Z report.</summary>
        private sealed class Day
        {
            public int Documents, FiscalReceipts, ReceiptDiscounts, ItemDiscounts, ReturnedItems;
            public decimal ReceiptDiscount, ItemDiscount, ReturnedAmount;
            public readonly Dictionary<int, decimal> Vat = new Dictionary<int, decimal>();
            private readonly List<Document> documents = new List<Document>();

            public int Count(int type) => documents.Count(d => d.Type == type);

            public decimal Amount(int type) => documents.Where(d => d.Type == type).Sum(d => d.Total ?? 0);

            public void Add(Document document)
            {
                FiscalReceipts++;
                documents.Add(document);
                if (document.Discount > 0) ReceiptDiscounts++;
                ReceiptDiscount += document.Discount;
                ItemDiscounts += document.ItemDiscounts;
                ItemDiscount += document.Items.Sum(i => i.Discount);
                foreach (var item in document.Items)
                {
                    Vat[item.VatIndex] = (Vat.TryGetValue(item.VatIndex, out var a) ? a : 0) + item.Amount - item.Discount;
                    if (item.Amount < 0) { ReturnedItems++; ReturnedAmount -= item.Amount; }
                }
            }
        }
    }
}
