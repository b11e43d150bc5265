using System;
using System.Threading;
using System.Threading.Tasks;
using CyroRex.PosTerminal.Protocols.FirstData.Models;

namespace CyroRex.PosTerminal.Protocols.FirstData
{
    /// <summary>
    /// FirstData terminal facade. It supports only sale, refund and cancellation, each sent with an
    /// amount through the transport.
    /// </summary>
    public class Terminal
    {
        private readonly ITransport<FirstDataResponseMessage> transport;

        public Terminal(ITransport<FirstDataResponseMessage> transport)
        {
            this.transport = transport ?? throw new ArgumentNullException(nameof(transport));
        }

        /// <summary>
        /// Execute sale transaction on payment terminal.
        /// </summary>
        /// <param name="amount">Transaction amount.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Transaction response.</returns>
        public Task<FirstDataResponseMessage> SaleAsync(ulong amount, CancellationToken cancellationToken)
        {
            var requestMessage = new FirstDataRequestMessage(amount, TransactionTypes.Sale);
            return this.ExecuteAsync(requestMessage, cancellationToken);
        }

        /// <summary>
        /// Execute refund transaction on payment terminal.
        /// </summary>
        /// <param name="amount">Transaction amount.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Transaction response.</returns>
        public Task<FirstDataResponseMessage> RefundAsync(ulong amount, CancellationToken cancellationToken)
        {
            var requestMessage = new FirstDataRequestMessage(amount, TransactionTypes.Refund);
            return this.ExecuteAsync(requestMessage, cancellationToken);
        }

        /// <summary>
        /// Execute cancellation transaction on payment terminal.
        /// </summary>
        /// <param name="amount">Transaction amount.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Transaction response.</returns>
        public Task<FirstDataResponseMessage> CancellationAsync(ulong amount, CancellationToken cancellationToken)
        {
            var requestMessage = new FirstDataRequestMessage(amount, TransactionTypes.Cancellation);
            return this.ExecuteAsync(requestMessage, cancellationToken);
        }

        /// <summary>
        /// Returns the transport's task directly, without awaiting it here.
        /// </summary>
        private Task<FirstDataResponseMessage> ExecuteAsync(FirstDataRequestMessage request, CancellationToken cancellationToken)
        {
            return this.transport.ExecuteAsync(request, cancellationToken);
        }
    }
}
