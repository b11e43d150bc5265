/*
 * Reads the eKasa state by delegating to FtEKasaStateAsync, passing the cancellation token
 * through.
 */
using System.Threading.Tasks;
using CalveTec;
using JetBrains.Annotations;
using CyroRex.CalveTecAdapter.Commands.Abstraction;

namespace CyroRex.CalveTecAdapter.Commands
{
	[UsedImplicitly]
	internal sealed class ReadEKasaStatusCommand : ICommand<FtEKasaState>
	{
		public Task<FtEKasaState> ExecuteAsync(CalveTecService service, System.Threading.CancellationToken cancellationToken)
		{
			return service.FtEKasaStateAsync(cancellationToken);
		}
	}
}
