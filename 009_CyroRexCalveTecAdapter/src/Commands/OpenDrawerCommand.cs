using System.Threading;
using System.Threading.Tasks;
using CalveTec;
using JetBrains.Annotations;
using CyroRex.CalveTecAdapter.Commands.Abstraction;
using CyroRex.CalveTecAdapter.Models;

namespace CyroRex.CalveTecAdapter.Commands
{
	[UsedImplicitly]
	internal sealed class OpenDrawerCommand : ICommand
	{
		private readonly OpenDrawerSignal signal;

		public OpenDrawerCommand(OpenDrawerSignal signal)
		{
			this.signal = signal;
		}

		/// <summary>
		/// The signal's value is the code the device opens the drawer with.
		/// </summary>
		public Task ExecuteAsync(CalveTecService service, CancellationToken cancellationToken)
		{
			return service.FtSignalAsync((short)signal, cancellationToken);
		}
	}
}
