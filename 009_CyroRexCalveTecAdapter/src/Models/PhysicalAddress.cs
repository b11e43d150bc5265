/*
 * Holds an immutable address that the main constructor checks against the public limit constants,
 * so an invalid value never reaches the properties. The copy constructor copies fields without
 * checking them again and relies on the source already being valid. Both DeepClone and the
 * explicit ICloneable.Clone go through the copy constructor.
 */
using System;
using System.Text.RegularExpressions;

namespace CyroRex.CalveTecAdapter.Models
{
    public sealed class PhysicalAddress : ICloneable
    {
        public const byte StreetNameMinLength = 1;
        public const byte StreetNameMaxLength = 100;
        public const byte MunicipalityMinLength = 1;
        public const byte MunicipalityMaxLength = 100;
        public const byte BuildingNumberMinLength = 1;
        public const byte BuildingNumberMaxLength = 20;
        public const long PropertyRegistrationNumberMinValue = 1;
        public const long PropertyRegistrationNumberMaxValue = 9_999_999_999;
        public const string PostalCodeFormat = @"[0-9]{5}";

        public PhysicalAddress(string streetName,
                               string municipality,
                               string buildingNumber = "",
                               string postalCode = "",
                               long? propertyRegistrationNumber = default)
        {
            if (streetName == null)
                throw new ArgumentNullException(nameof(streetName));

            // Lengths count UTF-16 chars, so an empty street name (0) or a 101-char one throws.
            if (streetName.Length < StreetNameMinLength || streetName.Length > StreetNameMaxLength)
                throw new ArgumentException("Hodnota má neplatnú dĺžku.", nameof(streetName));

            if (municipality == null)
                throw new ArgumentNullException(nameof(municipality));

            if (municipality.Length < MunicipalityMinLength || municipality.Length > MunicipalityMaxLength)
                throw new ArgumentException("Hodnota má neplatnú dĺžku.", nameof(municipality));

            // Null or empty skips the check, so only non-empty values are held to the 1–20 limit.
            if (!string.IsNullOrEmpty(buildingNumber))
            {
                if (buildingNumber.Length < BuildingNumberMinLength || buildingNumber.Length > BuildingNumberMaxLength)
                    throw new ArgumentException("Hodnota má neplatnú dĺžku.", nameof(buildingNumber));
            }

            // The non-capturing group with ^ and \z makes the whole string exactly five ASCII
            // digits: "12345" passes, but "1234" and "12345\n" fail.
            if (!string.IsNullOrEmpty(postalCode) && !Regex.IsMatch(postalCode, "^(?:" + PostalCodeFormat + @")\z"))
                throw new ArgumentException("Hodnota má nesprávny formát.", nameof(postalCode));

            // Null is allowed; a value must be within 1..9,999,999,999, so 0 or 10,000,000,000
            // throws.
            if (propertyRegistrationNumber.HasValue)
            {
                if (propertyRegistrationNumber.Value < PropertyRegistrationNumberMinValue || propertyRegistrationNumber.Value > PropertyRegistrationNumberMaxValue)
                    throw new ArgumentOutOfRangeException(nameof(propertyRegistrationNumber));
            }

            // Fields are set only after every check passes, and null or empty optional values are
            // stored as given.
            StreetName = streetName;
            Municipality = municipality;
            BuildingNumber = buildingNumber;
            PostalCode = postalCode;
            PropertyRegistrationNumber = propertyRegistrationNumber;
        }

        public PhysicalAddress(PhysicalAddress address)
        {
            if (address == null)
                throw new ArgumentNullException(nameof(address));

            StreetName = address.StreetName;
            Municipality = address.Municipality;
            BuildingNumber = address.BuildingNumber;
            PostalCode = address.PostalCode;
            PropertyRegistrationNumber = address.PropertyRegistrationNumber;
        }

        public string StreetName { get; }

        public string Municipality { get; }

        public string BuildingNumber { get; }

        public string PostalCode { get; }

        public long? PropertyRegistrationNumber { get; }

        internal PhysicalAddress DeepClone()
        {
            return new PhysicalAddress(this);
        }

        #region ICloneable

        object ICloneable.Clone()
        {
            return DeepClone();
        }

        #endregion
    }
}
