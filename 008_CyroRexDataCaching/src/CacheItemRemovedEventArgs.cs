/*
 * Carries the key, value and reason of a removed cache entry to ItemRemoved handlers. The
 * constructor rejects an empty key or a null value, and Create builds an instance from the
 * runtime's removal arguments.
 */
using System;
using System.Runtime.Caching;

using Resources = CyroRex.Data.Caching.Resources;

namespace CyroRex.Data.Caching
{
    public sealed class CacheItemRemovedEventArgs<T> : EventArgs
        where T : class
    {
        public string Key { get; private set; }
        public T Value { get; private set; }

        public CacheEntryRemovedReason Reason { get; private set; }


        public CacheItemRemovedEventArgs(string key, T value, CacheEntryRemovedReason reason)
        {
            // Both null and empty keys fail here.
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentException(Resources.Messages.ValueCanNotBeEmpty);
            }

            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            Key = key;
            Value = value;

            Reason = reason;
        }


        /// <summary>
        /// Takes the key and value from the removed CacheItem and the reason from RemovedReason.
        /// </summary>
        internal static CacheItemRemovedEventArgs<T> Create(CacheEntryRemovedArguments args)
        {
            if (args == null)
            {
                throw new ArgumentNullException(nameof(args));
            }


            string key = args.CacheItem.Key;
            // The cast throws InvalidCastException when the stored value is not a T, rather than
            // yielding null.
            var value = (T)args.CacheItem.Value;


            args.Source.Get(key);


            return new CacheItemRemovedEventArgs<T>(key, value, args.RemovedReason);
        }
    }
}
