// Stand-in for the voucher server that 026 (VoucherService) calls: HTTP on 127.0.0.1, vouchers kept in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace FakeDevices.Voucher
{
    /// <summary>
    /// Answers POST {base}/{code}/{check|activate|deactivate}/{user}/{signature}: the signature is
    /// the HMAC-SHA256 (hex) of code, action and user as they stand in the path, keyed with the
    /// configured key. The reply is {ErrCode, RetMsg, Card} with the voucher's state; activating
    /// marks the voucher active, deactivating marks it used.
    /// </summary>
    public sealed class FakeVoucherServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly byte[] key;
        private readonly Dictionary<string, Card> cards = new Dictionary<string, Card>();

        /// <param name="port">The port to listen on; 0 takes a free one.</param>
        /// <param name="hexKey">The signing key, as the hex text the POS is configured with.</param>
        public FakeVoucherServer(int port, string hexKey)
        {
            key = Enumerable.Range(0, hexKey.Length / 2).Select(i => Convert.ToByte(hexKey.Substring(i * 2, 2), 16)).ToArray();
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }

            BaseAddress = "http://127.0.0.1:" + port + "/vouchers";
            listener.Prefixes.Add(BaseAddress + "/");
            listener.Start();
            Task.Run(ServeAsync);
        }

        public string BaseAddress { get; }

        /// <summary>Adds a voucher of the given value, not yet activated, valid until the expiry.</summary>
        public void Add(string code, int value, DateTime expires, bool activated = false)
        {
            lock (cards)
                cards[code] = new Card { Code = code, Value = value, Expires = expires, Active = activated };
        }

        /// <summary>Whether the voucher is active and whether it has been used.</summary>
        public (bool Active, bool Used) StateOf(string code)
        {
            lock (cards)
                return (cards[code].Active, cards[code].Used);
        }

        private async Task ServeAsync()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception) when (!listener.IsListening)
                {
                    return;
                }

                var body = Encoding.UTF8.GetBytes(Answer(context.Request));
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.StatusCode = context.Request.HttpMethod == "POST" ? 200 : 405;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        private string Answer(HttpListenerRequest request)
        {
            var segments = request.RawUrl.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (segments.Length < 4)
                return Reply(-2, "Neplatná požiadavka.", null);

            string code = segments[segments.Length - 4], action = segments[segments.Length - 3], user = segments[segments.Length - 2];
            using (var hmac = new HMACSHA256(key))
            {
                var expected = string.Concat(hmac.ComputeHash(Encoding.UTF8.GetBytes(code + action + user)).Select(b => b.ToString("x2")));
                if (expected != segments[segments.Length - 1])
                    return Reply(-1, "Neplatný podpis.", null);
            }

            lock (cards)
            {
                if (action != "check" && action != "activate" && action != "deactivate")
                    return Reply(-2, "Neplatná akcia.", null);
                if (!cards.TryGetValue(WebUtility.UrlDecode(code), out var card))
                    return Reply(-3, "Poukaz neexistuje.", null);
                if (action == "check")
                    return Reply(0, "OK", card);
                if (card.Used)
                    return Reply(-6, "Poukaz už bol použitý.", card);
                if (card.Expires <= DateTime.Now)
                    return Reply(-7, "Poukaz je expirovaný.", card);

                var userName = WebUtility.UrlDecode(user);
                if (action == "activate")
                {
                    if (card.Active)
                        return Reply(-4, "Poukaz už je aktivovaný.", card);
                    card.Active = true;
                    card.ActivatedBy = userName;
                    card.ActivatedAt = DateTime.Now;
                }
                else
                {
                    if (!card.Active)
                        return Reply(-5, "Poukaz nie je aktivovaný.", card);
                    card.Used = true;
                    card.DeactivatedBy = userName;
                    card.DeactivatedAt = DateTime.Now;
                }

                return Reply(0, "OK", card);
            }
        }

        /// <summary>The reply as JSON; dates in the \/Date(ms)\/ form, an unset one left out.</summary>
        private static string Reply(int errCode, string message, Card card)
        {
            var json = new StringBuilder();
            json.Append("{\"ErrCode\":").Append(errCode).Append(",\"RetMsg\":").Append(Text(message)).Append(",\"Card\":");
            if (card == null)
            {
                json.Append("null}");
                return json.ToString();
            }

            json.Append("{\"Kod\":").Append(Text(card.Code))
                .Append(",\"Hodnota\":").Append(card.Value.ToString(CultureInfo.InvariantCulture))
                .Append(",\"Aktivna\":").Append(card.Active ? 1 : 0)
                .Append(",\"Pouzita\":").Append(card.Used ? 1 : 0)
                .Append(",\"AktivaciaMeno\":").Append(Text(card.ActivatedBy))
                .Append(",\"DeaktivaciaMeno\":").Append(Text(card.DeactivatedBy));
            Date(json, "AktivaciaDatumCas", card.ActivatedAt);
            Date(json, "ExpiraciaDatumCas", card.Expires);
            Date(json, "DeaktivaciaDatumCas", card.DeactivatedAt);
            return json.Append("}}").ToString();
        }

        private static string Text(string value) =>
            value == null ? "null" : "\"" + value.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";

        private static void Date(StringBuilder json, string name, DateTime? value)
        {
            if (value.HasValue)
                json.Append(",\"").Append(name).Append("\":\"\\/Date(")
                    .Append(new DateTimeOffset(value.Value).ToUnixTimeMilliseconds()).Append(")\\/\"");
        }

        public void Dispose()
        {
            listener.Close();
        }

        private sealed class Card
        {
            public string Code;
            public int Value;
            public bool Active;
            public bool Used;
            public DateTime Expires;
            public string ActivatedBy;
            public DateTime? ActivatedAt;
            public string DeactivatedBy;
            public DateTime? DeactivatedAt;
        }
    }
}
