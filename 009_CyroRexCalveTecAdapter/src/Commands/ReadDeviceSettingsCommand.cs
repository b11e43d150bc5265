/*
 * Reads device settings by delegating to FrInfoAsync and returns its FrInfoResult unchanged.
 */
using System.Threading.Tasks;
using CalveTec;
using JetBrains.Annotations;
using CyroRex.CalveTecAdapter.Commands.Abstraction;

namespace CyroRex.CalveTecAdapter.Commands
{
	[UsedImplicitly]
	internal sealed class ReadDeviceSettingsCommand : ICommand<FrInfoResult>
	{
		public Task<FrInfoResult> ExecuteAsync(CalveTecService service, System.Threading.CancellationToken cancellationToken)
		{
			return service.FrInfoAsync(cancellationToken);
		}
	}
}
