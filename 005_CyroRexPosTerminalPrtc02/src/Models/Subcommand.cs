/*
 * Holds an immutable code of exactly two characters and exposes the known codes as shared static
 * instances. Each instance, predefined or built from a string, passes the same null and length
 * validation. Equality, hashing and ordering compare the code ordinally, so a code parsed from
 * text matches the static field with the same letters. ToString and the conversion to string
 * return the two characters as they are.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace CyroRex.PosTerminal.Prtc02.Models
{
    /// <summary>
    /// Gets or sets fixed length alphanumeric datafield of two symbols.
    /// <para>
    /// Subcommand is a two-digit alphanumeric code, which matches with main command "fiscal receipt" (F).
    /// Subcommand defines how information will be sent and how information will be returned in sent packet's response message.
    /// </para>
    /// </summary>
    internal sealed class Subcommand : IEquatable<Subcommand>, IComparable<Subcommand>, IEnumerable<char>
    {
        /// <summary>
        /// Every code must have exactly this many characters.
        /// </summary>
        public const byte Length = 2;

        /// <summary>
        /// Predefined codes are ordinary instances made through the validating constructor. Callers
        /// can compare them with == against codes built elsewhere, since equality compares text,
        /// not references.
        /// </summary>
        public static readonly Subcommand AllTotals = new Subcommand("AT");

        public static readonly Subcommand AllSubtotals = new Subcommand("AS");

        public static readonly Subcommand AllLinesCheck = new Subcommand("AL");

        public static readonly Subcommand CardPayment = new Subcommand("CP");

        public static readonly Subcommand CardCancellation = new Subcommand("CC");

        public static readonly Subcommand CardRefund = new Subcommand("CR");

        public static readonly Subcommand CardTotals = new Subcommand("CT");

        public static readonly Subcommand CardSubtotals = new Subcommand("CS");

        public static readonly Subcommand CardLineCheck = new Subcommand("CL");

        /// <summary>
        /// Sends a request to accrue loyalty points to our loyalty card on defined sum.
        /// </summary>
        public static readonly Subcommand LoyaltyAccural = new Subcommand("LA");

        /// <summary>
        /// Sends a request to redeem our loyalty card's points on defined sum.
        /// </summary>
        public static readonly Subcommand LoyaltyRedeem = new Subcommand("LR");

        /// <summary>
        /// Sends a request to cancel accrued points of our loyalty card.
        /// </summary>
        public static readonly Subcommand LoyaltyAccuralCancellation = new Subcommand("LC");

        /// <summary>
        /// Sends a request to cancel redeemed sum of our loyalty card points.
        /// </summary>
        public static readonly Subcommand LoyaltyRedeemCancellation = new Subcommand("LB");

        /// <summary>
        /// Groups of related codes share a first letter, as with the loyalty codes above that all
        /// start with "L".
        /// </summary>
        public static readonly Subcommand LoyaltyLineCheck = new Subcommand("LL");

        public static readonly Subcommand TopUpMobileCredit = new Subcommand("TC");
        public static readonly Subcommand TopUpMobileCreditReversal = new Subcommand("TR");
        public static readonly Subcommand TopUpTotalsClosure = new Subcommand("TT");
        public static readonly Subcommand TopUpSubtotals = new Subcommand("TS");
        public static readonly Subcommand TopUpLineCheck = new Subcommand("TL");

        public static readonly Subcommand ChequePay = new Subcommand("KP");
        public static readonly Subcommand ChequePayReversal = new Subcommand("KR");
        public static readonly Subcommand KasaTotals = new Subcommand("KT");
        public static readonly Subcommand KasaLineCheck = new Subcommand("KL");

        /// <summary>
        /// Another predefined two-character code, validated like the rest.
        /// </summary>
        public static readonly Subcommand ResendResult = new Subcommand("RR");

        /// <summary>
        /// Holds the two-character text "00", so it passes the length check like any other code.
        /// </summary>
        public static readonly Subcommand None = new Subcommand("00");

        public static readonly Subcommand SupplementaryServicesSubtotals = new Subcommand("SS");
        public static readonly Subcommand SupplementaryServicesTotals = new Subcommand("ST");
        public static readonly Subcommand SupplementaryServicesLineCheck = new Subcommand("SL");

        public static readonly Subcommand PaySafeCardPurchase = new Subcommand("PP");
        public static readonly Subcommand PaySafeCardReversal = new Subcommand("PR");
        public static readonly Subcommand PaySafeCardCancel = new Subcommand("PC");


        /// <summary>
        /// The two-character code; every member reads it, and it never changes after construction.
        /// </summary>
        private readonly string value;

        public Subcommand(string value)
        {
            // The throw expression raises ArgumentNullException for null before Validate runs. Any
            // two-character string is then accepted, including codes with no static field such as
            // "ZZ".
            Validate(value ?? throw new ArgumentNullException(nameof(value)));
            this.value = value;
        }

        public static bool IsValid(string value)
        {
            // Only the length is checked; "at" is valid and distinct from AllTotals because
            // comparisons are ordinal.
            return value != null && value.Length == Length;
        }

        private static void Validate(string value)
        {
            if (!IsValid(value))
            {
                throw new ArgumentException($"Subcommand must be {Length} characters long.", nameof(value));
            }
        }

        /// <summary>
        /// Goes through the constructor, so null or text of the wrong length throws instead of
        /// converting.
        /// </summary>
        public static implicit operator Subcommand(string value)
        {
            return new Subcommand(value);
        }

        public static implicit operator string(Subcommand subcommand)
        {
            // Returns the stored code; a null Subcommand reference throws NullReferenceException.
            return subcommand.value;
        }

        #region IEquatable members

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return obj is Subcommand right && Equals(right);
        }

        public bool Equals(Subcommand other)
        {
            return Equals(this, other);
        }

        public static bool Equals(Subcommand x, Subcommand y)
        {
            // Identical references, including two nulls, are equal; a single null is unequal to
            // any instance.
            if (ReferenceEquals(x, y))
            {
                return true;
            }

            if (x is null || y is null)
            {
                return false;
            }

            return String.Equals(x.value, y.value, StringComparison.Ordinal);
        }

        public static bool operator ==(Subcommand x, Subcommand y)
        {
            return Equals(x, y);
        }

        public static bool operator !=(Subcommand x, Subcommand y)
        {
            return !Equals(x, y);
        }

        #endregion

        #region IComparable members

        public int CompareTo(Subcommand other)
        {
            // Null sorts before every code; otherwise codes order by their character values, so
            // "AL" comes before "AT".
            if (other is null) return 1;
            return string.Compare(value, other.value, StringComparison.Ordinal);
        }

        #endregion

        #region IFormattable members

        public override string ToString()
        {
            return value.ToString();
        }

        public string ToString(IFormatProvider formatProvider)
        {
            return value.ToString(formatProvider);
        }

        #endregion

        #region IEnumerable members

        public IEnumerator<char> GetEnumerator()
        {
            return value.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
