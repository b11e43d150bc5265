/*
 * Lets one CacheItemPolicy.RemovedCallback slot serve several removal listeners: Run invokes them
 * in constructor order and skips null entries, while a null array is rejected up front.
 */
using System;
using System.Runtime.Caching;

namespace CyroRex.Data.Caching
{
    internal class CacheEntryRemovedCallbackRunner
    {
        private readonly CacheEntryRemovedCallback[] callbacks;


        public CacheEntryRemovedCallbackRunner(params CacheEntryRemovedCallback[] callbacks)
        {
            this.callbacks = callbacks ?? throw new ArgumentNullException(nameof(callbacks));
        }


        public void Run(CacheEntryRemovedArguments args)
        {
            foreach (var callback in callbacks)
            {
                callback?.Invoke(args);
            }
        }
    }
}
