/*
 * Tracks the signed-in user and access token for the API client and publishes changes through
 * UserChanged. SignIn sends the credentials, then stores the returned token and a principal built
 * from the user profile. SignOut switches to the anonymous user first and then tells the server. A
 * response interceptor drops back to anonymous when a 401 arrives, and any switch to an
 * unauthenticated principal clears the token.
 */
using System;
using System.Net;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using CyroRex.mPOS.ApiClient;
using CyroRex.mPOS.ApiClient.Models;
using CyroRex.mPOS.Core.Models;
using CyroRex.Portos.API.Core.DTOs;
using CyroRex.Portos.POS.Infrastructure.Services;

namespace CyroRex.Portos.POS.Services
{
  internal sealed class AuthManager : IAuthManager
  {
    private readonly PortosClient client;
    private           Infrastructure.Services.Principal user;

    public event Action<Infrastructure.Services.Principal> UserChanged;

    public AuthManager(PortosClient client)
    {
      this.client = client ?? throw new ArgumentNullException(nameof(client));

      // set anonymous user
      User = Infrastructure.Services.Principal.Anonymous;
      client.Api.ResponseInterceptors.Add(HandleUnauthorizedResponse);

      // This class sets the AppDomain and current thread principal only here; later User changes
      // don't update them.
      AppDomain.CurrentDomain.SetPrincipalPolicy(PrincipalPolicy.UnauthenticatedPrincipal);
      AppDomain.CurrentDomain.SetThreadPrincipal(User);
      Thread.CurrentPrincipal = User;
    }

    public string AccessToken { get; private set; }

    public Infrastructure.Services.Principal User
    {
      get => user;
      private set
      {
        // The comparison is by reference, so reassigning the same principal raises nothing, while
        // each RestoreUser builds a new principal and always raises.
        if (!ReferenceEquals(user, value))
        {
          user = value;

          OnUserChanged(value);
        }
      }
    }

    public async Task SignIn(AuthCredentials authCredentials, CancellationToken cancellationToken)
    {
      if (authCredentials == null)
        throw new ArgumentNullException(nameof(authCredentials));

      cancellationToken.ThrowIfCancellationRequested();
      var userCredentials = new API.Core.Models.UserCredentials(authCredentials.UserName, authCredentials.Password,
        authCredentials.DeviceName);
      // ConfigureAwait(true) brings the continuation back to the caller's context, so UserChanged
      // handlers run there.
      var signInResult = await client.Auth.SignIn(userCredentials, cancellationToken).ConfigureAwait(true);
      var authToken = signInResult.TokenId;
      var profile = signInResult.User.ToModel();

      RestoreUser(authToken, profile);
    }

    public async Task SignOut(CancellationToken cancellationToken)
    {
      cancellationToken.ThrowIfCancellationRequested();
      // The token is captured first because switching to an unauthenticated user clears
      // AccessToken in OnUserChanged.
      string accessToken = AccessToken;

      // restore user before doing anything else
      RestoreAnonymousUser();

      // Local state is already anonymous, even if this server call fails or is cancelled.
      await Task.Run(() => client.Auth.SignOut(accessToken, cancellationToken)).ConfigureAwait(false);
    }

    private void RestoreAnonymousUser()
    {
      RestoreUser(Infrastructure.Services.Identity.Anonymous);
    }

    private void RestoreUser(string accessToken, UserProfileContext userProfile)
    {
      try
      {
        // The token is set before the user so UserChanged handlers see it; if building the user
        // throws, the token is cleared and the exception rethrown.
        AccessToken = accessToken;

        RestoreUser(userProfile);
      }
      catch
      {
        AccessToken = null;
        throw;
      }
    }

    private void RestoreUser(UserProfileContext userProfile)
    {
      var identity = new Infrastructure.Services.Identity(userProfile, "Credentials");
      RestoreUser(identity);
    }

    private void RestoreUser(Infrastructure.Services.Identity identity)
    {
      if (identity == null)
        throw new ArgumentNullException(nameof(identity));
      
      var principal = new Infrastructure.Services.Principal(identity);
      User = principal;
    }

    private bool HandleUnauthorizedResponse(ResponseInterceptorContext context)
    {
      if (context.Response?.ResponseMessage.StatusCode == HttpStatusCode.Unauthorized)
      {
        // On a 401 this resolves the pending promise and resets to the anonymous user; false is
        // returned in both branches.
        context.ResolvePromise();
        RestoreAnonymousUser();

        return false;
      }

      return false;
    }

    private void RaiseUserChanged(Infrastructure.Services.Principal principal)
    {
      UserChanged?.Invoke(principal);
    }

    private void OnUserChanged(Infrastructure.Services.Principal value)
    {
      if (!value.Identity.IsAuthenticated)
      {
        AccessToken = null;
      }

      RaiseUserChanged(value);
    }
  }
}
