// Stand-in for the maker's CyroRex.Threading.AsyncLazy<T>: a value loaded once in the background, loaded again after an error or an invalidation.
using System;
using System.IO;
using System.Threading.Tasks;

namespace CyroRex.Threading
{
    public class AsyncLazy<T>
    {
        private readonly Func<Task<T>> factory;
        private readonly Func<Exception, bool> errorHandler;
        private readonly object sync = new object();
        private Task<T> valueTask;
        private int version;

        /// <param name="errorHandler">Called with a load error; ValueError is raised for the errors it does not handle (returns false).</param>
        public AsyncLazy(Func<Task<T>> factory, Func<Exception, bool> errorHandler)
        {
            this.factory = factory ?? throw new ArgumentNullException(nameof(factory));
            this.errorHandler = errorHandler;
        }

        public event EventHandler<ValueCreatedEventArgs> ValueCreated;

        public event EventHandler<ErrorEventArgs> ValueError;

        public bool IsValueCreated => valueTask?.Status == TaskStatus.RanToCompletion;

        public bool HasError => valueTask?.IsFaulted == true;

        /// <summary>
        /// The value once loaded, else the default; the first read starts the load.
        /// </summary>
        public T Value
        {
            get
            {
                if (valueTask == null)
                    CreateValueAsync();

                return IsValueCreated ? valueTask.Result : default(T);
            }
        }

        /// <summary>
        /// Starts a load unless one is running or has succeeded, and returns it.
        /// </summary>
        public Task<T> CreateValueAsync()
        {
            lock (sync)
            {
                if (valueTask == null || valueTask.IsFaulted || valueTask.IsCanceled)
                    valueTask = LoadAsync(version);

                return valueTask;
            }
        }

        /// <summary>
        /// Forgets the value; a load still running ends without raising events.
        /// </summary>
        public void InvalidateValue()
        {
            lock (sync)
            {
                valueTask = null;
                version++;
            }
        }

        private async Task<T> LoadAsync(int loadVersion)
        {
            try
            {
                var value = await factory();
                if (loadVersion == version)
                    ValueCreated?.Invoke(this, new ValueCreatedEventArgs(value));

                return value;
            }
            catch (Exception ex) when (loadVersion == version)
            {
                if (errorHandler?.Invoke(ex) != true)
                    ValueError?.Invoke(this, new ErrorEventArgs(ex));

                throw;
            }
        }
    }
}
