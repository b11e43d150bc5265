// Stand-in for an AxaTerminal card terminal: a TCP server on 127.0.0.1 speaking the framing that 002 (CyroRex.BrariVo) writes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using CyroRex.BrariVo.Models;
using CyroRex.BrariVo.Transport;

namespace FakeDevices.AxaTerminal
{
    /// <summary>
    /// Answers each function request from what it asked: sales, refunds and stornos of the last
    /// sale are approved with the requested amount and an approval code, and kept in a batch that
    /// subtotals report and closure reports and clears. Command bytes and reply field ids are read
    /// from 002's own enums.
    /// </summary>
    public sealed class FakeAxaTerminal : IDisposable
    {
        private const byte STX = 0x02, ETX = 0x03, FS = 0x1C;
        private const string Cancel = "\x1B";

        private readonly Encoding encoding;
        private readonly TcpListener listener;
        private readonly List<TcpClient> clients = new List<TcpClient>();
        private readonly List<int> sales = new List<int>();
        private readonly List<int> refunds = new List<int>();
        private int approvalCounter;
        private (int Amount, string ApprovalCode)? lastSale;

        public FakeAxaTerminal(int port)
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            encoding = Encoding.GetEncoding("ISO-8859-2");
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Task.Run(AcceptAsync);
        }

        public int Port { get; }

        /// <summary>Response code given to sales, refunds and stornos while set; null approves.</summary>
        public string DeclineCode { get; set; }

        /// <summary>Options ("1;3;7") the terminal asks to choose from before it approves a sale; null asks nothing.</summary>
        public string ValueOptions { get; set; }

        /// <summary>The option chosen in the last answered value request.</summary>
        public int? ChosenValue { get; private set; }

        /// <summary>While set, each packet goes out in pieces of 20 bytes, one TCP segment each.</summary>
        public bool SplitReplies { get; set; }

        private async Task AcceptAsync()
        {
            try
            {
                while (true)
                {
                    var client = await listener.AcceptTcpClientAsync().ConfigureAwait(false);
                    client.NoDelay = true;
                    lock (clients)
                        clients.Add(client);
                    _ = Task.Run(() => ServeAsync(client.GetStream()));
                }
            }
            catch (Exception ex) when (ex is ObjectDisposedException || ex is SocketException)
            {
            }
        }

