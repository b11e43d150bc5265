/*
 * Queries the device's operating mode with FRMODEINFO and maps the single reply word to a
 * DeviceMode value.
 */
using System;
using System.Threading.Tasks;
using CalveTec;
using JetBrains.Annotations;
using CyroRex.CalveTecAdapter.Commands.Abstraction;
using CyroRex.CalveTecAdapter.Models;

namespace CyroRex.CalveTecAdapter.Commands
{
	[UsedImplicitly]
	internal sealed class ReadDeviceModeCommand : ICommand<DeviceMode>
	{
		public async Task<DeviceMode> ExecuteAsync(CalveTecService calveTecService, System.Threading.CancellationToken cancellationToken)
		{
			string response = await calveTecService.SendDataAsync("FRMODEINFO", true, cancellationToken).ConfigureAwait(false);

			// Response format: [ ECR, FP, PT ]
			switch (response)
			{
				// Matching is exact and case-sensitive, so a padded, lower-case or null reply
				// falls to default and throws.
				case "ECR":
					return DeviceMode.ECR;
				case "FP":
					return DeviceMode.FiscalPrinter;
				case "PT":
					return DeviceMode.PosTerminal;
				default:
					throw new InvalidOperationException($"Unknown device mode '{response}'.");
			}
		}
	}
}
