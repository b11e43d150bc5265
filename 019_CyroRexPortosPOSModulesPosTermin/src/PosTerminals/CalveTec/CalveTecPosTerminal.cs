using System;
using System.Threading;
using System.Threading.Tasks;
using CalveTec;
using CyroRex.CalveTecAdapter;
using CyroRex.Math;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Modules.PosTerminalModule.Models;

namespace CyroRex.Portos.POS.Modules.PosTerminalModule.PosTerminals.CalveTec
{
    /// <summary>
    /// Card payment through the terminal attached to the CalveTec fiscal printer; a payment the
    /// terminal does not end as successful cancels the closing.
    /// </summary>
    internal sealed class CalveTecPosTerminal : PosTerminalBase, IPosTerminal
    {
        private readonly CalveTecDevice device;

        public CalveTecPosTerminal(CalveTecDevice device, IInteractionService interactionService)
            : base(interactionService)
        {
            this.device = device ?? throw new ArgumentNullException(nameof(device));
        }

        protected override async Task SendAmountToPay(Money amount, CancellationToken cancellationToken)
        {
            var result = await this.device.CardPaymentAsync(amount.Amount, cancellationToken).ConfigureAwait(false);

            if (result.Result != CardPayStatus.Successful)
            {
                throw new InvalidOperationException($"Platba kartou nebola úspešná ({result.Result}).");
            }
        }
    }
}
