/*
 * Takes no input and only forwards to the service's FdCopyAsync, returning its task so the caller
 * awaits the device call directly.
 */
using System.Threading;
using System.Threading.Tasks;
using CalveTec;
using JetBrains.Annotations;
using CyroRex.CalveTecAdapter.Commands.Abstraction;

namespace CyroRex.CalveTecAdapter.Commands
{
	[UsedImplicitly]
	internal sealed class PrintLastReceiptCopyCommand : ICommand
	{
		public Task ExecuteAsync(CalveTecService service, CancellationToken cancellationToken)
		{
			return service.FdCopyAsync(cancellationToken);
		}
	}
}