        private async Task ServeAsync(Stream stream)
        {
            try
            {
                while (await ReadFrameAsync(stream).ConfigureAwait(false) is Frame request)
                {
                    if (request.Command == (byte)RequestCommandId.FunctionRequest)
                        await AnswerAsync(stream, request).ConfigureAwait(false);
                }
            }
            catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException)
            {
            }
        }

        private async Task AnswerAsync(Stream stream, Frame request)
        {
            var type = (TransactionType)request.Fixed.Substring(0, 2);
            var head = request.Fixed.Substring(0, 7);
            request.Fields.TryGetValue('B', out var amountText);
            var amount = amountText == null ? 0 : int.Parse(amountText, CultureInfo.InvariantCulture);
            var reply = new Dictionary<FunctionResponseParameter, string>();
            var code = "000";

            await SendAsync(stream, request, ResponseCommandId.Info, head, ('S', "Processing")).ConfigureAwait(false);

            if (type == TransactionType.Sale && ValueOptions != null)
            {
                await SendAsync(stream, request, ResponseCommandId.ValRequest, head,
                    ('S', "Choose"), ('V', ValueOptions), ('T', "30")).ConfigureAwait(false);
                var choice = (await ReadFrameAsync(stream).ConfigureAwait(false)).Fields['V'];
                ChosenValue = choice == Cancel ? (int?)null : int.Parse(choice, CultureInfo.InvariantCulture);
                if (ChosenValue == null)
                    code = "017";
            }

            if (type == TransactionType.Sale || type == TransactionType.Refund || type == TransactionType.Storno)
            {
                request.Fields.TryGetValue('F', out var stornoCode);
                if (type == TransactionType.Storno && (lastSale?.Amount != amount || (stornoCode != null && stornoCode != lastSale?.ApprovalCode)))
                    code = "012";
                code = DeclineCode ?? code;

                if (code == "000")
                {
                    var approvalCode = (++approvalCounter).ToString("000000", CultureInfo.InvariantCulture);
                    if (type == TransactionType.Sale)
                    {
                        sales.Add(amount);
                        lastSale = (amount, approvalCode);
                    }
                    else if (type == TransactionType.Refund)
                        refunds.Add(amount);
                    else
                    {
                        sales.Remove(amount);
                        lastSale = null;
                    }

                    reply[FunctionResponseParameter.Amount] = amountText;
                    reply[FunctionResponseParameter.AuthorizationApprovalCode] = approvalCode;
                    await SendAsync(stream, request, ResponseCommandId.Info, head,
                        ('P', $"{type} {amount / 100m:0.00}\r\nAPPROVED {approvalCode}"),
                        ('x', ((int)PrintType.ToCustomer).ToString(CultureInfo.InvariantCulture)),
                        ('i', "0")).ConfigureAwait(false);
                }
            }
            else if (type == TransactionType.Subtotals || type == TransactionType.Closure)
            {
                var totals = FormattableString.Invariant($"Batch\u001ECards\r{sales.Count}#{sales.Sum() / 100m:0.00}#{refunds.Count}#{refunds.Sum() / 100m:0.00}");
                reply[FunctionResponseParameter.TotalsServer] = totals;
                reply[FunctionResponseParameter.TotalsPos] = totals;
                if (type == TransactionType.Closure)
                {
                    sales.Clear();
                    refunds.Clear();
                    lastSale = null;
                }
            }

            reply[FunctionResponseParameter.Text] = code == "000" ? "Approved" : "Declined";
            await SendAsync(stream, request, ResponseCommandId.Resp, head + code,
                reply.Select(i => ((char)i.Key, i.Value)).ToArray()).ConfigureAwait(false);
        }

        /// <summary>Sends a packet and waits for ACK, sending it again after a NAK.</summary>
        private async Task SendAsync(Stream stream, Frame request, ResponseCommandId command, string fixedPart, params (char Id, string Value)[] fields)
        {
            var data = fixedPart + string.Concat(fields.Select(i => $"{(char)FS}{i.Id}{i.Value}"));
            var text = $"{(char)command}{request.Destination,-16}{request.Source,-16}{request.Session,8}{data.Length:0000}{data}";
            var frame = new[] { STX }.Concat(encoding.GetBytes(text)).Concat(new[] { ETX }).ToList();
            frame.Add(frame.Aggregate((byte)0, (lrc, b) => (byte)(lrc ^ b)));

            for (var attempt = 0; attempt < 4; attempt++)
            {
                for (var sent = 0; sent < frame.Count; sent += SplitReplies ? 20 : frame.Count)
                {
                    if (sent > 0)
                        await Task.Delay(20).ConfigureAwait(false);
                    await stream.WriteAsync(frame.ToArray(), sent, System.Math.Min(SplitReplies ? 20 : frame.Count, frame.Count - sent)).ConfigureAwait(false);
                }
                var answer = new byte[1];
                if (await stream.ReadAsync(answer, 0, 1).ConfigureAwait(false) == 0 || answer[0] != (byte)CyroRexControlCharacter.NAK)
                    return;
            }
        }

        /// <summary>Reads one request and answers it with ACK, or NAK when it is malformed; null when the register hung up.</summary>
        private async Task<Frame> ReadFrameAsync(Stream stream)
        {
            while (true)
            {
                var header = await ReadExactlyAsync(stream, 46).ConfigureAwait(false);
                if (header == null)
                    return null;
                var length = int.Parse(encoding.GetString(header, 42, 4), CultureInfo.InvariantCulture);
                var rest = await ReadExactlyAsync(stream, length + 2).ConfigureAwait(false);
                if (rest == null)
                    return null;
                var bytes = header.Concat(rest).ToArray();
                var valid = bytes[0] == STX && bytes[bytes.Length - 2] == ETX
                    && bytes.Take(bytes.Length - 1).Aggregate((byte)0, (lrc, b) => (byte)(lrc ^ b)) == bytes[bytes.Length - 1];
                var ack = valid ? CyroRexControlCharacter.ACK : CyroRexControlCharacter.NAK;
                await stream.WriteAsync(new[] { (byte)ack }, 0, 1).ConfigureAwait(false);
                if (valid)
                    return new Frame(bytes[1], encoding.GetString(bytes, 2, 16).Trim(), encoding.GetString(bytes, 18, 16).Trim(),
                        encoding.GetString(bytes, 34, 8).Trim(), encoding.GetString(bytes, 46, length));
            }
        }

        private static async Task<byte[]> ReadExactlyAsync(Stream stream, int count)
        {
            var buffer = new byte[count];
            for (var read = 0; read < count;)
            {
                var n = await stream.ReadAsync(buffer, read, count - read).ConfigureAwait(false);
                if (n == 0)
                    return null;
                read += n;
            }

            return buffer;
        }

        public void Dispose()
        {
            listener.Stop();
            lock (clients)
                clients.ForEach(i => i.Close());
        }

        private sealed class Frame
        {
            public Frame(byte command, string source, string destination, string session, string data)
            {
                Command = command;
                Source = source;
                Destination = destination;
                Session = session;
                var parts = data.Split((char)FS);
                Fixed = parts[0];
                Fields = parts.Skip(1).Where(i => i.Length > 0).ToDictionary(i => i[0], i => i.Substring(1));
            }

            public byte Command { get; }
            public string Source { get; }
            public string Destination { get; }
            public string Session { get; }
            public string Fixed { get; }
            public Dictionary<char, string> Fields { get; }
        }
    }
}
