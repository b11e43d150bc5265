/*
 * Wraps a ticket together with the completion source that the submitting side awaits, so whoever
 * receives it can finish that wait exactly once by resolving, failing or cancelling it.
 */
using CyroRex.Common;
using CyroRex.mPOS.Core.Models;
using System;
using System.Threading.Tasks;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.Services
{
    internal sealed class ResolveTicketSubmitResultContext : Disposable
    {
        private TaskCompletionSource<Ticket> tcs;

        /// <summary>
        /// The ticket may be null and construction still succeeds, but every completion method then
        /// throws, which is how a submit that produced no ticket reaches the caller.
        /// </summary>
        public ResolveTicketSubmitResultContext(Ticket ticket, TaskCompletionSource<Ticket> tcs)
        {
            Ticket = ticket;
            this.tcs = tcs ?? throw new ArgumentNullException(nameof(tcs));
        }

        public Ticket Ticket { get; private set; }

        public void Resolve(Ticket ticket)
        {
            ThrowIfDisposed();
            ThrowIfTicketNull();

            // TaskCompletionSource allows only one completion, so a second call to Resolve, Fail
            // or Cancel throws InvalidOperationException.
            tcs.SetResult(ticket);
        }

        public void Fail(Exception ex)
        {
            ThrowIfDisposed();
            ThrowIfTicketNull();

            tcs.SetException(ex);
        }

        public void Cancel()
        {
            ThrowIfDisposed();
            ThrowIfTicketNull();

            tcs.SetCanceled();
        }

        protected override void DisposeManaged()
        {
            Ticket = null;
            tcs = null;
        }

        private void ThrowIfTicketNull()
        {
            if (Ticket == null)
            {
                throw new InvalidOperationException("Ticket is not set.");
            }
        }
    }
}
