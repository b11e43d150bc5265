/*
 * Sends FRSTAT and turns the multi-item reply into a DeviceStatus. The four mandatory items are
 * parsed strictly, and any failure throws. The two optional trailing eKasa items are copied only
 * when present.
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
	internal sealed class ReadDeviceStatusCommand : ICommand<DeviceStatus>
	{
		public async Task<DeviceStatus> ExecuteAsync(CalveTecService service, System.Threading.CancellationToken cancellationToken)
		{
			var data = await service.SendDataAsync("FRSTAT", true, cancellationToken).ConfigureAwait(false);

			return ParseResponse(data);
		}

		private DeviceStatus ParseResponse(string rawData)
		{
			if (string.IsNullOrWhiteSpace(rawData)) throw new ArgumentException("Invalid response message received from device.", nameof(rawData));

			// Response format: [ Status, Zrequired, Training, PrinterError, EKasaReceiptId?, EkasaStatus? ]
			var items = rawData.SplitToLines(StringSplitOptions.None);

			// Fewer than four items makes the reply unusable, while five or six items are
			// accepted.
			if (items.Count < 4) throw new InvalidOperationException($"At least 4 values expected in result. Got {items.Count}.");

			// Enum.TryParse accepts a member name or an integer, so "1" gives Opened, and an
			// integer that matches no member also parses.
			if (!Enum.TryParse(items[0], out ReceiptStatus receiptStatus)) throw new InvalidOperationException($"Value '{items[0]}' could not be parsed to receipt status");
			if (!int.TryParse(items[1], out var zRequired)) throw new InvalidOperationException($"Value '{items[1]}' could not be parsed to Z report requirement flag.");
			if (!int.TryParse(items[2], out var training)) throw new InvalidOperationException($"Value '{items[2]}' could not be parsed to training mode flag.");
			if (!Enum.TryParse(items[3], out PrinterErrorStatus printerError)) throw new InvalidOperationException($"Value '{items[3]}' could not be parsed to receipt status");

			// Both flags are true only for exactly 1, so "0" and "2" both give false.
			var result = new DeviceStatus {
				ReceiptStatus = receiptStatus,
				IsDailySalesReportRequired = zRequired == 1,
				IsInTraningMode = training == 1,
				PrinterErrorStatus = printerError
			};

			if (items.Count > 4)
				result.EkasaErrorReceiptUid = items[4];

			// A non-numeric sixth item is ignored without error, leaving EkasaErrorCode unset.
			if (items.Count > 5 && int.TryParse(items[5], out var ekasaError))
				result.EkasaErrorCode = ekasaError;

			return result;
		}
	}
}
