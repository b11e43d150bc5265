using System.Threading;
using System.Threading.Tasks;
using CalveTec;
using JetBrains.Annotations;
using CyroRex.CalveTecAdapter.Commands.Abstraction;

namespace CyroRex.CalveTecAdapter.Commands
{
	[UsedImplicitly]
	internal sealed class ReadCashRegisterCodeCommand : ICommand<string>
	{
		/// <summary>
		/// A register has its code once it is fiscalized; before that the result is null.
		/// </summary>
		public async Task<string> ExecuteAsync(CalveTecService service, CancellationToken cancellationToken)
		{
			var info = await service.FrInfoAsync(cancellationToken).ConfigureAwait(false);

			return info.Fiscalized && !string.IsNullOrWhiteSpace(info.SerialNumber) ? info.SerialNumber : null;
		}
	}
}
