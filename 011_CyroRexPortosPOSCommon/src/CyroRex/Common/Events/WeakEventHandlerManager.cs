/*
 * Keeps event subscribers as weak references to their delegates and calls the live ones, pruning
 * collected entries along the way. Adding checks the delegate's signature before storing it, and
 * removing drops both matching and dead entries. Only the delegate object is held weakly, so a
 * delegate that nothing else references can be collected and silently stop being called.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace CyroRex.Common.Events
{
    public static class WeakEventHandlerManager<TEventArgs> where TEventArgs : EventArgs
    {
        /// <summary>
        /// Captured once for each closed generic type, from whichever thread first touches that
        /// type. When it is non-null, every handler call is posted there asynchronously instead of
        /// run inline.
        /// </summary>
        private static readonly SynchronizationContext syncContext = SynchronizationContext.Current;

        public static void CallWeakReferenceHandlers(List<WeakReference> handlers, object sender, TEventArgs eventArgs)
        {
            if (handlers != null)
            {
                // Live delegates are copied into an array before any is invoked, so the loop is
                // not affected by handlers that add or remove subscriptions while they run.
                Delegate[] callees = new Delegate[handlers.Count];
                int count = 0;

                count = CleanupOldHandlers(handlers, callees, count);

                for (int i = 0; i < count; i++)
                {
                    CallHandler(callees[i], sender, eventArgs);
                }
            }
        }

        private static void CallHandler(Delegate @delegate, object sender, TEventArgs eventArgs)
        {
            if (@delegate != null)
            {
                if (syncContext != null)
                {
                    syncContext.Post(o => @delegate.DynamicInvoke(sender, eventArgs), null);
                }
                else
                {
                    @delegate.DynamicInvoke(sender, eventArgs);
                }
            }
        }

        private static int CleanupOldHandlers(List<WeakReference> handlers, Delegate[] callees, int count)
        {
            // Walks backwards so that RemoveAt does not shift unvisited entries. Live delegates
            // land in callees in reverse order: for example, [A, dead, C] gives callees [C, A]
            // with count 2 and leaves the list as [A, C].
            for (int i = handlers.Count - 1; i >= 0; i--)
            {
                Delegate handler = handlers[i].Target as Delegate;
                if (handler == null)
                {
                    handlers.RemoveAt(i);
                }
                else
                {
                    callees[count] = handler;
                    count++;
                }
            }

            return count;
        }

        public static void AddWeakReferenceHandler(ref List<WeakReference> handlers, Delegate @delegate, int defaultListSize)
        {
            if (handlers is null)
            {
                handlers = defaultListSize > 0 ? new List<WeakReference>(defaultListSize) : new List<WeakReference>();
            }

            var parameters = @delegate.GetMethodInfo().GetParameters();

            if (parameters.Length != 2)
                throw new ArgumentException("Delegate should contains exactly two arguments", "@delegate");

            if (parameters[0].ParameterType != typeof(object))
            {
                throw new ArgumentException("Invalid delegate provided", "@delegate");
            }

            // The second parameter only has to accept a TEventArgs, so a handler taking plain
            // EventArgs passes for any TEventArgs.
            if (parameters[1].ParameterType.GetTypeInfo().IsAssignableFrom(typeof(TEventArgs)) is false)
            {
                throw new ArgumentException("Invalid delegate provided", "@delegate");
            }

            handlers.Add(new WeakReference(@delegate));
        }

        public static void RemoveWeakReferenceHandler(List<WeakReference> handlers, Delegate @delegate)
        {
            if (handlers != null)
            {
                for (int i = handlers.Count - 1; i >= 0; i--)
                {
                    Delegate handler = handlers[i].Target as Delegate;
                    // Delegate equality compares target and method, so a newly created delegate
                    // for the same method still matches. Every matching entry is removed, not just
                    // the first.
                    if ((handler is null) || (handler == @delegate))
                    {
                        handlers.RemoveAt(i);
                    }
                }
            }
        }
    }
}
