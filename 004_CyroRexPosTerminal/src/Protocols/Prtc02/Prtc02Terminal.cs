using CyroRex.PosTerminal.Protocols.Prtc02.Models;
using CyroRex.PosTerminal.Transport;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CyroRex.PosTerminal.Protocols.Prtc02
{
    /// <summary>
    /// Builds Prtc02 requests for each terminal operation and passes them to the transport. Each
    /// call is one full exchange with the device.
    /// </summary>
    public class Prtc02Terminal
    {
        private readonly ITransport<Prtc02ResponseMessage> transport;

        public Prtc02Terminal(ITransport<Prtc02ResponseMessage> transport)
        {
            this.transport = transport ?? throw new ArgumentNullException(nameof(transport));
        }

        /// <summary>
        /// Start session command (P1·A0)
        /// </summary>
        /// <param name="sessionPacketHeader">Device id and workstation id</param>
        /// <param name="cancellationToken">Cancellation token for unfinished operation.</param>
        public Task<Prtc02ResponseMessage> StartSessionAsync(Prtc02SessionPacketHeader sessionPacketHeader, CancellationToken cancellationToken)
        {
            var request = new Prtc02RequestMessage(
                new Prtc02RequestMessageHeader(
                    sessionPacketHeader,
                    Prtc02Command.SessionStart, Prtc02Subcommand.None));

            return ExecuteAsync(request, cancellationToken);
        }

        /// <summary>
        /// Finish session command (P1·A1): This command closes actual session and saves current session 
        /// summaries into memory (both POS terminal and FinishSessionAsync operations have to be done 
        /// since some POS terminals require the TerminateSessionAsync operation to end session and others
        /// require the FinishSessionAsync, but do not support the TerminateSessionAsync command).
        /// </summary>
        /// <param name="sessionPacketHeader">Device id and workstation id</param>
        /// <param name="cancellationToken">Cancellation token for unfinished operation.</param>
        public Task<Prtc02ResponseMessage> FinishSessionAsync(Prtc02SessionPacketHeader sessionPacketHeader, CancellationToken cancellationToken)
        {
            // ComposedField is set to null so the converter skips it, which keeps it out of the
            // optional fields entirely.
            var request = new Prtc02RequestMessage(
                new Prtc02RequestMessageHeader(
                    sessionPacketHeader,
                    Prtc02Command.SessionFinish, Prtc02Subcommand.None))
            {
                ComposedField = null
            };

            return ExecuteAsync(request, cancellationToken);
        }

        /// <summary>
        /// Terminate session command (P1·A5): This command closes actual session and displays totals of the session
        /// (both POS terminal and FinishSessionAsync operations have to be done since some POS terminals require the 
        /// TerminateSessionAsync operation to end session and others require the FinishSessionAsync,
        /// but do not support the TerminateSessionAsync command).
        /// </summary>
        /// <param name="sessionPacketHeader">Device id and workstation id</param>
        /// <param name="cancellationToken">Cancellation token for unfinished operation.</param>
        public Task<Prtc02ResponseMessage> TerminateSessionAsync(Prtc02SessionPacketHeader sessionPacketHeader, CancellationToken cancellationToken)
        {
            var request = new Prtc02RequestMessage(
                new Prtc02RequestMessageHeader(
                    sessionPacketHeader,
                    Prtc02Command.SessionTermination, Prtc02Subcommand.None));

            return ExecuteAsync(request, cancellationToken);
        }

        /// <summary>
        /// All totals service request command (P1·A3 – P1·S2): This command closes the session and displays the sums that are 
        /// in a memory on the display of the POS terminal. 
        /// </summary>
        /// <param name="taskId">Identifier of the operation​</param>
        /// <param name="sessionPacketHeader">Device id and workstation id</param>
        /// <param name="cancellationToken">Cancellation token for unfinished operation.</param>
        public Task<Prtc02ResponseMessage> ClosureAsync(string taskId, Prtc02SessionPacketHeader sessionPacketHeader, CancellationToken cancellationToken)
        {
            // Service requests differ only in their subcommand and optional fields. A null or
            // empty TaskId is left out of the frame.
            var request = new Prtc02RequestMessage(
                new Prtc02RequestMessageHeader(
                    sessionPacketHeader,
                    Prtc02Command.ServiceRequest, Prtc02Subcommand.AllTotals))
            {
                TaskId = taskId
            };

            return ExecuteAsync(request, cancellationToken);
        }

        /// <summary>
        /// All subtotals service request command (P1·A3 – P1·S4): This command does not close the session and displays the payment summaries 
        /// (between FinishSessionAsync/ TerminateSessionAsync) that are in the memory.
        /// </summary>
        /// <param name="taskId">Identifier of the operation​</param>
        /// <param name="sessionPacketHeader">Device id and workstation id</param>
        /// <param name="cancellationToken">Cancellation token for unfinished operation.</param>
        public Task<Prtc02ResponseMessage> SubtotalsAsync(string taskId, Prtc02SessionPacketHeader sessionPacketHeader, CancellationToken cancellationToken)
        {
            var request = new Prtc02RequestMessage(
                new Prtc02RequestMessageHeader(
                    sessionPacketHeader,
                    Prtc02Command.ServiceRequest, Prtc02Subcommand.AllSubtotals))
            {
                TaskId = taskId
            };

            return ExecuteAsync(request, cancellationToken);
        }

        /// <summary>
        /// All line check service request command (P1·A3 – P1·S0): This command is used to check the connection between the POS terminal and the POS 
        /// application. Device is waiting for the expiration of AbortTimeout and automatically closes the session then.
        /// </summary>
        /// <param name="taskId">Identifier of the operation​</param>
        /// <param name="sessionPacketHeader">Device id and workstation id</param>
        /// <param name="cancellationToken">Cancellation token for unfinished operation.</param>
        public Task<Prtc02ResponseMessage> LineCheckAsync(string taskId, Prtc02SessionPacketHeader sessionPacketHeader, CancellationToken cancellationToken)
        {
            var request = new Prtc02RequestMessage(
                new Prtc02RequestMessageHeader(
                    sessionPacketHeader,
                    Prtc02Command.ServiceRequest, Prtc02Subcommand.AllLinesCheck))
            {
                TaskId = taskId
            };

            return ExecuteAsync(request, cancellationToken);
        }

        /// <summary>
        /// Card payment service request command (P1·A3 – P1·S6): This command initializes a card payment.
        /// </summary>
        /// <param name="amount">Payment amount (the last two digits represent halers)</param>
        /// <param name="mealAmount">Part of the payment amount which will be paid with meal vouchers</param>
        /// <param name="cashbackAmount">Part of the payment amount which will be paid with cash back</param>
        /// <param name="taskId">Identifier of the operation​</param>
        /// <param name="variableSymbol">Variable symbol</param>
        /// <param name="sessionPacketHeader">Device id and workstation id</param>
        /// <param name="cancellationToken">Cancellation token for unfinished operation.</param>
        public Task<Prtc02ResponseMessage> CardPaymentAsync(ulong amount, ulong? mealAmount, ulong? cashbackAmount, string taskId, string variableSymbol, Prtc02SessionPacketHeader sessionPacketHeader, CancellationToken cancellationToken)
        {
            var request = new Prtc02RequestMessage(
                new Prtc02RequestMessageHeader(
                    sessionPacketHeader,
                    Prtc02Command.ServiceRequest, Prtc02Subcommand.CardPayment))
            {
                Amount = amount,
                TaskId = taskId
            };
            // Amounts that are not supplied are never set, so those fields are not sent.
            if (mealAmount.HasValue)
            {
                request.MealAmount = mealAmount.Value;
            }
            if (cashbackAmount.HasValue)
            {
                request.CashBackAmount = cashbackAmount.Value;
            }
            // Null means the variable symbol is not set. An empty string is set, but the converter
            // still drops it.
            if (variableSymbol != null)
            {
                request.VariableSymbol = variableSymbol;
            }

            return ExecuteAsync(request, cancellationToken);
        }

        /// <summary>
        /// Card payment cancellation service request command (P1·A3 – P1·S8): This command provides cancellation of the payment.
        /// </summary>
        /// <param name="amount">Payment amount (the last two digits represent halers) the value in the EFT packet has to 
        /// be the same as the amount in the authorization packet.</param>
        /// <param name="taskId">Identifier of the operation​</param>
        /// <param name="transactionId">Original transaction identifier</param>
        /// <param name="variableSymbol">Variable symbol</param>
        /// <param name="sessionPacketHeader">Device id and workstation id</param>
        /// <param name="cancellationToken">Cancellation token for unfinished operation.</param>
        public Task<Prtc02ResponseMessage> CardPaymentCancellationAsync(ulong amount, string taskId, string transactionId, string variableSymbol, Prtc02SessionPacketHeader sessionPacketHeader, CancellationToken cancellationToken)
        {
            // TransactionId and VariableSymbol are assigned even when null or empty. In that case
            // the converter leaves them out of the frame.
            var request = new Prtc02RequestMessage(
                new Prtc02RequestMessageHeader(
                    sessionPacketHeader,
                    Prtc02Command.ServiceRequest, Prtc02Subcommand.CardCancellation))
            {
                Amount = amount,
                TaskId = taskId,
                TransactionId = transactionId,
                VariableSymbol = variableSymbol
            };

            return ExecuteAsync(request, cancellationToken);
        }
        /// <summary>
        /// Card payment refund service request command (P1·A3 – P1·S5): This command provides refunding of an amount that was paid by card.
        /// </summary>
        /// <param name="amount">Payment amount (the last two digits represent halers) the value in the EFT packet has to 
        /// be the same as the amount in the authorization packet.</param>
        /// <param name="taskId">Identifier of the operation​</param>
        /// <param name="variableSymbol">Variable symbol</param>
        /// <param name="sessionPacketHeader">Device id and workstation id</param>
        /// <param name="cancellationToken">Cancellation token for unfinished operation.</param>
        public Task<Prtc02ResponseMessage> CardPaymentRefundAsync(ulong amount, string taskId, string variableSymbol, Prtc02SessionPacketHeader sessionPacketHeader, CancellationToken cancellationToken)
        {
            var request = new Prtc02RequestMessage(
                new Prtc02RequestMessageHeader(
                    sessionPacketHeader,
                    Prtc02Command.ServiceRequest, Prtc02Subcommand.CardRefund))
            {
                Amount = amount,
                TaskId = taskId,
                VariableSymbol = variableSymbol
            };

            return ExecuteAsync(request, cancellationToken);
        }

        /// <summary>
        /// Card Totals service request command (P1·A3 – P1·S7): This command closes the card session, and 
        /// displays the sums of the EFT terminal that are in the memory.
        /// </summary>
        /// <param name="taskId">Identifier of the operation​</param>
        /// <param name="sessionPacketHeader">Device id and workstation id</param>
        /// <param name="cancellationToken">Cancellation token for unfinished operation.</param>
        public Task<Prtc02ResponseMessage> CardClosureAsync(string taskId, Prtc02SessionPacketHeader sessionPacketHeader, CancellationToken cancellationToken)
        {
            var request = new Prtc02RequestMessage(
                new Prtc02RequestMessageHeader(
                    sessionPacketHeader,
                    Prtc02Command.ServiceRequest, Prtc02Subcommand.CardTotals))
            {
                TaskId = taskId
            };

            return ExecuteAsync(request, cancellationToken);
        }

        /// <summary>
        /// Card Subtotals service request command (P1·A3 – P1·S9): This command doesn't close the card session, 
        /// and it displays the sums that are in the memory of the EFT terminal. 
        /// </summary>
        /// <param name="taskId">Identifier of the operation​</param>
        /// <param name="sessionPacketHeader">Device id and workstation id</param>
        /// <param name="cancellationToken">Cancellation token for unfinished operation.</param>
        public Task<Prtc02ResponseMessage> CardSubtotalsAsync(string taskId, Prtc02SessionPacketHeader sessionPacketHeader, CancellationToken cancellationToken)
        {
            var request = new Prtc02RequestMessage(
                new Prtc02RequestMessageHeader(
                    sessionPacketHeader,
                    Prtc02Command.ServiceRequest, Prtc02Subcommand.CardSubtotals))
            {
                TaskId = taskId
            };

            return ExecuteAsync(request, cancellationToken);
        }

        /// <summary>
        /// Card Linecheck service request command (P1·A3 – P1·SA): This command is used to check the connection between the EFT 
        /// terminal and the POS application (P1·A3).
        /// </summary>
        /// <param name="taskId">Identifier of the operation​</param>
        /// <param name="sessionPacketHeader">Device id and workstation id</param>
        /// <param name="cancellationToken">Cancellation token for unfinished operation.</param>
        public Task<Prtc02ResponseMessage> CardLineCheckAsync(string taskId, Prtc02SessionPacketHeader sessionPacketHeader, CancellationToken cancellationToken)
        {
            var request = new Prtc02RequestMessage(
                new Prtc02RequestMessageHeader(
                    sessionPacketHeader,
                    Prtc02Command.ServiceRequest, Prtc02Subcommand.CardLineCheck))
            {
                TaskId = taskId
            };

            return ExecuteAsync(request, cancellationToken);
        }

        /// <summary>
        /// Every public operation goes through this single point. The transport is responsible for
        /// serial access and retries.
        /// </summary>
        private Task<Prtc02ResponseMessage> ExecuteAsync(Prtc02RequestMessage request, CancellationToken cancellationToken)
        {
            return transport.ExecuteAsync(request, cancellationToken);
        }
    }
}
