using System;
using CalveTec;

namespace CyroRex.CalveTecAdapter.Models
{
    /// <summary>
    /// The buyer named on a receipt by one of his identification numbers.
    /// </summary>
    public sealed class Customer
    {
        public Customer(ICO ico) : this(FtCustomerIdType.ICO, ico) { }

        public Customer(DIC dic) : this(FtCustomerIdType.DIC, dic) { }

        public Customer(ICDPH icDph) : this(FtCustomerIdType.ICDPH, icDph) { }

        /// <summary>
        /// Any other identification.
        /// </summary>
        public Customer(string otherId) : this(FtCustomerIdType.Other, otherId) { }

        private Customer(FtCustomerIdType idType, string id)
        {
            IdType = idType;
            Id = id ?? throw new ArgumentNullException(nameof(id));
        }

        public FtCustomerIdType IdType { get; }

        public string Id { get; }
    }
}
