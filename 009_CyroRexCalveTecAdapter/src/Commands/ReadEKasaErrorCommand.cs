/*
 * Reads the last eKasa error and returns null when the receipt Uid is blank and the error code is
 * 0, so callers get null when neither value is set.
 */
using System.Threading.Tasks;
using CalveTec;
using JetBrains.Annotations;
using CyroRex.CalveTecAdapter.Commands.Abstraction;

namespace CyroRex.CalveTecAdapter.Commands
{
	[UsedImplicitly]
	internal sealed class ReadEKasaErrorCommand : ICommand<FtErrUidResult>
	{
		public async Task<FtErrUidResult> ExecuteAsync(CalveTecService service, System.Threading.CancellationToken cancellationToken)
		{
			var result = await service.FtErrUidAsync(cancellationToken).ConfigureAwait(false);

			return string.IsNullOrWhiteSpace(result.Uid) && result.EKasaError == 0 ? null : result;
		}
	}
}
