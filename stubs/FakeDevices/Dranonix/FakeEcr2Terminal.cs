// Stand-in for a Dranonix ECR2 card terminal on TCP or on a serial line: answers each TRANS request from its parameters (an approval of the requested amount, totals of the operations since the last closure) and can decline.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CyroRex.PosTerminal.Dranonix;

namespace FakeDevices.Dranonix
{
    /// <summary>
    /// ENQ/ACK, then the request <c>STX "TRANS\" parameters each ended by "\" ETX LRC</c>; the terminal ACKs it, sends ENQ,
    /// and after the host's ACK the reply <c>STX fields each ended by "\" ETX LRC</c>, then EOT once the host ACKs the reply.
    /// The transaction code is the number of 006's <see cref="TransactionType"/>.
    /// </summary>
    public sealed class FakeEcr2Terminal : IDisposable
    {
        private const byte Stx = 0x02, Etx = 0x03, Eot = 0x04, Enq = 0x05, Ack = 0x06, Nak = 0x15;
        private const char Separator = '\\';
        private const string TerminalId = "FAKE0001";
        private static readonly string[] Merchant = { "Fake Shop", "Main Street 1", "Bratislava", "81101" };

        private static readonly Encoding Encoding1250 = CodePage1250();
        private readonly TcpListener listener;
        private readonly SerialPort serialPort;
        private readonly Thread serialThread;
        private volatile bool running = true;

        private int sequenceNumber;
        private Totals totals, last;
        private DateTime lastOperation, previousClosure = DateTime.Today;

        /// <summary>A terminal on 127.0.0.1 at a free port.</summary>
        public FakeEcr2Terminal()
        {
            listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Task.Run(AcceptAsync);
        }

        /// <summary>A terminal on the device end of a serial line.</summary>
        public FakeEcr2Terminal(string serialPortName)
        {
            serialPort = new SerialPort(serialPortName) { ReadTimeout = 100 };
            serialPort.Open();
            serialThread = new Thread(() => Serve(serialPort.BaseStream)) { IsBackground = true };
            serialThread.Start();
        }

        public int Port { get; }

        /// <summary>The card is refused: payments, returns and withdrawals are declined.</summary>
        public bool Decline { get; set; }

        /// <summary>Line noise: the next reply goes out once with a bad LRC.</summary>
        public bool CorruptNextReply { get; set; }

        private async Task AcceptAsync()
        {
            while (running)
            {
                try
                {
                    using (var client = await listener.AcceptTcpClientAsync().ConfigureAwait(false))
                    {
                        Serve(client.GetStream());
                    }
                }
                catch (Exception) when (!running)
                {
                    return;
                }
            }
        }

