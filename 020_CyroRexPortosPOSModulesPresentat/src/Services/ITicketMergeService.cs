/*
 * Declares a three-way ticket merge over a common base, a local version and a remote version. It
 * also declares a disposable resolver that holds those three versions, raises Resolved when a
 * result is chosen, can be cancelled, and has a factory that creates it.
 */
using System;
using CyroRex.mPOS.Core.Models;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.Services
{
    public interface ITicketMergeService
    {
        Ticket Merge(Ticket baseModel, Ticket localModel, Ticket remoteModel);
    }

    public interface ITicketMergeConflictResolver : IDisposable
    {
        event EventHandler<MergeResolvedEventArgs<Ticket>> Resolved;

        Ticket Base { get; }

        Ticket Local { get; }

        Ticket Remote { get; }

        bool IsCancellationRequested { get; }

        void Resolve();

        void Resolve(Ticket result);

        void Cancel();
    }

    public interface ITicketMergeResolverFactory
    {
        ITicketMergeConflictResolver Create(Ticket baseModel, Ticket localModel, Ticket remoteModel);
    }
}
