using System;
using CyroRex.mPOS.Core.Models;
using CyroRex.Portos.POS.Infrastructure.Services;

namespace CyroRex.Portos.POS.Infrastructure.Extensions
{
    public static class IdentityExtensions
    {
        /// <summary>
        /// The cash register the user is signed in at; only a signed-in identity has one.
        /// </summary>
        public static UserProfileContextCashRegisterDevice GetDevice(this Identity identity)
        {
            if (identity is null)
                throw new ArgumentNullException(nameof(identity));

            return identity.Device ?? throw new InvalidOperationException("The identity is not signed in at a cash register.");
        }

        public static string GetDefaultFiscalName(this Identity identity)
        {
            return identity.GetDevice().Settings?.DefaultFiscalName;
        }
    }
}
