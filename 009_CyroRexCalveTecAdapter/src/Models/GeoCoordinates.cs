using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using CyroRex.CalveTecAdapter.Extensions;


namespace CyroRex.CalveTecAdapter.Models
{
    /// <summary>
    /// Represents geographic coordinates of a location.
    /// </summary>
    public struct GeoCoordinates : IEquatable<GeoCoordinates>, ICloneable
    {
        /// <summary>
        /// Bounds for the invariant-culture length reported by GetStringLength, applied to both
        /// coordinates.
        /// </summary>
        const byte MinLength = 1;
        const byte MaxLength = 20;

        /// <summary>
        /// Maximum number of decimal places accepted for either coordinate.
        /// </summary>
        public const byte MaxScale = 10;


        /// <summary>
        /// Represents a special case when geo coordinates are unknown.
        /// </summary>
        public static readonly GeoCoordinates Unknown;


        /// <summary>
        /// Creates a copy of the specified geo coordinates.
        /// </summary>
        /// <param name="coords">
        /// The geo coordinates you wish to copy.
        /// </param>
        public GeoCoordinates(GeoCoordinates coords)
            : this(coords.Longitude, coords.Latitude)
        { }


        /// <summary>
        /// Create new instance from longitude and latitude.
        /// </summary>
        /// <param name="longitude">Meridian of a geographic location</param>
        /// <param name="latitude">Parallel of a geographic location</param>
        public GeoCoordinates(decimal longitude, decimal latitude)
        {
            // Both coordinates are checked before either property is set; the first failure throws
            // ArgumentOutOfRangeException.
            ValidateLongitude(longitude);
            ValidateLatitude(latitude);

            Longitude = longitude;
            Latitude = latitude;
        }


        /// <summary>
        /// Gets the longitude of a geographic location. Longitude is measured in units of -180° to +180°.
        /// </summary>            
        public decimal Longitude { get; }


        /// <summary>
        /// Gets the latitude of a geographic location. Latitude is measured in units of -90° to +90°.
        /// </summary>
        public decimal Latitude { get; }


        static public void ValidateLongitude(decimal value)
        {
            if (!IsValidLongitude(value))
                throw new ArgumentOutOfRangeException(nameof(value), "Argument must be in range of -180 to 180");
        }


        static public void ValidateLatitude(decimal value)
        {
            if (!IsValidLatitude(value))
                throw new ArgumentOutOfRangeException(nameof(value), "Argument must be in range of -90 to 90");
        }


        static public bool IsValidLongitude(decimal value)
        {
            var scale = value.GetScale();
            var serializedLength = value.GetStringLength(CultureInfo.InvariantCulture);

            // Range alone is not enough: 12.12345678901m is within range, but its scale of 11
            // exceeds MaxScale and it is rejected.
            return
                scale <= MaxScale &&
                value >= -180m && value <= 180m &&
                serializedLength >= MinLength && serializedLength <= MaxLength;
        }


        static public bool IsValidLatitude(decimal value)
        {
            var scale = value.GetScale();
            var serializedLength = value.GetStringLength(CultureInfo.InvariantCulture);

            return
                scale <= MaxScale &&
                value >= -90m && value <= 90m &&
                serializedLength >= MinLength && serializedLength <= MaxLength;
        }


        /// <summary>
        /// FNV-style constants; unchecked lets the multiplications wrap rather than throw under
        /// checked arithmetic. Decimal hashes ignore trailing zeros, consistent with Equals.
        /// </summary>
        public override int GetHashCode() =>
            unchecked((((-2128831035 * 16777619) ^ Longitude.GetHashCode()) * 16777619) ^ Latitude.GetHashCode());


        public override bool Equals(object obj) => obj is GeoCoordinates && Equals((GeoCoordinates)obj);


        public bool Equals(GeoCoordinates other) => Equals(this, other);


        /// <summary>
        /// Decimal equality ignores scale, so 48.1m and 48.10m give equal coordinates.
        /// </summary>
        public static bool Equals(GeoCoordinates x, GeoCoordinates y) => x.Latitude == y.Latitude && x.Longitude == y.Longitude;


        public static bool operator ==(GeoCoordinates x, GeoCoordinates y) => Equals(x, y);


        public static bool operator !=(GeoCoordinates x, GeoCoordinates y) => !Equals(x, y);


        /// <summary>
        /// Clones through the validating copy constructor.
        /// </summary>
        object ICloneable.Clone() => new GeoCoordinates(this);
    }
}
