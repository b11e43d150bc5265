// Stand-in for the product's CyroRex.mPOS.Core.Models.ProductLicence: the licence the server holds for the product.
using System;
using System.Collections.Generic;

namespace CyroRex.mPOS.Core.Models
{
    public class ProductLicence
    {
        public string CertificateId { get; set; }

        public DateTime ActivationDate { get; set; }

        public DateTime ExpirationDate { get; set; }

        /// <summary>The cash register codes (DKP) the licence covers.</summary>
        public List<string> DKPs { get; set; } = new List<string>();

        public int MaxDevicesCount { get; set; }

        public List<string> Modules { get; set; } = new List<string>();

        /// <summary>Whole days from today to the expiration day; 0 once it has passed.</summary>
        public int RemainingDays => System.Math.Max(0, (ExpirationDate.Date - DateTime.Today).Days);
    }
}
