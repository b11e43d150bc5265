/*
 * A Text value for a cash register's other location, limited to 1 to 64 characters; the base Text
 * receives the value first, and then the constructor throws on null or an out-of-range length.
 * Both implicit conversions map null to null, so only non-null strings are checked.
 */
using System;

namespace CyroRex.CalveTecAdapter.Models
{
    public sealed class CashRegisterOtherLocation : Text
    {
        public const byte MinLength = 1;
        public const byte MaxLength = 64;

        public CashRegisterOtherLocation(string value)
            : base(value)
        {
            Validate(value ?? throw new ArgumentNullException(nameof(value)));
        }

        /// <summary>
        /// Lets callers test a value without catching an exception: an empty string fails, and a
        /// 64-character string passes.
        /// </summary>
        public static bool IsValid(string value) =>
            value != null && value.Length >= MinLength && value.Length <= MaxLength;

        private static void Validate(string value)
        {
            if (!IsValid(value))
            {
                throw new ArgumentException("Lokalita je neplatná.", nameof(value));
            }
        }

        public static implicit operator CashRegisterOtherLocation(string value) =>
            value != null ? new CashRegisterOtherLocation(value) : null;

        public static implicit operator string(CashRegisterOtherLocation location) =>
            location?.Value;
    }
}
