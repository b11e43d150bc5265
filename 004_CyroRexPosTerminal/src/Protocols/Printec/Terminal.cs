/*
 * Printec terminal front end. Each public operation builds one PrintecRequestMessage and sends it
 * through the injected transport, then returns the PrintecResponseMessage the transport produces.
 * The constructor rejects a null transport. The class holds no other state, so calls share only
 * that transport.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using CyroRex.PosTerminal.Protocols.Printec.Models;

namespace CyroRex.PosTerminal.Protocols.Printec
{
    public class Terminal
    {
        private readonly ITransport<PrintecResponseMessage> transport;

        public Terminal(ITransport<PrintecResponseMessage> transport)
        {
            this.transport = transport ?? throw new ArgumentNullException(nameof(transport));
        }

        public Task<PrintecResponseMessage> SaleAsync(ulong amount, CancellationToken cancellationToken)
        {
            var requestMessage = new PrintecRequestMessage(TransactionTypes.Sale, amount);
            return this.ExecuteAsync(requestMessage, cancellationToken);
        }

        /// <summary>
        /// Sends the PreviousTransactionResult type with the amount as a fixed parameter, the same
        /// shape as a sale.
        /// </summary>
        public Task<PrintecResponseMessage> GetPreviousTransactionResultAsync(ulong amount, CancellationToken cancellationToken)
        {
            var requestMessage = new PrintecRequestMessage(TransactionTypes.PreviousTransactionResult, amount);
            return this.ExecuteAsync(requestMessage, cancellationToken);
        }

        public Task<PrintecResponseMessage> RefundAsync(ulong amount, CancellationToken cancellationToken)
        {
            var requestMessage = new PrintecRequestMessage(TransactionTypes.Refund, amount);
            return this.ExecuteAsync(requestMessage, cancellationToken);
        }

        public Task<PrintecResponseMessage> CancellationAsync(ulong amount, CancellationToken cancellationToken)
        {
            var requestMessage = new PrintecRequestMessage(TransactionTypes.Cancellation, amount);
            return this.ExecuteAsync(requestMessage, cancellationToken);
        }

        public Task<PrintecResponseMessage> ClosureAsync(CancellationToken cancellationToken)
        {
            // Closure and subtotals requests carry only the transaction type character as a fixed
            // parameter.
            var requestMessage = new PrintecRequestMessage(TransactionTypes.Closure);
            return this.ExecuteAsync(requestMessage, cancellationToken);
        }

        public Task<PrintecResponseMessage> SubtotalsAsync(CancellationToken cancellationToken)
        {
            var requestMessage = new PrintecRequestMessage(TransactionTypes.Subtotals);
            return this.ExecuteAsync(requestMessage, cancellationToken);
        }

        public Task<PrintecResponseMessage> GetTransactionAsync(ulong transactionPosition, CancellationToken cancellationToken)
        {
            // The position goes in the TransactionNumber optional field, not in the fixed
            // parameters. The fixed list holds only the TransactionList character.
            var requestMessage = new PrintecRequestMessage(TransactionTypes.TransactionList)
            {
                TransactionNumber = transactionPosition
            };
            return this.ExecuteAsync(requestMessage, cancellationToken);
        }

        public Task<PrintecResponseMessage> LoyaltyTransactionAsync(ulong amount, LoyaltyTransactionTypes loyaltyTransactionType, CancellationToken cancellationToken)
        {
            // The fixed parameters become type, loyalty type and amount, in that order.
            var requestMessage = new PrintecRequestMessage(TransactionTypes.LoyaltyTransaction, loyaltyTransactionType, amount);
            return this.ExecuteAsync(requestMessage, cancellationToken);
        }

        private async Task<PrintecResponseMessage> ExecuteAsync(PrintecRequestMessage request, CancellationToken cancellationToken)
        {
            // Awaits the transport's task and returns its result. Cancellation is left to the
            // transport through the token passed in.
            return await this.transport.ExecuteAsync(request, cancellationToken);
        }
    }
}
