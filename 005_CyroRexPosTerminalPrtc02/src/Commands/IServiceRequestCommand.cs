using CyroRex.PosTerminal.Prtc02.Models;
using CyroRex.PosTerminal.Prtc02.Models.Packets;

namespace CyroRex.PosTerminal.Prtc02.Commands
{
	/// <summary>
	/// Represents a standard prtc02 command.
	/// </summary>
	/// <typeparam name="T">
	/// Type of a response class.
	/// </typeparam>
	internal interface IServiceRequestCommand<T> : ICommand<T>
	{
		/// <summary>
		/// Gets taskid of the command.
		/// </summary>
		TaskId TaskId { get; }
	}
}
