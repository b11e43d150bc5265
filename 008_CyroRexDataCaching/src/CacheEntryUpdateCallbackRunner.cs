/*
 * Lets one CacheItemPolicy.UpdateCallback slot serve several update listeners: Run invokes them in
 * constructor order and skips null entries, while a null array is rejected up front.
 */
using System;
using System.Runtime.Caching;

namespace CyroRex.Data.Caching
{
    internal class CacheEntryUpdateCallbackRunner
    {
        private readonly CacheEntryUpdateCallback[] callbacks;


        public CacheEntryUpdateCallbackRunner(params CacheEntryUpdateCallback[] callbacks)
        {
            this.callbacks = callbacks ?? throw new ArgumentNullException(nameof(callbacks));
        }


        public void Run(CacheEntryUpdateArguments args)
        {
            foreach (var callback in callbacks)
            {
                callback?.Invoke(args);
            }
        }
    }
}
