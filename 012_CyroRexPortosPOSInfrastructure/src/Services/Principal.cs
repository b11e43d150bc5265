namespace CyroRex.Portos.POS.Infrastructure.Services
{
    using System;
    using System.Linq;
    using System.Security.Principal;
    using CyroRex.mPOS.Core;

    /// <summary>
    /// The user the application runs for, with the roles of the signed-in profile.
    /// </summary>
    public sealed class Principal : IPrincipal
    {
        public Principal(Identity identity)
        {
            Identity = identity ?? throw new ArgumentNullException(nameof(identity));
        }

        public static Principal Anonymous { get; } = new Principal(Services.Identity.Anonymous);

        public Identity Identity { get; }

        IIdentity IPrincipal.Identity => Identity;

        public bool IsInRole(string role)
        {
            return Identity.IsAuthenticated && Identity.Roles.Contains(role);
        }

        public bool IsInRole(Roles role) => IsInRole(role.ToString());

        /// <summary>
        /// True when the user holds every one of the roles.
        /// </summary>
        public bool IsInRoles(params Roles[] roles) => roles.All(IsInRole);

        /// <summary>
        /// True when the user holds at least one of the roles.
        /// </summary>
        public bool IsInAnyRole(params Roles[] roles) => roles.Any(IsInRole);
    }
}
