/*
 * Carries the key and new value of a stored entry to ItemUpdated handlers; unlike the removal
 * args, it accepts any key and value, null included.
 */
using System;

namespace CyroRex.Data.Caching
{
    public sealed class CacheItemUpdatedEventArgs<T> : EventArgs
        where T : class
    {
        public string Key { get; private set; }
        public T Value { get; private set; }


        public CacheItemUpdatedEventArgs(string key, T value)
        {
            Key = key;
            Value = value;
        }
    }
}
