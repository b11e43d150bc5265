/*
 * An immutable redirection from one order endpoint name to another. The constructor checks that
 * both names are non-blank and differ. Equality and hashing compare both names by value, and deep
 * cloning builds a new instance through the same constructor.
 */
using System;

using CyroRex.Common.Extensions;
using CyroRex.Data;

namespace CyroRex.Portos.POS.Modules.OrderEndpointRedirectionModule.Models
{
    internal sealed class OrderEndpointRedirection : IDeepCloneable<OrderEndpointRedirection>, IDeepCloneable
    {
        public OrderEndpointRedirection(string origin, string destination)
        {
            if (string.IsNullOrWhiteSpace(origin))
            {
                throw new ArgumentException("Invalid order endpoint origin.", nameof(origin));
            }

            if (string.IsNullOrWhiteSpace(destination))
            {
                throw new ArgumentException("Invalid order endpoint destination.", nameof(destination));
            }

            // The == operator on strings compares ordinally and is case-sensitive, so names that
            // differ only by case are accepted.
            if (origin == destination)
            {
                throw new InvalidOperationException("Neplatné presmerovanie. Zdrojový a cieľový názov objednávkových zariadení sa musia líšiť.");
            }

            EndpointNameOrigin = origin;
            EndpointNameDestination = destination;
        }



        public string EndpointNameOrigin { get; }

        public string EndpointNameDestination { get; }



        #region Equals

        public override bool Equals(object obj)
        {
            // An object of any other type becomes null through the as cast, so it compares
            // unequal.
            return Equals(obj as OrderEndpointRedirection);
        }

        public bool Equals(OrderEndpointRedirection other)
        {
            if (other == null)
            {
                return false;
            }

            // Both names must match exactly, which agrees with the hash below.
            return EndpointNameOrigin == other.EndpointNameOrigin &&
                EndpointNameDestination == other.EndpointNameDestination;
        }

        public override int GetHashCode()
        {
            unchecked // Overflow is fine, just wrap
            {
                // The names are mixed in a fixed order, so swapping origin and destination usually
                // gives a different hash.
                int hash = (int)2166136261;

                hash = (hash * 16777619) ^ EndpointNameOrigin.IfNotNull(i => i.GetHashCode());
                hash = (hash * 16777619) ^ EndpointNameDestination.IfNotNull(i => i.GetHashCode());

                return hash;
            }
        }

        #endregion Equals



        #region IDeepCloneable<OrderEndpointRedirection> Members

        public OrderEndpointRedirection DeepClone()
        {
            // The constructor's checks run again here and pass, because these values were already
            // validated.
            return new OrderEndpointRedirection(EndpointNameOrigin, EndpointNameDestination);
        }

        object IDeepCloneable.DeepClone()
        {
            return DeepClone();
        }

        #endregion IDeepCloneable<OrderEndpointRedirection> Members
    }
}
