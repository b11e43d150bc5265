// Stand-in for a PRTC v02 card terminal on TCP: answers session start, finish and end and each service request from its fields (an approval of the requested amount, totals of the payments since the last closure) and can decline or fail.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace FakeDevices.Prtc02
{
    /// <summary>
    /// ENQ/ACK once per connection, then frames <c>STX "PRTC" "02" command subcommand(2) source(16) destination(16)
    /// session(4) packet(4) length(4) data ETX LRC</c>: a 49-character header, data fields joined by FS (each its identifier
    /// and value), LRC = XOR of the bytes after STX through ETX. Each frame is ACKed (NAKed when it is broken), each reply
    /// waits for the host's ACK. Replies come from the request's destination to its source in the same session.
    /// </summary>
    public sealed class FakePrtc02Terminal : IDisposable
    {
        private const byte Stx = 0x02, Etx = 0x03, Enq = 0x05, Ack = 0x06, Nak = 0x15, Busy = 0x1B;
        private const char FieldSeparator = (char)0x1C;
        private const int HeaderLength = 49;

        private readonly TcpListener listener;
        private readonly Encoding encoding = Encoding.ASCII;
        private readonly Dictionary<string, ulong> payments = new Dictionary<string, ulong>();
        private volatile bool running = true;
        private int transactionNumber, debitCount, creditCount;
        private ulong debitAmount, creditAmount;

        /// <summary>A terminal on 127.0.0.1 at a free port.</summary>
        public FakePrtc02Terminal()
        {
            listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Task.Run(AcceptAsync);
        }

        public int Port { get; }

        /// <summary>The overall result of the service requests: 0 approves, 1 declines, 9 fails.</summary>
        public int Result { get; set; }

        /// <summary>The response code and message sent with a result other than 0.</summary>
        public int ResponseCode { get; set; }

        public string Message { get; set; }

        /// <summary>Line noise: the next reply goes out once with a bad LRC.</summary>
        public bool CorruptNextReply { get; set; }

        /// <summary>The information shown on the terminal during a payment.</summary>
        public string Display { get; set; } = "Insert card";

        /// <summary>While set, the next connection check is answered busy, and the terminal waits for another one.</summary>
        public bool BusyOnce { get; set; }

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
                catch (Exception ex)
                {
                    if (!running)
                    {
                        return;
                    }

                    if (!(ex is IOException))
                    {
                        Console.Error.WriteLine($"{nameof(FakePrtc02Terminal)}: {ex}");
                    }
                }
            }
        }

        private void Serve(Stream stream)
        {
            if (ReadByte(stream) != Enq)
            {
                return;
            }

            if (BusyOnce)
            {
                BusyOnce = false;
                stream.WriteByte(Busy);
                if (ReadByte(stream) != Enq)
                {
                    return;
                }
            }

            stream.WriteByte(Ack);

            while (true)
            {
                string request = ReadFrame(stream);
                if (request == null)
                {
                    stream.WriteByte(Nak);
                    continue;
                }

                stream.WriteByte(Ack);

                int packetId = int.Parse(request.Substring(45, 4), CultureInfo.InvariantCulture);
                foreach (var reply in Answer(request[6], request.Substring(7, 2), Fields(request.Substring(HeaderLength))))
                {
                    byte[] frame = Frame(request, reply.Key, ++packetId, reply.Value);
                    for (int attempt = 0; attempt < 3; attempt++)
                    {
                        byte[] sent = (byte[])frame.Clone();
                        if (CorruptNextReply)
                        {
                            CorruptNextReply = false;
                            sent[sent.Length - 1] ^= 0xFF;
                        }

                        stream.Write(sent, 0, sent.Length);
                        if (ReadByte(stream) == Ack)
                        {
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>The text between STX and ETX; null when the length or the LRC is wrong.</summary>
        private string ReadFrame(Stream stream)
        {
            while (ReadByte(stream) != Stx)
            {
            }

            byte[] head = ReadBytes(stream, HeaderLength + 4);
            if (!int.TryParse(encoding.GetString(head, HeaderLength, 4), NumberStyles.None, CultureInfo.InvariantCulture, out int length))
            {
                return null;
            }

            byte[] rest = ReadBytes(stream, length + 2);
            var body = head.Concat(rest.Take(length + 1)).ToList();
            return rest[length] == Etx && Lrc(body) == rest[length + 1] ? encoding.GetString(body.ToArray(), 0, body.Count - 1) : null;
        }

        /// <summary>The replies to one request, each a command and its data fields.</summary>
        private IEnumerable<KeyValuePair<char, string[]>> Answer(char command, string subcommand, Dictionary<char, string> fields)
        {
            switch (command)
            {
                case 'S':
                    yield return Reply('R');
                    break;
                case 'F':
                    yield return Reply('C');
                    break;
                case '0':
                    string taskId = fields.TryGetValue('I', out var id) ? id : string.Empty;
                    if (subcommand == "CP")
                    {
                        yield return Reply('2', "D" + Display, "I" + taskId);
                    }

                    yield return Reply('1', new[] { "I" + taskId }.Concat(Service(subcommand, fields)).ToArray());
                    break;
            }
        }

        private IEnumerable<string> Service(string subcommand, Dictionary<char, string> fields)
        {
            if (Result != 0)
            {
                return Failure(Result, ResponseCode, Message);
            }

            ulong amount = fields.TryGetValue('C', out var text) ? ulong.Parse(text, CultureInfo.InvariantCulture) : 0;
            string variableSymbol = fields.TryGetValue('S', out var symbol) ? symbol : string.Empty;
            string now = DateTime.Now.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture);

            switch (subcommand)
            {
                case "CP":
                case "CR":
                    string transactionId = (++transactionNumber).ToString("D8", CultureInfo.InvariantCulture);
                    if (subcommand == "CP")
                    {
                        payments[transactionId] = amount;
                        debitCount++;
                        debitAmount += amount;
                    }
                    else
                    {
                        creditCount++;
                        creditAmount += amount;
                    }

                    return new[]
                    {
                        "r0", "mApproved", "R0", "A" + (100000 + transactionNumber), "t" + now, "F" + transactionId, "C" + amount,
                        "S" + variableSymbol, "OP", "k2", "bVISA", "B476173", "pY", "sN",
                    };
                case "CC":
                    string cancelled = fields.TryGetValue('F', out var f) ? f : string.Empty;
                    if (!payments.TryGetValue(cancelled, out ulong paid) || paid != amount)
                    {
                        return Failure(9, 1501, "Transaction not found");
                    }

                    payments.Remove(cancelled);
                    debitCount--;
                    debitAmount -= amount;
                    return new[] { "r0", "mCancelled", "R0", "F" + cancelled, "t" + now, "S" + variableSymbol };
                case "AS":
                case "CS":
                case "AT":
                case "CT":
                    string totals = $"D:{debitCount},{debitAmount},{creditCount},{creditAmount}";
                    if (subcommand[1] == 'T')
                    {
                        payments.Clear();
                        debitCount = creditCount = 0;
                        debitAmount = creditAmount = 0;
                    }

                    return new[] { "r0", "mOK", "R0", "t" + now, "n" + totals, "h" + totals };
                case "AL":
                case "CL":
                    return new[] { "r0", "mLine OK", "R0" };
                default:
                    return Failure(9, 1008, "Unsupported subcommand");
            }
        }

        private static string[] Failure(int result, int code, string message) =>
            new[] { "r" + result, "R" + code, "m" + message };

        private static KeyValuePair<char, string[]> Reply(char command, params string[] fields) =>
            new KeyValuePair<char, string[]>(command, fields);

        private static Dictionary<char, string> Fields(string data) =>
            data.Split(FieldSeparator).Where(f => f.Length > 0).ToDictionary(f => f[0], f => f.Substring(1));

        /// <summary>A reply in the request's session, from its destination to its source.</summary>
        private byte[] Frame(string request, char command, int packetId, IEnumerable<string> fields)
        {
            string data = string.Join(FieldSeparator.ToString(), fields.Where(f => f.Length > 1));
            string text = "PRTC02" + command + request.Substring(7, 2) + request.Substring(25, 16) + request.Substring(9, 16) +
                request.Substring(41, 4) + packetId.ToString("D4", CultureInfo.InvariantCulture) + data.Length.ToString("D4", CultureInfo.InvariantCulture) + data;
            var body = encoding.GetBytes(text).Concat(new[] { Etx }).ToList();
            return new[] { Stx }.Concat(body).Concat(new[] { Lrc(body) }).ToArray();
        }

        private static byte Lrc(IEnumerable<byte> bytes) => bytes.Aggregate((byte)0, (lrc, b) => (byte)(lrc ^ b));

        private static byte ReadByte(Stream stream)
        {
            int b = stream.ReadByte();
            return b < 0 ? throw new EndOfStreamException() : (byte)b;
        }

        private static byte[] ReadBytes(Stream stream, int count)
        {
            var buffer = new byte[count];
            for (int read = 0, n; read < count; read += n)
            {
                n = stream.Read(buffer, read, count - read);
                if (n == 0)
                {
                    throw new EndOfStreamException();
                }
            }

            return buffer;
        }

        public void Dispose()
        {
            running = false;
            listener.Stop();
        }
    }
}
