/*
 * Talks to the voucher server over HTTP. Each public call becomes an empty POST to a URL of the
 * form base/code/action/user/signature, where the signature is an HMAC-SHA256 of those segments
 * keyed with the configured API key. The JSON reply is deserialized into ResponseDto and checked
 * against the error codes that the call treats as failures. Its card is then mapped to a Voucher.
 * Settings are validated once in the constructor, and every call reuses the single HttpClient.
 */
namespace CyroRex.Portos.POS.Modules.VoucherModule.Services
{
    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.Net.Http;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Web;
    using CyroRex.Portos.POS.Modules.VoucherModule.Converters;
    using CyroRex.Portos.POS.Modules.VoucherModule.Models;
    using System.Web.Script.Serialization;

    internal class VoucherService : IVoucherService
    {
        private readonly Uri serverBaseAddress;

        private readonly byte[] apiKey;

        private readonly HttpClient httpClient;

        private readonly JavaScriptSerializer serializer;

        /// <summary>
        /// Fails fast when the address or key is missing; the key must be an even-length hex
        /// string, because it is decoded here into raw HMAC key bytes.
        /// </summary>
        public VoucherService(VoucherModuleSettings settings)
        {
            var serverBaseAddress = settings.ServerBaseAddress;
            var apiKey = settings.ApiKey;

            if (string.IsNullOrEmpty(serverBaseAddress))
            {
                throw new InvalidOperationException("Server base address is not set.");
            }

            if (string.IsNullOrEmpty(apiKey))
            {
                throw new InvalidOperationException("API key is not set.");
            }

            this.serverBaseAddress = new Uri(serverBaseAddress);
            this.apiKey = HexStringConverter.ToByteArrayFromHexString(apiKey);
            // The client cancels requests that take longer than 30 seconds.
            this.httpClient = new HttpClient
            {
                BaseAddress = this.serverBaseAddress,
                Timeout = TimeSpan.FromSeconds(30)
            };

            this.serializer = new JavaScriptSerializer();
        }

        public async Task<Voucher> ActivateAsync(string code, string userName, CancellationToken cancellationToken)
        {
            var response = await this.SendAsync(code, VoucherAction.Activate, userName, cancellationToken);

            // Only the listed codes throw; any other code, Success included, goes on to map the
            // returned card.
            response.ThrowIfHasError(
                ErrorCodes.InvalidSignature,
                ErrorCodes.InvalidActionName,
                ErrorCodes.VoucherNotFound,
                ErrorCodes.VoucherIsAlreadyActivated,
                ErrorCodes.VoucherIsAlreadyUsed,
                ErrorCodes.VoucherExpired);

            return response.Card.ToVoucher();
        }

        public async Task<Voucher> DeactivateAsync(string code, string userName, CancellationToken cancellationToken)
        {
            var response = await this.SendAsync(code, VoucherAction.Deactivate, userName, cancellationToken);

            response.ThrowIfHasError(
                ErrorCodes.InvalidSignature,
                ErrorCodes.InvalidActionName,
                ErrorCodes.VoucherNotFound,
                ErrorCodes.VoucherIsNotActivated,
                ErrorCodes.VoucherIsAlreadyUsed,
                ErrorCodes.VoucherExpired);

            return response.Card.ToVoucher();
        }

        public async Task<Voucher> FindAsync(string code, string userName, CancellationToken cancellationToken)
        {
            var response = await this.SendAsync(code, VoucherAction.Check, userName, cancellationToken);

            // A lookup treats only signature, action and not-found errors as failures, so vouchers
            // that are already used, activated or expired are still returned for the caller to
            // inspect.
            response.ThrowIfHasError(
                ErrorCodes.InvalidSignature,
                ErrorCodes.InvalidActionName,
                ErrorCodes.VoucherNotFound);

            return response.Card.ToVoucher();
        }

