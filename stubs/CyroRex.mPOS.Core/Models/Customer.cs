// Stand-in for the product's CyroRex.mPOS.Core.Models.Customer: a customer account with its card, discount and credit.
using System;
using System.Collections.Generic;
using CyroRex.Math;

namespace CyroRex.mPOS.Core.Models
{
    public class Customer : ModelBase<Customer>
    {
        private string name;
        private string cardId;
        private string crn;
        private string vatId;
        private Address address;
        private Contact contact;
        private Money credit;
        private decimal discountRate;
        private bool isActive = true;

        public string Name { get => name; set => SetValue(ref name, value, nameof(Name)); }

        /// <summary>The number of the customer's card, by which the customer is found at the till.</summary>
        public string CardId { get => cardId; set => SetValue(ref cardId, value, nameof(CardId)); }

        /// <summary>The company registration number.</summary>
        public string CRN { get => crn; set => SetValue(ref crn, value, nameof(CRN)); }

        public string VatId { get => vatId; set => SetValue(ref vatId, value, nameof(VatId)); }

        public Address Address { get => address; set => SetValue(ref address, value, nameof(Address)); }

        public Contact Contact { get => contact; set => SetValue(ref contact, value, nameof(Contact)); }

        /// <summary>The money the customer has on the account.</summary>
        public Money Credit { get => credit; set => SetValue(ref credit, value, nameof(Credit)); }

        /// <summary>The discount in percent (0 to 100) the customer's tickets get.</summary>
        public decimal DiscountRate { get => discountRate; set => SetValue(ref discountRate, value, nameof(DiscountRate)); }

        public bool IsActive { get => isActive; set => SetValue(ref isActive, value, nameof(IsActive)); }

        /// <summary>A customer needs a name or a card; the discount lies between 0 and 100 %.</summary>
        public CyroRex.Validation.ValidationResult Validate()
        {
            var failures = new List<CyroRex.Validation.MemberValidationFailure>();
            if (string.IsNullOrWhiteSpace(Name) && string.IsNullOrWhiteSpace(CardId))
                failures.Add(new CyroRex.Validation.MemberValidationFailure(nameof(Name), "The customer has neither a name nor a card."));
            if (DiscountRate < decimal.Zero || DiscountRate > 100m)
                failures.Add(new CyroRex.Validation.MemberValidationFailure(nameof(DiscountRate), "The discount rate is not between 0 and 100."));
            return CyroRex.Validation.ValidationResult.Create(failures);
        }
    }

    public class Address
    {
        public string Street { get; set; }

        public string City { get; set; }

        public string ZipCode { get; set; }

        public string Country { get; set; }
    }

    public class Contact
    {
        public string Email { get; set; }

        public string Phone { get; set; }
    }

    /// <summary>What a ticket keeps of its customer.</summary>
    public class CustomerInfo
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string CardId { get; set; }

        public string CRN { get; set; }

        public string VatId { get; set; }

        public static CustomerInfo Create(Customer customer)
        {
            if (customer == null)
                throw new ArgumentNullException(nameof(customer));
            return new CustomerInfo { Id = customer.Id, Name = customer.Name, CardId = customer.CardId, CRN = customer.CRN, VatId = customer.VatId };
        }
    }
}
