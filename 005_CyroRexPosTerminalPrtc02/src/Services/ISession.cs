/*
 * Contract for one terminal session: it reports its state, runs service-request commands whose
 * results derive from ResultBase, closes asynchronously and pushes progress messages to
 * subscribers.
 */
using CyroRex.PosTerminal.Prtc02.Commands;
using CyroRex.PosTerminal.Prtc02.Models;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CyroRex.PosTerminal.Prtc02.Services
{
	/// <summary>
	/// Represents a prtc02 session.
	/// </summary>
	internal interface ISession : IObservable<ProgressMessage>
	{
		SessionState State { get; }

		Task<TResult> ExecuteAsync<TResult>(IServiceRequestCommand<TResult> command, CancellationToken cancellationToken)
			where TResult : ResultBase;

		Task CloseAsync(CancellationToken cancellationToken);
	}
}
