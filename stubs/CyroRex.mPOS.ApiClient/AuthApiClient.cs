// Stand-in for the Portos API client's sign-in and licence calls, answered by the in-memory server.
using System;
using System.Threading;
using System.Threading.Tasks;
using CyroRex.mPOS.Core.DTOs;
using CyroRex.Portos.API.Core.Models;

namespace CyroRex.mPOS.ApiClient
{
    public class AuthApiClient
    {
        private readonly PortosApi api;

        internal AuthApiClient(PortosApi api) => this.api = api;

        /// <summary>
        /// Signs the user in at the device with the PIN; the session's access token is kept for
        /// the calls that follow. A wrong user name, PIN or device is refused.
        /// </summary>
        public async Task<SignInResult> SignIn(UserCredentials credentials, CancellationToken cancellationToken)
        {
            if (credentials == null)
                throw new ArgumentNullException(nameof(credentials));

            var payload = credentials.ToDto();
            var result = await api.Send("POST", "auth/signin", payload, s => s.SignIn(payload), cancellationToken).ConfigureAwait(false);
            if (result != null)
                api.AccessToken = result.TokenId;
            return result;
        }

        /// <summary>Ends the session of the access token.</summary>
        public async Task SignOut(string accessToken, CancellationToken cancellationToken)
        {
            if (api.AccessToken == accessToken)
                api.AccessToken = null;
            await api.Send("POST", "auth/signout", null, s => s.SignOut(accessToken), cancellationToken).ConfigureAwait(false);
        }
    }

    public class LicenceApiClient
    {
        private readonly PortosApi api;

        internal LicenceApiClient(PortosApi api) => this.api = api;

        /// <summary>The product licence. The server issues none: the call is always refused as expired.</summary>
        public Task<ProductLicenceDto> Get(CancellationToken cancellationToken)
        {
            return api.Send<ProductLicenceDto>("GET", "licence", null, s => throw s.LicenceExpired(), cancellationToken);
        }
    }
}
