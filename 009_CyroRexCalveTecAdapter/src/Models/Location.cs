/*
 * Holds one of three kinds of location (a GPS position, a postal address or another description),
 * tagged by a LocationType. Each public constructor fixes the tag from its argument's type and
 * passes through one private constructor. The typed getters throw InvalidOperationException when
 * asked for a kind the tag does not name. Equality requires the same tag and an equal value.
 */
using System;

namespace CyroRex.CalveTecAdapter.Models
{
    public sealed class Location : IEquatable<Location>
    {
        public Location(GeoCoordinates gps)
            : this(gps, LocationType.GPS)
        { }

        public Location(PhysicalAddress address)
            : this(address, LocationType.Address)
        {
            // This check runs after the private constructor has stored the value, but the throw
            // still keeps the instance from reaching the caller.
            if (address == null) throw new ArgumentNullException(nameof(address));
        }

        public Location(CashRegisterOtherLocation other)
            : this(other, LocationType.Other)
        {
            if (other == null) throw new ArgumentNullException(nameof(other));
        }

        Location(ICloneable value, LocationType type)
        {
            this.Value = value;
            this.Type = type;
        }

        public ICloneable Value { get; }
        public LocationType Type { get; }

        public GeoCoordinates GetGeoCoordinates()
        {
            if (Type == LocationType.GPS) return (GeoCoordinates)this.Value;
            throw new InvalidOperationException("Lokalita nie je typu GPS.");
        }

        public PhysicalAddress GetPhysicalAddress()
        {
            if (Type == LocationType.Address) return (PhysicalAddress)this.Value;
            throw new InvalidOperationException("Lokalita nie je typu adresa.");
        }

        public CashRegisterOtherLocation GetOther()
        {
            if (Type == LocationType.Other) return (CashRegisterOtherLocation)this.Value;
            throw new InvalidOperationException("Lokalita nie je typu ostatná.");
        }

        public override int GetHashCode()
        {
            // Type and Value hashes are mixed by multiply-and-xor. When Value is null, the lifted
            // xor yields null, so the whole hash becomes 0 regardless of Type.
            return unchecked((((-2128831035 * 16777619) ^ this.Type.GetHashCode()) * 16777619 ^ this.Value?.GetHashCode()) ?? 0);
        }

        public override bool Equals(object obj) { return Equals(obj as Location); }
        public bool Equals(Location other) { return Location.Equals(this, other); }
        public static bool Equals(Location x, Location y)
        {
            if (object.ReferenceEquals(x, y)) return true;
            if ((object)x == null || (object)y == null) return false;
            return x.Type == y.Type && ValueEquals(x.Value, y.Value);
        }

        public static bool operator ==(Location x, Location y) { return Location.Equals(x, y); }
        public static bool operator !=(Location x, Location y) { return !Location.Equals(x, y); }

        static bool ValueEquals(ICloneable x, ICloneable y)
        {
            if (object.ReferenceEquals(x, y)) return true;
            // Values of different runtime types never compare equal, even if their own Equals
            // would accept each other.
            return x != null && y != null && x.GetType() == y.GetType() && x.Equals(y);
        }

        public Location DeepClone()
        {
            // A Clone result that is not ICloneable becomes null, and using the private
            // constructor skips the public null checks.
            return new Location(this.Value?.Clone() as ICloneable, this.Type);
        }
    }
}
