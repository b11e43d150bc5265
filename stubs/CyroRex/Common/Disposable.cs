// Stand-in for the maker's CyroRex.Common.Disposable: the dispose pattern its subclasses override.
using System;

namespace CyroRex.Common
{
    public abstract class Disposable : IDisposable
    {
        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            if (IsDisposed)
                return;

            IsDisposed = true;
            DisposeManaged();
            GC.SuppressFinalize(this);
        }

        protected virtual void DisposeManaged()
        {
        }

        protected void ThrowIfDisposed()
        {
            if (IsDisposed)
                throw new ObjectDisposedException(GetType().Name);
        }
    }
}
