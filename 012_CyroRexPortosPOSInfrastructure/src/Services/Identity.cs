/*
 * Every member reads through Profile. With no profile, as in Anonymous, the identity is
 * unauthenticated, and its names and device are null.
 */
namespace CyroRex.Portos.POS.Infrastructure.Services
{
    using System.Collections.Generic;
    using CyroRex.mPOS.Core.Interfaces;
    using CyroRex.mPOS.Core.Models;

    /// <summary>
    /// Who is signed in, and at which cash register; the anonymous identity has no profile.
    /// </summary>
    public sealed class Identity : IPortosIdentity
    {
        /// <summary>
        /// Only Anonymous uses this constructor, which makes it the one instance with a null
        /// Profile because the public constructor rejects null.
        /// </summary>
        private Identity()
        {
        }

        public Identity(UserProfileContext profile, string authenticationType)
        {
            Profile = profile ?? throw new System.ArgumentNullException(nameof(profile));
            AuthenticationType = authenticationType;
        }

        public static Identity Anonymous { get; } = new Identity();

        public UserProfileContext Profile { get; }

        public string AuthenticationType { get; }

        public bool IsAuthenticated => Profile != null;

        /// <summary>
        /// The user's full name.
        /// </summary>
        public string Name => Profile?.Name;

        public string UserName => Profile?.UserName;

        public string DeviceName => Profile?.Device?.Name;

        /// <summary>
        /// Returns an empty array instead of null when there is no profile or no roles, so callers
        /// can enumerate the result without a check.
        /// </summary>
        public IReadOnlyCollection<string> Roles => (IReadOnlyCollection<string>)Profile?.Roles ?? new string[0];

        public UserProfileContextCashRegisterDevice Device => Profile?.Device;
    }
}
