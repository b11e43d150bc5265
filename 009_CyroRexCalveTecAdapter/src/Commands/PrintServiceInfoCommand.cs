using System.Threading;
using System.Threading.Tasks;
using CalveTec;
using JetBrains.Annotations;
using CyroRex.CalveTecAdapter.Commands.Abstraction;

namespace CyroRex.CalveTecAdapter.Commands
{
	[UsedImplicitly]
	internal sealed class PrintServiceInfoCommand : ICommand
	{
		/// <summary>
		/// The device prints the state of its link to the eKasa server; the reply itself carries nothing.
		/// </summary>
		public Task ExecuteAsync(CalveTecService service, CancellationToken cancellationToken)
		{
			return service.FtFisStateAsync(cancellationToken);
		}
	}
}