        private void Serve(Stream stream)
        {
            try
            {
                while (running)
                {
                    if (ReadByte(stream) != Enq)
                    {
                        continue;
                    }

                    stream.WriteByte(Ack);

                    List<string> request;
                    while ((request = ReadFrame(stream)) == null)
                    {
                        stream.WriteByte(Nak);
                    }

                    stream.WriteByte(Ack);
                    byte[] reply = Frame(Answer(request));

                    stream.WriteByte(Enq);
                    if (ReadByte(stream) != Ack)
                    {
                        continue;
                    }

                    for (int attempt = 0; attempt < 3; attempt++)
                    {
                        byte[] sent = (byte[])reply.Clone();
                        if (CorruptNextReply)
                        {
                            CorruptNextReply = false;
                            sent[sent.Length - 1] ^= 0xFF;
                        }

                        stream.Write(sent, 0, sent.Length);
                        if (ReadByte(stream) == Ack)
                        {
                            stream.WriteByte(Eot);
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (running && !(ex is IOException))
                {
                    Console.Error.WriteLine($"{nameof(FakeEcr2Terminal)} stopped: {ex}");
                }
            }
        }

        /// <summary>The parameters of a request, "TRANS" first; null when the LRC is wrong.</summary>
        private List<string> ReadFrame(Stream stream)
        {
            while (ReadByte(stream) != Stx)
            {
            }

            var body = new List<byte>();
            byte b;
            while ((b = ReadByte(stream)) != Etx)
            {
                body.Add(b);
            }

            body.Add(Etx);
            if (ReadByte(stream) != Lrc(body))
            {
                return null;
            }

            var parameters = Encoding1250.GetString(body.ToArray(), 0, body.Count - 1).Split(Separator).ToList();
            parameters.RemoveAt(parameters.Count - 1);
            return parameters;
        }

        private byte[] Frame(IEnumerable<string> fields)
        {
            var body = Encoding1250.GetBytes(string.Concat(fields.Select(f => f + Separator))).Concat(new[] { Etx }).ToList();
            return new[] { Stx }.Concat(body).Concat(new[] { Lrc(body) }).ToArray();
        }

        private static byte Lrc(IEnumerable<byte> bytes) => bytes.Aggregate((byte)0, (lrc, b) => (byte)(lrc ^ b));

        private byte ReadByte(Stream stream)
        {
            while (running)
            {
                try
                {
                    int b = stream.ReadByte();
                    if (b < 0)
                    {
                        throw new EndOfStreamException();
                    }

                    return (byte)b;
                }
                catch (TimeoutException)
                {
                }
            }

            throw new OperationCanceledException();
        }

        private IEnumerable<string> Answer(IReadOnlyList<string> request)
        {
            var type = (TransactionType)int.Parse(request[1], CultureInfo.InvariantCulture);
            decimal amount = decimal.TryParse(request[2], NumberStyles.Number, CultureInfo.InvariantCulture, out var value) ? value : 0m;
            var now = DateTime.Now;

            switch (type)
            {
                case TransactionType.CardPayment:
                    return CardReply(amount, request[4], now, new Totals { CashlessCount = 1, CashlessAmount = amount });
                case TransactionType.CardMerchantReturn:
                    return CardReply(amount, request[3], now, new Totals { CashlessCount = 1, CashlessAmount = -amount });
                case TransactionType.CashWithdrawal:
                    return CardReply(amount, string.Empty, now, new Totals { CashCount = 1, CashAmount = amount });
                case TransactionType.LastOperationCancellation:
                    bool cancelled = last.Amount == amount && amount != 0m;
                    if (cancelled)
                    {
                        totals = totals.Add(last, -1);
                        last = default;
                    }

                    return Merchant.Concat(new[]
                    {
                        TerminalId, lastOperation.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture), TerminalId,
                        sequenceNumber.ToString("D6"), Amount(amount), cancelled ? "1" : "0", cancelled ? "CANCELLED" : "NO OPERATION TO CANCEL",
                        cancelled ? Authorization() : string.Empty, (++sequenceNumber).ToString("D6"), string.Empty, string.Empty, string.Empty,
                        now.ToString("ddMMyyyyHHmmss", CultureInfo.InvariantCulture),
                    });
                case TransactionType.SubTotals:
                case TransactionType.Closure:
                    var reply = Merchant.Concat(new[]
                    {
                        now.ToString("ddMMyyyy", CultureInfo.InvariantCulture), now.ToString("HHmmss", CultureInfo.InvariantCulture),
                        (++sequenceNumber).ToString("D6"), TerminalId, "1", type == TransactionType.Closure ? "CLOSURE OK" : "SUBTOTALS OK",
                        totals.CashCount.ToString(CultureInfo.InvariantCulture), Amount(totals.CashAmount),
                        totals.CashlessCount.ToString(CultureInfo.InvariantCulture), Amount(totals.CashlessAmount), "EUR",
                        previousClosure.ToString("ddMMyyyy", CultureInfo.InvariantCulture), previousClosure.ToString("HHmmss", CultureInfo.InvariantCulture), string.Empty,
                    }).ToList();
                    if (type == TransactionType.Closure)
                    {
                        totals = last = default;
                        previousClosure = now;
                    }

                    return reply;
                default:
                    throw new InvalidDataException($"Unknown transaction type {type}.");
            }
        }

        /// <summary>The reply to a payment, a return or a cash withdrawal; an approval is counted in the totals.</summary>
        private IEnumerable<string> CardReply(decimal amount, string variableSymbol, DateTime now, Totals operation)
        {
            bool accepted = !Decline;
            if (accepted)
            {
                totals = totals.Add(operation, 1);
                last = operation;
                lastOperation = now;
            }

            return Merchant.Concat(new[]
            {
                "************1234", "A0000000031010", "VISA", "VISA DEBIT", "2812", TerminalId, accepted ? "1" : "0", "1",
                accepted ? "APPROVED" : "DECLINED", accepted ? Authorization() : string.Empty, (++sequenceNumber).ToString("D6"),
                "AMOUNT " + Amount(amount), string.Empty, string.Empty, variableSymbol,
                now.ToString("ddMMyyyyHHmmss", CultureInfo.InvariantCulture), string.Empty,
            });
        }

        private string Authorization() => (100000 + sequenceNumber).ToString(CultureInfo.InvariantCulture);

        private static string Amount(decimal amount) => amount.ToString("F2", CultureInfo.InvariantCulture);

        private static Encoding CodePage1250()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            return Encoding.GetEncoding(1250);
        }

        public void Dispose()
        {
            running = false;
            listener?.Stop();
            serialThread?.Join();
            serialPort?.Dispose();
        }

        /// <summary>Counts and sums of the operations; one operation's own when it is the last one.</summary>
        private struct Totals
        {
            public int CashCount, CashlessCount;
            public decimal CashAmount, CashlessAmount;

            public decimal Amount => System.Math.Abs(CashAmount + CashlessAmount);

            public Totals Add(Totals other, int sign) => new Totals
            {
                CashCount = CashCount + sign * other.CashCount,
                CashlessCount = CashlessCount + sign * other.CashlessCount,
                CashAmount = CashAmount + sign * other.CashAmount,
                CashlessAmount = CashlessAmount + sign * other.CashlessAmount,
            };
        }
    }
}
