/*
 * ProductMeasurementUnit is a Text value limited to 1 to 9 characters, none of them control
 * characters, and the constructor throws ArgumentException otherwise. Text's constructor runs
 * first and turns a null argument into ArgumentNullException before Validate is reached. The
 * implicit operators convert between string and this type and pass null through in both
 * directions. Comparisons made through this class's Equals overloads and operators are ordinal and
 * case-sensitive, matching the string hash returned by GetHashCode.
 */
using System;
using System.Linq;
using System.Diagnostics;

namespace CyroRex.CalveTecAdapter.Models
{
    /// <summary>
    /// Represents a product measurement unit.
    /// </summary>
    [DebuggerDisplay("Value = {Value,nq}")]
    public sealed class ProductMeasurementUnit : Text
    {
        public const byte MinLength = 1;
        public const byte MaxLength = 9;

        public ProductMeasurementUnit(string text)
            : base(text)
        {
            Validate(text);
        }

        static void Validate(string text)
        {
            if (!IsValid(text)) throw new ArgumentException("Množstevná jednotka tovaru má nesprávny formát.", nameof(text));
        }

        /// <summary>
        /// Example: "kg" passes, an empty string fails the minimum length of 1, and "kilograms!"
        /// fails the maximum of 9 because it has ten characters.
        /// </summary>
        public static bool IsValid(string text) => text != null && text.Length >= MinLength && text.Length <= MaxLength && text.All(IsValid);

        public static bool IsValid(char c) => !char.IsControl(c);

        public static implicit operator ProductMeasurementUnit(string value) => value != null ? new ProductMeasurementUnit(value) : default(ProductMeasurementUnit);
        public static implicit operator string(ProductMeasurementUnit value) => value?.Value;

        public override int GetHashCode() => Value.GetHashCode();
        public override bool Equals(object obj) => Equals(obj as ProductMeasurementUnit);

        [DebuggerStepThrough]
        public bool Equals(ProductMeasurementUnit other) => Equals(this, other);
        [DebuggerStepThrough]
        public static bool Equals(ProductMeasurementUnit x, ProductMeasurementUnit y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (x is null || y is null) return false;

            return string.Equals(x.Value, y.Value, StringComparison.Ordinal);
        }
        [DebuggerStepThrough]
        public static bool operator ==(ProductMeasurementUnit x, ProductMeasurementUnit y) => Equals(x, y);
        [DebuggerStepThrough]
        public static bool operator !=(ProductMeasurementUnit x, ProductMeasurementUnit y) => !Equals(x, y);

        public ProductMeasurementUnit DeepClone() => new ProductMeasurementUnit(Value);
    }
}
