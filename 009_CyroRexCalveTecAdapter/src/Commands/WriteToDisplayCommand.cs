/*
 * Writes a text to one display line, sending the DisplayLine value as a short line number.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using CalveTec;
using JetBrains.Annotations;
using CyroRex.CalveTecAdapter.Commands.Abstraction;
using CyroRex.CalveTecAdapter.Models;

namespace CyroRex.CalveTecAdapter.Commands
{
	[UsedImplicitly]
	internal sealed class WriteToDisplayCommand : ICommand
	{
		private readonly DisplayLine line;
		private readonly DisplayText text;

		public WriteToDisplayCommand(DisplayLine line, DisplayText text)
		{
			this.line = line;
			// The text must be non-null, while the line value is stored without any range check.
			this.text = text ?? throw new ArgumentNullException(nameof(text));
		}

		public Task ExecuteAsync(CalveTecService service, CancellationToken cancellationToken)
		{
			return service.FDispAsync((short)line, text, cancellationToken);
		}

	}
}
