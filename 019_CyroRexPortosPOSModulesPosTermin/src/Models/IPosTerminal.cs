/*
 * Abstracts a payment terminal that reports whether refunds and storno are allowed, sends an
 * amount to pay, and rolls back the last transaction, cancellably.
 */
using CyroRex.Math;
using CyroRex.Portos.POS.Infrastructure.Events;
using System.Threading;
using System.Threading.Tasks;

namespace CyroRex.Portos.POS.Modules.PosTerminalModule.Models
{
    internal interface IPosTerminal
    {
        bool IsRefundEnabled { get; }

        bool IsStornoEnabled { get; }

        Task SendAmountToPayAsync(Money amount, PreviewTicketClosingContext closingContext,
            CancellationToken cancellationToken);

        Task RollbackLastTransactionAsync(Money amount, CancellationToken cancellationToken);
    }
}
