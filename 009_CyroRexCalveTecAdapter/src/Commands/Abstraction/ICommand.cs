using System.Threading;
using System.Threading.Tasks;
using CalveTec;

namespace CyroRex.CalveTecAdapter.Commands.Abstraction
{
	/// <summary>
	/// A device operation that returns a value, run against a CalveTecService supplied per call.
	/// </summary>
	internal interface ICommand<T>
	{
		Task<T> ExecuteAsync(CalveTecService calveTecService, CancellationToken cancellationToken);
	}

	/// <summary>
	/// A device operation with no result.
	/// </summary>
	internal interface ICommand
	{
		Task ExecuteAsync(CalveTecService calveTecService, CancellationToken cancellationToken);
	}
}
