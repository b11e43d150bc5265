/*
 * Reads a date and time from the register through FrRtcAsync and hands that task straight back.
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
	internal sealed class ReadDateTimeCommand : ICommand<DateTime>
	{
		public Task<DateTime> ExecuteAsync(CalveTecService service, CancellationToken cancellationToken)
		{
			// Not awaited here, so any failure or cancellation surfaces where the caller awaits.
			return service.FrRtcAsync(cancellationToken);
		}
	}
}
