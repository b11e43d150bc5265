/*
 * Coordinates one ticket submit between a caller and the ticket view model. Submit takes a lock,
 * hands this object to the view model as its update service, and returns a task that completes
 * once the view model either supplies a ticket through Update or finishes its own submit. The
 * caller gets a ResolveTicketSubmitResultContext and answers through it, which completes the task
 * Update returned to the view model. The two completion-source fields are shared by Submit,
 * OnSubmit and Update, so Update only works while a Submit is in progress.
 */
using Nito.AsyncEx;
using CyroRex.Common;
using CyroRex.mPOS.Core.Models;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels;
using CyroRex.Threading.Tasks.Extensions;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.Services
{
    internal sealed class TicketSubmitCompletionSourceContext : Disposable, ITicketUpdateService
    {
        private AsyncLock? submitLocker = new AsyncLock();
        private ITicketViewModel? ticketViewModel;
        private IDisposable? submitLock;
        private TaskCompletionSource<Ticket>? getTicketCompletionSource;
        private TaskCompletionSource<Ticket?>? submitTicketCompletionSource;

        /// <summary>
        /// Instanciates a new <see cref="TicketSubmitCompletionSourceContext"/> instance.
        /// </summary>
        /// <param name="ticketViewModel">Ticket view model instance.</param>
        /// <exception cref="ArgumentNullException"><paramref name="ticketViewModel" /> is <see langword="null" /> (<see langword="Nothing" /> in Visual Basic).</exception>
        public TicketSubmitCompletionSourceContext(ITicketViewModel ticketViewModel)
        {
            this.ticketViewModel = ticketViewModel ?? throw new ArgumentNullException(nameof(ticketViewModel));
        }

        /// <summary>
        /// Submits a ticket for update.
        /// </summary>
        /// <param name="cancellationToken">Token to signal the cancellation of an asynchronous operation.</param>
        /// <returns>A task that represents the submit ticket operation.</returns>
        public Task<ResolveTicketSubmitResultContext> Submit(CancellationToken cancellationToken)
        {
            ThrowIfDisposed();

            var tcs = new TaskCompletionSource<ResolveTicketSubmitResultContext>();

            // This is the synchronous Lock overload, so a second Submit blocks its calling thread
            // until the previous lock is disposed by the continuation below.
            submitLock = submitLocker.Lock(cancellationToken);

            getTicketCompletionSource = new TaskCompletionSource<Ticket>();
            submitTicketCompletionSource = new TaskCompletionSource<Ticket?>();

            var firstSubmitTask = getTicketCompletionSource.Task;

            var secondSubmitTask = ticketViewModel!.Submit(this, cancellationToken);
            secondSubmitTask.OnSuccess(OnSubmit);
            secondSubmitTask.OnError(ex => tcs.TrySetException(ex));
            secondSubmitTask.OnCancelled(() => tcs.TrySetCanceled());
            // The lock is released on any outcome of the view model submit, not when the caller
            // later resolves the result context.
            secondSubmitTask.OnCompleted(() => submitLock!.Dispose());

            // The submitTicketCompletionSource field is read when this callback runs, not when
            // Submit started.
            firstSubmitTask.OnSuccess(ticket => tcs.TrySetResult(new ResolveTicketSubmitResultContext(ticket, submitTicketCompletionSource!)));
            firstSubmitTask.OnError(ex => tcs.TrySetException(ex));
            firstSubmitTask.OnCancelled(t => tcs.TrySetCanceled());

            return tcs.Task;
        }

        private void OnSubmit()
        {
            // If the view model finishes without calling Update, the caller still gets a context,
            // but with a null ticket, so its Resolve, Fail and Cancel throw.
            getTicketCompletionSource?.TrySetResult(null!);
        }

        #region ITicketUpdateService members

        Task<Ticket?> ITicketUpdateService.Update(Ticket ticket, CancellationToken token)
        {
            var submitTicketCompletionSource = new TaskCompletionSource<Ticket?>();

            // SetResult and SetCanceled throw if getTicketCompletionSource is already complete, so
            // Update must be called at most once per Submit and before the view model submit task
            // succeeds.
            if (token.IsCancellationRequested)
            {
                submitTicketCompletionSource.SetCanceled();
                getTicketCompletionSource!.SetCanceled();
            }
            else
            {
                if (ticket == null)
                {
                    // A null ticket completes the awaiting source with null at once, because the
                    // caller's context will hold no ticket to resolve it with.
                    this.submitTicketCompletionSource!.SetResult(null);
                }

                getTicketCompletionSource!.SetResult(ticket!);
                this.submitTicketCompletionSource = submitTicketCompletionSource;
            }

            return submitTicketCompletionSource.Task;
        }
        #endregion

        protected override void DisposeManaged()
        {
            submitLocker = null;
            ticketViewModel = null;
            getTicketCompletionSource = null;
            submitTicketCompletionSource = null;
        }
    }
}
