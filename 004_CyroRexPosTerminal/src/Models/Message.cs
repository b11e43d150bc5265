using System;
using System.Collections.Generic;
using System.Globalization;

namespace CyroRex.PosTerminal.Models
{
    /// <summary>
    /// Base POS Terminal Message
    /// </summary>
    public abstract class Message
    {
        /// <summary>
        /// Culture used to turn generic field identifiers into chars and to parse date values.
        /// </summary>
        private readonly CultureInfo cultureInfo;

        /// <summary>
        /// Message constructor
        /// </summary>
        public Message() : this(CultureInfo.InvariantCulture)
        {
        }

        /// <summary>
        /// Message constructor
        /// </summary>
        public Message(CultureInfo cultureInfo)
        {
            // Both collections are created here, so the getters never return null.
            OptionalParameters = new Dictionary<char, string>();
            FixedParameters = new List<string>();
            this.cultureInfo = cultureInfo ?? throw new ArgumentNullException(nameof(cultureInfo));
        }

        /// <summary>
        /// Enumerates message optional parameters.
        /// These parameters are identified by special character.
        /// </summary>
        protected internal IDictionary<char, string> OptionalParameters { get; }

        /// <summary>
        /// Enumerates message fixed parameters.
        /// These parameters are positions so that they do not need to be identified.
        /// </summary>
        protected internal ICollection<string> FixedParameters { get; }

        /// <summary>
        /// Stores transaction result
        /// </summary>
        internal int? TransactionResult { get; set; }

        /// <summary>
        /// Gets message optional parameter by identifier
        /// </summary>
        protected internal string GetOptionalParameter(char fieldId)
        {
            // A missing key gives null instead of throwing, so callers treat null as "field
            // absent".
            if (!OptionalParameters.ContainsKey(fieldId))
            {
                return null;
            }

            return OptionalParameters[fieldId];
        }

        /// <summary>
        /// Sets message optional parameter
        /// </summary>
        protected internal void SetOptionalParameter(char fieldId, string value)
        {
            // This overwrites any earlier value for the same identifier, and the stored value may
            // be null.
            OptionalParameters[fieldId] = value;
        }

        /// <summary>
        /// Gets message optional parameter by identifier
        /// </summary>
        protected internal string GetOptionalParameter<T>(T fieldId) where T : IConvertible
        {
            // Lets enum members backed by char codes serve as keys. For example, a member defined
            // as 'A' (65) converts back to 'A'.
            var convertedFieldId = fieldId.ToChar(cultureInfo);
            return GetOptionalParameter(convertedFieldId);
        }

        /// <summary>
        /// Sets message optional parameter
        /// </summary>
        protected internal void SetOptionalParameter<T>(T fieldId, string value) where T : IConvertible
        {
            var convertedFieldId = fieldId.ToChar(cultureInfo);
            SetOptionalParameter(convertedFieldId, value);
        }

        /// <summary>
        /// Gets message optional parameter by identifier
        /// </summary>
        protected internal ulong? GetNumericOptionalParameter<T>(T fieldId) where T : IConvertible
        {
            // Null or whitespace gives null. Non-digit text throws FormatException, and values
            // above ulong.MaxValue throw OverflowException.
            var stringValue = GetOptionalParameter(fieldId);
            if (!string.IsNullOrWhiteSpace(stringValue))
            {
                return ulong.Parse(stringValue);
            }

            return null;
        }

        /// <summary>
        /// Sets message optional parameter
        /// </summary>
        protected internal void SetNumericOptionalParameter<T>(T fieldId, ulong? value, string numericFormat) where T : IConvertible
        {
            // For example, 42 with format "D6" is stored as "000042". A null value stores null,
            // which keeps the key present.
            var stringValue = value?.ToString(numericFormat);
            SetOptionalParameter(fieldId, stringValue);
        }

        /// <summary>
        /// Gives true only on an exact match with truthyValue and false for any other non-blank
        /// text. A blank or absent field gives null.
        /// </summary>
        protected internal bool? GetBooleanOptionalParameter<T>(T fieldId, string truthyValue) where T : IConvertible
        {
            if (string.IsNullOrWhiteSpace(truthyValue))
            {
                throw new ArgumentNullException(nameof(truthyValue));
            }

            var stringValue = GetOptionalParameter(fieldId);
            if (!string.IsNullOrWhiteSpace(stringValue))
            {
                return stringValue == truthyValue;
            }

            return null;
        }

        /// <summary>
        /// Only null or empty counts as absent here. Whitespace-only text reaches ParseExact and
        /// throws FormatException.
        /// </summary>
        protected internal DateTime? GetDateTimeOptionalParameter<T>(T fieldId, string dateTimeFormat) where T : IConvertible
        {
            var stringValue = GetOptionalParameter(fieldId);
            if (!string.IsNullOrEmpty(stringValue))
            {
                return DateTime.ParseExact(stringValue, dateTimeFormat, cultureInfo);
            }

            return null;
        }
    }
}
