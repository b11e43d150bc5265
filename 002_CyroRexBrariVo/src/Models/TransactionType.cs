/*
 * Represents a two-character transaction type code as an immutable, validated value and publishes
 * the known codes as shared static instances. Each static field is created through the implicit
 * string conversion, which calls the constructor and its length check, so every predefined code
 * and every later instance holds exactly two characters. Codes are compared, hashed and sorted
 * with ordinal string rules. A code read from input therefore equals the matching static field
 * even though it is a separate object. The type converts to and from string implicitly and can be
 * enumerated by character.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace CyroRex.BrariVo.Models
{
    public sealed class TransactionType : IEquatable<TransactionType>, IComparable<TransactionType>, IEnumerable<char>
    {
        /// <summary>
        /// Every code, predefined or not, must have exactly this many characters. The constructor
        /// enforces only the length, not a list of allowed codes.
        /// </summary>
        public const byte Length = 2;

        /// <summary>
        /// These static fields are initialized in textual order when the type is first used, and
        /// each one goes through the constructor. A code of the wrong length here would therefore
        /// throw TypeInitializationException on first access to the type.
        /// </summary>
        public static readonly TransactionType Sale = "P0";
        public static readonly TransactionType Refund = "P1";
        public static readonly TransactionType Storno = "P2";
        public static readonly TransactionType Preauthorization = "P3";
        public static readonly TransactionType PreauthorizationCompletion = "P4";

        /// <summary>
        /// Ordinal sorting puts digits before letters, so within this group A0 through A7 come
        /// before AA, AB and AC.
        /// </summary>
        public static readonly TransactionType EftPosMenu = "A0";
        public static readonly TransactionType Subtotals = "A1";
        public static readonly TransactionType Closure = "A2";
        public static readonly TransactionType LineConnectionTest = "A3";
        public static readonly TransactionType AvasConnectionTest = "A4";
        public static readonly TransactionType PayClosure = "A5";
        public static readonly TransactionType AvasClosure = "A6";
        public static readonly TransactionType StravkaClosure = "A7";
        public static readonly TransactionType PaySubtotals = "AA";
        public static readonly TransactionType AvasSubtotals = "AB";
        public static readonly TransactionType StravkaSubtotals = "AC";

        public static readonly TransactionType Avas = "V0";
        public static readonly TransactionType AvasStorno = "V1";

        public static readonly TransactionType LoyaltyBurn = "L0";
        public static readonly TransactionType LoyaltyEarn = "L1";
        public static readonly TransactionType StornoLoyaltyBurn = "L2";
        public static readonly TransactionType StornoLoyaltyEarn = "L3";
        public static readonly TransactionType LoyaltyBalance = "L9";

        public static readonly TransactionType Nbl = "R0";
        public static readonly TransactionType NblStorno = "R1";

        public static readonly TransactionType FuelPayment = "S0";
        public static readonly TransactionType FuelRefund = "S1";
        public static readonly TransactionType FuelStorno = "S2";
        public static readonly TransactionType FuelPreauthorization = "S3";
        public static readonly TransactionType FuelPreauthorizationCompletion = "S4";

        public static readonly TransactionType AvasTransactionStatus = "Q0";

        /// <summary>
        /// The only predefined code made of digits alone, so it sorts before every letter-prefixed
        /// code, for example "99" &lt; "A0".
        /// </summary>
        public static readonly TransactionType CommunicationTest = "99";

        public static readonly TransactionType EKasaReceiptRegistration = "E0";
        public static readonly TransactionType EKasaLocationRegistration = "E1";
        public static readonly TransactionType EKasaReceiptCopyPrint = "E2";
        public static readonly TransactionType EKasaGetIdentity = "E5";
        public static readonly TransactionType EKasaSetIdentity = "E8";
        public static readonly TransactionType EKasaSetKeys = "E9";

        private readonly string value;

        /// <summary>
        /// Any two-character string is accepted, including ones not declared above, such as "ZZ".
        /// </summary>
        public TransactionType(string value)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));

            Validate(value);

            this.value = value;
        }

        public static bool IsValid(string value)
        {
            return value != null && value.Length == Length;
        }

        private static void Validate(string value)
        {
            if (!IsValid(value))
                throw new ArgumentException($"Response code must be {Length} characters long.", nameof(value));
        }

        /// <summary>
        /// Null converts to null, while a string of another length, such as "P", throws
        /// ArgumentException.
        /// </summary>
        public static implicit operator TransactionType(string value)
        {
            return value == null ? null : new TransactionType(value);
        }

        public static implicit operator string(TransactionType id)
        {
            return id == null ? null : id.value;
        }

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }

        /// <summary>
        /// Objects of other types and null give false through the as cast.
        /// </summary>
        public override bool Equals(object obj)
        {
            var that = obj as TransactionType;
            return that != null && Equals(that);
        }

        public bool Equals(TransactionType other)
        {
            return Equals(this, other);
        }

        /// <summary>
        /// Case matters, so "p0" is not equal to Sale because comparison is ordinal.
        /// </summary>
        public static bool Equals(TransactionType x, TransactionType y)
        {
            if (ReferenceEquals(x, y))
                return true;
            if (x is null || y is null)
                return false;

            return string.Equals(x.value, y.value, StringComparison.Ordinal);
        }

        public static bool operator ==(TransactionType x, TransactionType y)
        {
            return Equals(x, y);
        }

        public static bool operator !=(TransactionType x, TransactionType y)
        {
            return !Equals(x, y);
        }

        /// <summary>
        /// Null sorts before any instance. Otherwise ordinal order applies, for example "E9" &lt;
        /// "L0" &lt; "P0".
        /// </summary>
        public int CompareTo(TransactionType other)
        {
            return other is null ? 1 : string.Compare(value, other.value, StringComparison.Ordinal);
        }

        public override string ToString()
        {
            return value;
        }

        public string ToString(IFormatProvider formatProvider)
        {
            return value.ToString(formatProvider);
        }

        /// <summary>
        /// Yields the two characters in order, such as 'P' then '0' for Sale.
        /// </summary>
        public IEnumerator<char> GetEnumerator()
        {
            return value.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
