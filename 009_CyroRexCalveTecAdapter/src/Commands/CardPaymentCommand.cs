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
	internal sealed class CardPaymentCommand : ICommand<FtCardInfoResult>
	{
		private static readonly TimeSpan PollInterval = TimeSpan.FromMilliseconds(500);

		private readonly decimal amount;
		private readonly PaymentCardReference cardReference;

		public CardPaymentCommand(decimal amount, PaymentCardReference cardReference)
		{
			this.amount = amount;
			this.cardReference = cardReference;
		}

		/// <summary>
		/// Starts the payment under a new document UID, then asks the terminal's outcome under that UID
		/// until it is no longer in progress. A payment the device doesn't start returns its start status.
		/// </summary>
		public async Task<FtCardInfoResult> ExecuteAsync(CalveTecService service, CancellationToken cancellationToken)
		{
			var uid = Guid.NewGuid();
			await service.FtUidAsync(uid, cancellationToken).ConfigureAwait(false);

			var status = await service.FtCardStartAsync(amount, cardReference, cancellationToken).ConfigureAwait(false);
			if (status != CardPayStatus.Successful)
				return new FtCardInfoResult { Result = status };

			while (true)
			{
				var result = await service.FtCardInfoAsync(uid.ToString(), cancellationToken).ConfigureAwait(false);
				if (result.Result != CardPayStatus.InProgress)
					return result;

				await Task.Delay(PollInterval, cancellationToken).ConfigureAwait(false);
			}
		}
	}
}