        /// <summary>
        /// Validates its arguments before any network work. A non-success HTTP status throws with
        /// the status code; otherwise the body is returned parsed, with its ErrCode left unchecked.
        /// </summary>
        private async Task<ResponseDto> SendAsync(string code, VoucherAction action, string userName, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            if (string.IsNullOrEmpty(code))
            {
                throw new ArgumentNullException(nameof(code));
            }

            if (string.IsNullOrEmpty(userName))
            {
                throw new ArgumentNullException(nameof(userName));
            }

            var url = this.CreateUrl(code, action, userName);
            var request = new HttpRequestMessage(HttpMethod.Post, url);
            var response = await this.httpClient.SendAsync(request, cancellationToken);

            if (!response.IsSuccessStatusCode)
            {
                throw new InvalidOperationException($"Server returned non-successful status code: '{response.StatusCode}'.");
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseDto = this.serializer.Deserialize<ResponseDto>(responseString);

            return responseDto;
        }

        private string CreateUrl(string code, VoucherAction action, string userName)
        {
            // The lowercased enum name is the action segment, so Check gives check, and renaming
            // VoucherAction members changes the requests.
            var actionName = action.ToString().ToLower();
            var codeEscaped = HttpUtility.UrlEncode(code);
            var userNameEscaped = HttpUtility.UrlEncode(userName);
            // The signature covers the URL-encoded values, exactly as they appear in the path.
            var signature = this.CreateSign(codeEscaped, actionName, userNameEscaped);

            // For code AB 1, action Check and user u1, this yields base/AB+1/check/u1/ followed by
            // 64 hex digits.
            return string.Format(
                "{0}/{1}/{2}/{3}/{4}",
                this.serverBaseAddress,
                codeEscaped,
                actionName,
                userNameEscaped,
                signature);
        }

        private string CreateSign(string code, string actionName, string userName)
        {
            // The segments are joined without separators in the order code, action, user; SHA-256
            // yields 32 bytes, written as 64 lowercase hex characters.
            var message = $"{code}{actionName}{userName}";
            var messageBytes = Encoding.UTF8.GetBytes(message);

            using (var hmac = new System.Security.Cryptography.HMACSHA256(this.apiKey))
            {
                return HexStringConverter.ToStringFromByteArray(hmac.ComputeHash(messageBytes));
            }
        }

        /// <summary>
        /// Matches the shape of the server's JSON reply; the serializer matches these property
        /// names to the reply's keys.
        /// </summary>
        [DebuggerDisplay("ErrCode = {ErrCode}, RetMsg = {RetMsg}")]
        private class ResponseDto
        {
            public ErrorCodes ErrCode { get; set; }

            public string RetMsg { get; set; }

            public VoucherDto Card { get; set; }

            /// <summary>
            /// Throws only when ErrCode is in the given list, with the server message, the code
            /// name and its numeric value, so VoucherNotFound shows -3.
            /// </summary>
            public void ThrowIfHasError(params ErrorCodes[] errorCodes)
            {
                if (errorCodes.Contains(ErrCode))
                {
                    throw new InvalidOperationException($"{RetMsg}. Chyba: '{ErrCode.ToString()}' (kód chyby: {(int)ErrCode}).");
                }
            }
        }

        /// <summary>
        /// Holds the server's card record; ToVoucher maps it to a Voucher.
        /// </summary>
        private class VoucherDto
        {
            public string Kod { get; set; }

            public int Hodnota { get; set; }

            public int Aktivna { get; set; }

            public int Pouzita { get; set; }

            public string AktivaciaMeno { get; set; }

            public DateTime AktivaciaDatumCas { get; set; }

            public DateTime ExpiraciaDatumCas { get; set; }

            public string DeaktivaciaMeno { get; set; }

            public DateTime DeaktivaciaDatumCas { get; set; }

            public Voucher ToVoucher()
            {
                // A date missing from the JSON stays at DateTime's default and becomes null; a
                // missing expiration therefore makes the voucher count as expired.
                var activatedAt = AktivaciaDatumCas != default(DateTime) ? AktivaciaDatumCas as DateTime? : null;
                var deactivatedAt = DeaktivaciaDatumCas != default(DateTime) ? DeaktivaciaDatumCas as DateTime? : null;
                var expirationDate = ExpiraciaDatumCas != default(DateTime) ? ExpiraciaDatumCas as DateTime? : null;

                // Every card becomes an absolute voucher whose Discount is the whole-number value,
                // and only a flag value of 1 counts as activated or used.
                return new Voucher
                {
                    ActivatedAt = activatedAt,
                    ActivatedBy = AktivaciaMeno,
                    Code = Kod,
                    DeactivatedAt = deactivatedAt,
                    DeactivatedBy = DeaktivaciaMeno,
                    Discount = Hodnota,
                    DiscountType = DiscountType.Absolute,
                    ExpirationDate = expirationDate,
                    IsActivated = Aktivna == 1,
                    IsUsed = Pouzita == 1,
                };
            }
        }

        /// <summary>
        /// These are the negative values the server returns in ErrCode; the numeric value is shown
        /// in error messages.
        /// </summary>
        private enum ErrorCodes
        {
            Success = 0,
            InvalidSignature = -1,
            InvalidActionName = -2,
            VoucherNotFound = -3,
            VoucherIsAlreadyActivated = -4,
            VoucherIsNotActivated = -5,
            VoucherIsAlreadyUsed = -6,
            VoucherExpired = -7,
        }

        /// <summary>
        /// Activate, Deactivate and Check are sent by ActivateAsync, DeactivateAsync and FindAsync
        /// respectively.
        /// </summary>
        public enum VoucherAction
        {
            Activate,
            Deactivate,
            Check,
        }
    }
}
