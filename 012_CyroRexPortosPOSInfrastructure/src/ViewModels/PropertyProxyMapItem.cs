/*
 * Holds one mapping from a property of a source object to a proxy name, with value equality over
 * all three values. The constructor rejects a null source or property name but accepts a null
 * proxy name. The Equals overloads, both operators and GetHashCode all work from the same three
 * values.
 */
using System;
using CyroRex.Common.Extensions;

namespace CyroRex.Portos.POS.Infrastructure.ViewModels {

    internal sealed class PropertyProxyMapItem : IEquatable<PropertyProxyMapItem> {

        public object Source { get; private set; }
        public string PropertyName { get; private set; }
        public string PropertyProxyName { get; private set; }


        public PropertyProxyMapItem(object source, String propertyName, String propertyProxyName) {
            Source = source ?? throw new ArgumentNullException(nameof(source));
            PropertyName = propertyName ?? throw new ArgumentNullException(nameof(propertyName));
            PropertyProxyName = propertyProxyName;
        }


        // override object.Equals
        public override bool Equals(object obj) {
            // Any obj that is not a PropertyProxyMapItem becomes null through as, so the typed
            // Equals returns false.
            return Equals(obj as PropertyProxyMapItem);
        }

        public bool Equals(PropertyProxyMapItem other) {
            if (other == null)
                return false;

            // Source is typed object, so == compares references here: two distinct sources that
            // are equal by Equals still make the items unequal.
            return Source == other.Source && PropertyName == other.PropertyName && PropertyProxyName == other.PropertyProxyName;
        }

        public static bool operator ==(PropertyProxyMapItem item1, PropertyProxyMapItem item2) {
            // If both are null, or both are same instance, return true.
            if (ReferenceEquals(item1, item2))
                return true;

            // If one is null, but not both, return false.
            if (item1 is null || item2 is null)
                return false;

            return item1.Equals(item2);
        }
        public static bool operator !=(PropertyProxyMapItem item1, PropertyProxyMapItem item2) {
            return !(item1 == item2);
        }

        // override object.GetHashCode
        public override int GetHashCode() {
            unchecked {
                // FNV-style hashing: the running hash is multiplied and then XORed with each
                // value's hash, and unchecked lets the multiplication wrap on overflow.
                int hash = (int)2166136261;
                hash = hash * 16777619 ^ Source.IfNotNull(m => m.GetHashCode());
                hash = hash * 16777619 ^ PropertyName.IfNotNull(m => m.GetHashCode());
                hash = hash * 16777619 ^ PropertyProxyName.IfNotNull(m => m.GetHashCode());
                return hash;
            }
        }

    }

}
