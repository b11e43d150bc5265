/*
 * Lazily creates a value from a factory, like Lazy<T>, but Reset clears it so that the next read
 * runs the factory again. The value lives in a Box, so a null T still counts as created. The
 * thread-safety mode decides whether reads and resets take the lock. If the factory throws,
 * nothing is stored and the next read tries again.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Threading;

namespace CyroRex.Portos.POS.Common
{
    /// <summary>
    /// Represents a value that may be created after being declared and accessed,
    /// and may be up to re-created after a reset operator on-demand.
    /// </summary>
    /// <typeparam name="T">The type of Lazy value.</typeparam>
    [ComVisible(false)]
    [HostProtection(Action = SecurityAction.LinkDemand, Synchronization = true, SharedState = true)]
    public sealed class ResettableLazy<T>
    {
        private readonly LazyThreadSafetyMode mode;

        private readonly Func<T> valueFactory;

        private readonly Type declaringType;

        /// <summary>
        /// Null means no value yet; Value and IsValueCreated read it without locking.
        /// </summary>
        private Box box = null;

        public ResettableLazy(Func<T> valueFactory) : this(valueFactory, LazyThreadSafetyMode.ExecutionAndPublication) { }

        public ResettableLazy(Func<T> valueFactory, LazyThreadSafetyMode mode) : this(valueFactory, mode, null) { }

        private readonly object syncLock = new object();

        public ResettableLazy(Func<T> valueFactory, LazyThreadSafetyMode mode, Type declaringType = null)
        {
            this.mode = mode;
            this.valueFactory = valueFactory ?? throw new ArgumentNullException(nameof(valueFactory));
            // Defaults to the declaring type of the factory delegate's method.
            this.declaringType = declaringType ?? valueFactory.Method.DeclaringType;
        }

        public Type DeclaringType => declaringType;

        public T Value
        {
            get
            {
                var cache = box;
                if (cache is object)
                    return cache.Value;

                switch (mode)
                {
                    case LazyThreadSafetyMode.ExecutionAndPublication:
                        // Checks box again under the lock so that only one thread runs the factory
                        // per reset cycle. Other threads wait and then get that thread's result.
                        lock (syncLock)
                        {
                            cache = box;

                            if (cache != null)
                                return cache.Value;

                            box = new Box(valueFactory.Invoke());
                            return box.Value;
                        }
                    case LazyThreadSafetyMode.PublicationOnly:
                        // Runs the factory outside the lock, so concurrent readers may each run
                        // it. The first value stored wins, and the other values are discarded.
                        T tempValue = valueFactory.Invoke();

                        lock (syncLock)
                        {
                            cache = box;

                            if (cache != null)
                                return cache.Value;

                            box = new Box(tempValue);
                            return box.Value;
                        }
                    case LazyThreadSafetyMode.None:
                    default:
                        // No locking: every read that finds box null runs the factory and
                        // overwrites box.
                        Box temp = new Box(valueFactory.Invoke());
                        box = temp;
                        return temp.Value;
                }
            }
        }

        public void Load()
        {
            var voidValue = Value;
        }

        public bool IsValueCreated { get { return box != null; } }

        public void Reset()
        {
            if (mode != LazyThreadSafetyMode.None)
            {
                // In the locked modes, Reset waits for a running ExecutionAndPublication factory
                // call to finish before it clears the value.
                lock (syncLock)
                {
                    box = null;
                }
            }
            else
            {
                box = null;
            }
        }

        private class Box
        {
            public readonly T Value;

            public Box(T value)
            {
                Value = value;
            }
        }
    }
}
