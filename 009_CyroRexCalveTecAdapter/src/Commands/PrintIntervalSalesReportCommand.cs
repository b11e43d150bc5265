/*
 * Forwards the from and to dates given at construction to the service's FxRepIntervalAsync,
 * unchanged and in that order, along with the caller's cancellation token; the returned task
 * completes when that call does.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using CalveTec;
using JetBrains.Annotations;
using CyroRex.CalveTecAdapter.Commands.Abstraction;

namespace CyroRex.CalveTecAdapter.Commands
{
	[UsedImplicitly]
	internal sealed class PrintIntervalSalesReportCommand : ICommand
	{
		private readonly DateTime from;
		private readonly DateTime to;

		public PrintIntervalSalesReportCommand(DateTime from, DateTime to)
		{
			this.from = from;
			this.to = to;
		}

		public Task ExecuteAsync(CalveTecService service, CancellationToken cancellationToken)
		{
			return service.FxRepIntervalAsync(from, to, cancellationToken);
		}
	}
}
