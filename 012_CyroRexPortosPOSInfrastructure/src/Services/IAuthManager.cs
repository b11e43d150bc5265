/*
 * Sign-in service that exposes the current principal and access token; UserChanged passes along
 * the principal whenever the user changes.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CyroRex.Portos.POS.Infrastructure.Services
{
    public interface IAuthManager
    {
        Principal User { get; }
        string AccessToken { get; }

        event Action<Principal> UserChanged;

        Task SignIn(AuthCredentials credentials, CancellationToken cancellationToken);
        Task SignOut(CancellationToken cancellationToken);
    }
}
