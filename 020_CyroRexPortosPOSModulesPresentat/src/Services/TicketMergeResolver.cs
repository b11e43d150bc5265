/*
 * Resolves a conflict between a base, a local and a remote ticket and reports the outcome through
 * the Resolved event. Resolve() either merges the three tickets through the merge service or, once
 * Cancel has been called, reports a null result. Resolve(Ticket) reports a result supplied by the
 * caller. The event is raised synchronously on the calling thread, and nothing happens if no
 * handler is attached.
 */
using CyroRex.Common;
using CyroRex.mPOS.Core.Models;
using System;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.Services
{
    /// <summary>
    /// Carries a resolved model; Result is fixed by the constructor, and the resolver here passes
    /// null when cancelled.
    /// </summary>
    public sealed class MergeResolvedEventArgs<TModel> : EventArgs
    {
        public TModel Result { get; private set; }

        public MergeResolvedEventArgs(TModel result)
        {
            Result = result;
        }
    }

    internal class TicketMergeResolver : Disposable, ITicketMergeConflictResolver
    {
        private readonly ITicketMergeService ticketMergeService;
        private bool isCancellationRequested = false;

        public event EventHandler<MergeResolvedEventArgs<Ticket>> Resolved;

        private TicketMergeResolver(ITicketMergeService ticketMergeService)
        {
            this.ticketMergeService = ticketMergeService;
        }

        public TicketMergeResolver(ITicketMergeService ticketMergeService, Ticket baseModel, Ticket localModel, Ticket remoteModel)
            : this(ticketMergeService)
        {
            // All three tickets are required; a null one throws ArgumentNullException in the
            // constructor.
            Base = baseModel ?? throw new ArgumentNullException(nameof(baseModel));
            Local = localModel ?? throw new System.ArgumentNullException(nameof(localModel));
            Remote = remoteModel ?? throw new System.ArgumentNullException(nameof(remoteModel));
        }

        public bool IsCancellationRequested
        {
            get => isCancellationRequested;
            // Cancellation is one-way: setting false after true throws, so a cancelled resolver
            // stays cancelled.
            private set
            {
                if (isCancellationRequested && value == false)
                {
                    throw new System.InvalidOperationException("Unable unset cancellation.");
                }

                isCancellationRequested = value;
            }
        }

        public Ticket Base { get; }

        public Ticket Local { get; }

        public Ticket Remote { get; }

        public void Cancel()
        {
            IsCancellationRequested = true;
        }

        public void Resolve()
        {
            // Cancellation is checked only here; Resolve(Ticket) still reports its result after
            // Cancel.
            if (IsCancellationRequested)
            {
                RaiseResolved(new MergeResolvedEventArgs<Ticket>(null));
                return;
            }

            var resolved = ticketMergeService.Merge(Base, Local, Remote);

            Resolve(resolved);
        }

        public void Resolve(Ticket result)
        {
            RaiseResolved(new MergeResolvedEventArgs<Ticket>(result));
        }

        private void RaiseResolved(MergeResolvedEventArgs<Ticket> args)
        {
            Resolved?.Invoke(this, args);
        }
    }
}
