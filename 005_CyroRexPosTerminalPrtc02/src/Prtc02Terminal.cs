/*
 * Public entry point that turns each terminal operation into a command object carrying a fresh
 * task id and runs it through a new session. The constructor builds one TCP/IP transport and
 * passes it, with the session settings and the shared encoding, to the session factory, so every
 * session it creates gets that same transport. ExecuteSingleCommand lets only one command run at a
 * time: it takes the lock, creates a session, subscribes the caller's observer to its progress,
 * executes the command, closes the session, and then releases the lock. Disposing the terminal
 * disposes the transport.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using CyroRex.PosTerminal.Prtc02.Commands;
using CyroRex.PosTerminal.Prtc02.Models;
using CyroRex.PosTerminal.Prtc02.Services;
using CyroRex.PosTerminal.Prtc02.Transport;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CyroRex.PosTerminal.Prtc02
{
    public sealed class Prtc02Terminal : IDisposable
    {
        /// <summary>
        /// Created once in the constructor and handed to the session factory; disposed together
        /// with the terminal.
        /// </summary>
        private readonly ITransport transport;
        private readonly ISessionFactory sessionFactory;

        /// <summary>
        /// Initial and maximum count of 1, so at most one ExecuteSingleCommand call is inside the
        /// try block at any moment; other callers wait asynchronously.
        /// </summary>
        private readonly SemaphoreSlim sessionLock = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Every public operation calls Next on this once to get the task id for the command it
        /// builds.
        /// </summary>
        private readonly ITaskIdGenerator taskIdGenerator;

        /// <summary>
        /// Uses NullLoggerFactory, so nothing is logged by the transport or the sessions.
        /// </summary>
        public Prtc02Terminal(Prtc02TerminalConfiguration configuration)
            : this(configuration, NullLoggerFactory.Instance)
        {

        }

        public Prtc02Terminal(Prtc02TerminalConfiguration configuration, ILoggerFactory loggerFactory)
        {
            Prtc02TerminalTransportConfiguration transportConfiguration = configuration.Transport;
            // The same Encoding is passed to the session factory below, so both layers encode and
            // decode bytes alike.
            this.transport = new TcpIpTransport(transportConfiguration.Encoding, transportConfiguration.IPEndPoint, transportConfiguration.AckTimeout, loggerFactory);

            this.taskIdGenerator = new TaskIdGenerator();

            Prtc02TerminalSessionConfiguration sessionConfiguration = configuration.Session;
            this.sessionFactory = new SessionFactory(transportConfiguration.Encoding, new SessionIdGenerator(), sessionConfiguration.CashRegisterId, sessionConfiguration.TerminalId, sessionConfiguration.DeviceResponseTimeout, this.transport, loggerFactory);
        }


        // Public interface

        public Task<TotalsResult> ClosureAsync(IObserver<ProgressMessage> observer, CancellationToken cancellationToken)
        {
            // The command, and so its task id, is built before the lock is awaited, so an id is
            // used up even if the wait is cancelled.
            ClosureCommand command = new ClosureCommand(taskIdGenerator.Next());
            return ExecuteSingleCommand(command, observer, cancellationToken);
        }

        public Task<LineCheckResult> LineCheckAsync(IObserver<ProgressMessage> observer, CancellationToken cancellationToken)
        {
            LineCheckCommand command = new LineCheckCommand(taskIdGenerator.Next());
            return ExecuteSingleCommand(command, observer, cancellationToken);
        }

        public Task<TotalsResult> SubtotalsAsync(IObserver<ProgressMessage> observer, CancellationToken cancellationToken)
        {
            SubtotalsCommand command = new SubtotalsCommand(taskIdGenerator.Next());
            return ExecuteSingleCommand(command, observer, cancellationToken);
        }


        /// <summary>
        /// Only amount is required; mealAmount, cashbackAmount and variableSymbol default to null
        /// and are passed to the command as they are.
        /// </summary>
        public Task<CardPaymentResult> PaymentAsync(IObserver<ProgressMessage> observer, ulong amount, CancellationToken cancellationToken, ulong? mealAmount = default, ulong? cashbackAmount = default, string? variableSymbol = default)
        {
            PaymentCommand command = new PaymentCommand(taskIdGenerator.Next(), amount, mealAmount, cashbackAmount, variableSymbol);
            return ExecuteSingleCommand(command, observer, cancellationToken);
        }

        public Task<PaymentCancellationResult> CancelLastPaymentAsync(IObserver<ProgressMessage> observer, ulong amount, string transactionId, string variableSymbol, CancellationToken cancellationToken)
        {
            PaymentCancellationCommand command = new PaymentCancellationCommand(taskIdGenerator.Next(), amount, transactionId, variableSymbol);
            return ExecuteSingleCommand(command, observer, cancellationToken);
        }
        
        public Task<PaymentRefundResult> RefundAsync(IObserver<ProgressMessage> observer, ulong amount, string variableSymbol, CancellationToken cancellationToken)
        {
            PaymentRefundCommand command = new PaymentRefundCommand(taskIdGenerator.Next(), amount, variableSymbol);
            return ExecuteSingleCommand(command, observer, cancellationToken);
        }

        public Task<TotalsResult> CardClosureAsync(IObserver<ProgressMessage> observer, CancellationToken cancellationToken)
        {
            CardClosureCommand command = new CardClosureCommand(taskIdGenerator.Next());
            return ExecuteSingleCommand(command, observer, cancellationToken);
        }

        public Task<TotalsResult> CardSubtotalsAsync(IObserver<ProgressMessage> observer, CancellationToken cancellationToken)
        {
            CardSubtotalsCommand command = new CardSubtotalsCommand(taskIdGenerator.Next());
            return ExecuteSingleCommand(command, observer, cancellationToken);
        }

        public Task<LineCheckResult> CardLineCheckAsync(IObserver<ProgressMessage> observer, CancellationToken cancellationToken)
        {
            CardLineCheckCommand command = new CardLineCheckCommand(taskIdGenerator.Next());
            return ExecuteSingleCommand(command, observer, cancellationToken);
        }

        // private methods

        private async Task<TResult> ExecuteSingleCommand<TResult>(IServiceRequestCommand<TResult> command, IObserver<ProgressMessage> observer, CancellationToken cancellationToken)
            where TResult : ResultBase
        {
            // If the token is cancelled while waiting, the exception is thrown before the try
            // block, so Release is correctly not called for a lock that was never taken.
            await sessionLock.WaitAsync(cancellationToken).ConfigureAwait(false);
            try
            {
                // A new session is created for every command; none is reused between calls.
                ISession session = sessionFactory.CreateSession();
                // Disposing the subscription at the end of the block detaches the observer,
                // whether the command succeeds or throws.
                using (var progressSubscription = session.Subscribe(observer))
                {
                    TResult result = await session.ExecuteAsync(command, cancellationToken).ConfigureAwait(false);
                    // Reached only when ExecuteAsync completes; if it throws, CloseAsync is
                    // skipped and the exception propagates after the subscription is disposed and
                    // the lock released.
                    await session.CloseAsync(cancellationToken).ConfigureAwait(false);
                    return result;
                }
            }
            finally
            {
                // Released in finally so a failed or cancelled command does not block every later
                // call.
                sessionLock.Release();
            }
        }

        #region IDisposable Support

        private bool disposedValue = false; // Aby rozpoznat nadbytečná volání

        private void Dispose(bool disposing)
        {
            // The flag turns repeated Dispose calls into no-ops, so the transport is disposed at
            // most once.
            if (!disposedValue)
            {
                if (disposing)
                {
                    transport.Dispose();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
