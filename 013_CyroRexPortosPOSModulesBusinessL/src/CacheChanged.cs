/*
 * Describes one change to a cache as parallel lists of keys, new values and old values, and checks
 * at construction that their lengths fit the reason. Added needs a new value per key and no old
 * values, Replaced needs both per key, and Removed, Expired and Evicted need an old value per key
 * and no new values. The single-item constructor turns each argument into a one-item list, or an
 * empty list when it is null, and then runs the same checks. The string-keyed subclass only fixes
 * the key type.
 */
using CyroRex.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CyroRex.Portos.POS.Modules.BusinessLogicModule.Services
{
    public class CacheChanged<TKey, TValue> where TValue : class
    {
        /// <summary>
        /// Example: reason Added, key "a", newValue x and oldValue null give Keys [a], NewValues
        /// [x] and OldValues [], which passes. A null key gives empty Keys and throws.
        /// </summary>
        public CacheChanged(CacheChangedReason reason, TKey key, TValue newValue, TValue oldValue)
            : this(reason, CreateReadOnlyListOrEmpty(key), CreateReadOnlyListOrEmpty(newValue), CreateReadOnlyListOrEmpty(oldValue))
        {
        }

        public CacheChanged(CacheChangedReason reason, IReadOnlyList<TKey> keys, IReadOnlyList<TValue> newValues, IReadOnlyList<TValue> oldValues)
        {
            if (keys == null)
            {
                throw new ArgumentNullException(nameof(keys));
            }
            if (newValues == null)
            {
                throw new ArgumentNullException(nameof(newValues));
            }
            if (oldValues == null)
            {
                throw new ArgumentNullException(nameof(oldValues));
            }

            // A reason not named in the switch below gets only this check and the null checks.
            if (keys.Count == 0)
            {
                throw new ArgumentException("Keys can not be empty.", nameof(keys));
            }

            switch (reason)
            {
                case CacheChangedReason.Added:
                    if (keys.Count != newValues.Count)
                    {
                        throw new ArgumentException("New values must have same length as keys.", nameof(newValues));
                    }
                    if (oldValues.Count != 0)
                    {
                        throw new ArgumentException("Old values must be empty.", nameof(oldValues));
                    }
                    break;
                case CacheChangedReason.Replaced:
                    if (keys.Count != newValues.Count || keys.Count != oldValues.Count)
                    {
                        throw new ArgumentException("Both new and old values must have same length as keys.");
                    }
                    break;
                case CacheChangedReason.Removed:
                case CacheChangedReason.Expired:
                case CacheChangedReason.Evicted:
                    if (keys.Count != oldValues.Count)
                    {
                        throw new ArgumentException("Old values must have same length as keys.", nameof(oldValues));
                    }
                    if (newValues.Count != 0)
                    {
                        throw new ArgumentException("New values must be empty.", nameof(newValues));
                    }
                    break;
            }

            this.Reason = reason;
            this.Keys = keys;
            this.NewValues = newValues;
            this.OldValues = oldValues;
        }

        public IReadOnlyList<TKey> Keys { get; }
        public IReadOnlyList<TValue> NewValues { get; }
        public IReadOnlyList<TValue> OldValues { get; }
        public CacheChangedReason Reason { get; }

        /// <summary>
        /// A value-type key is never null, so for such keys this always yields a one-item list.
        /// </summary>
        private static IReadOnlyList<T> CreateReadOnlyListOrEmpty<T>(T o)
        {
            return o != null ? new[] { o } : Array.Empty<T>();
        }
    }

    public sealed class CacheChanged<TValue> : CacheChanged<string, TValue> where TValue : class
    {
        public CacheChanged(CacheChangedReason reason, string key, TValue newValue, TValue oldValue) : base(reason, key, newValue, oldValue)
        {
        }

        public CacheChanged(CacheChangedReason reason, IReadOnlyList<string> keys, IReadOnlyList<TValue> newValues, IReadOnlyList<TValue> oldValues) : base(reason, keys, newValues, oldValues)
        {
        }
    }
}
