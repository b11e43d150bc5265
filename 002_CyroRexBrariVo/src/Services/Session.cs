/*
 * Runs terminal commands over one transport connection and reports intermediate terminal messages
 * to observers. The first ExecuteAsync opens the transport and sends a session start. Each call
 * then advances the transaction id, sends the command and loops reading responses: info messages
 * are forwarded, data and value requests are forwarded and their answering command is sent back,
 * and a Resp or Realize message ends the loop. Any failure notifies observers with OnError, closes
 * the transport and marks the session closed; CloseAsync sends a session close with the last
 * response code and completes observers.
 */
using Microsoft.Extensions.Logging;
using CyroRex.BrariVo.Commands;
using CyroRex.BrariVo.Models;
using CyroRex.BrariVo.Transport;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CyroRex.BrariVo.Services
{
    internal sealed class Session : ISession, IObservable<ProgressMessage>
    {
        /// <summary>
        /// Incremented before each executed command and stamped on every request except session
        /// start and close, including answers to data and value requests.
        /// </summary>
        private TransactionId currentTransactionId;
        /// <summary>
        /// Response code of the last command whose response was processed, success or not; it is
        /// null before that, and CloseAsync then sends ResponseCode.Success.
        /// </summary>
        private ResponseCode lastResponseCode;
        private readonly SessionId id;
        private readonly DeviceId cashRegisterDeviceId;
        private readonly DeviceId posTerminalDeviceId;
        private readonly TimeSpan defaultResponseTimeout;
        private readonly ITransport transport;
        private readonly ILogger logger;

        private readonly List<IObserver<ProgressMessage>> observers;

        public Session(
            SessionId id,
            DeviceId cashRegisterDeviceId,
            DeviceId posTerminalDeviceId,
            TimeSpan defaultResponseTimeout,
            ITransport transport,
            ILoggerFactory loggerFactory)
        {
            this.id = id ?? throw new ArgumentNullException(nameof(id));
            this.cashRegisterDeviceId = cashRegisterDeviceId ?? throw new ArgumentNullException(nameof(cashRegisterDeviceId));
            this.posTerminalDeviceId = posTerminalDeviceId ?? throw new ArgumentNullException(nameof(posTerminalDeviceId));
            this.defaultResponseTimeout = defaultResponseTimeout;
            this.transport = transport ?? throw new ArgumentNullException(nameof(transport));

            this.logger = loggerFactory.CreateLogger<Session>();

            this.currentTransactionId = (TransactionId)0;
            this.observers = new List<IObserver<ProgressMessage>>();
        }

        /// <summary>
        /// Becomes Opened once the start command is sent, and Closed on close or on any execution
        /// error; a closed session can't run further commands.
        /// </summary>
        public SessionState State { get; private set; }

        public async Task<TResponse> ExecuteAsync<TResponse>(ICommand<TResponse> command, CancellationToken cancellationToken)
            where TResponse : FunctionCommandResult
        {
            if (command is null)
            {
                throw new ArgumentNullException(nameof(command));
            }

            try
            {
                // Opens lazily; if the session was already closed this throws
                // InvalidOperationException, which the catch below also reports to observers.
                await EnsureOpenedStateAsync(cancellationToken).ConfigureAwait(false);
                // Incremented before sending, so the command and every answer sent while it runs
                // carry the same new id.
                currentTransactionId++;
                await SendCommandAsync(command, cancellationToken).ConfigureAwait(false);
                // Waits until a Resp or Realize packet arrives; the caller's token is not passed
                // here, so only the per-read timeouts and the request answers bound this wait.
                var responsePacket = await ProcessProgressResponsesAsync(transport).ConfigureAwait(false);
                var result = command.ProcessResponse(responsePacket);

                logger.LogDebug("Command response processed.");
                lastResponseCode = result.ResponseCode;

                return result;
            }
            catch (Exception ex)
            {
                // Every failure, including timeouts and cancellation, ends the session: observers
                // get OnError, the transport is closed, and later calls fail the opened-state
                // check.
                logger.LogError(ex, "Error occured, terminating session execution.");
                RaiseError(ex);
                logger.LogDebug("Closing transport connection.");
                transport.Close();
                State = SessionState.Closed;

                throw;
            }
        }

        public async Task CloseAsync(CancellationToken cancellationToken)
        {
            // Nothing is sent if the session never opened or is already closed, and observers then
            // get no OnCompleted call.
            if (State != SessionState.Opened)
            {
                return;
            }

            logger.LogDebug("Closing session.");

            // Reports the last processed response code to the terminal, or Success if no command
            // has finished.
            var command = new SessionCloseCommand(lastResponseCode ?? ResponseCode.Success);
            await SendCommandAsync(command, cancellationToken).ConfigureAwait(false);

            State = SessionState.Closed;
            RaiseCompleted();
        }

        private async Task<ResponsePacket> ProcessProgressResponsesAsync(ITransport transport)
        {
            if (transport is null)
            {
                throw new ArgumentNullException(nameof(transport));
            }

            // Each read gets a fresh timeout: the default first, then whatever the previous info
            // message asked for.
            var responseTimeout = defaultResponseTimeout;

            while (true)
            {
                logger.LogDebug("Awaiting message from device (up to {responseTimeout} seconds).", responseTimeout.TotalSeconds);

                var cts = new CancellationTokenSource(responseTimeout);
                ResponsePacket responsePacket;

                try
                {
                    responsePacket = await transport.ReadAsync(cts.Token).ConfigureAwait(false);
                }
                catch (OperationCanceledException ex)
                {
                    // A timed-out read becomes an OperationCanceledException that names the wait
                    // time and keeps the original exception as its inner exception.
                    throw new OperationCanceledException($"Response from device not received after {responseTimeout.TotalSeconds} seconds.", ex, cts.Token);
                }

                // Packets whose device ids don't match this session's terminal and register throw
                // before their command id is examined.
                ValidateResponse(responsePacket);

                var responseCommandId = responsePacket.ResponseCommandId;
                ProgressMessage progressMessage;

                switch (responseCommandId)
                {
                    case ResponseCommandId.Info:
                        progressMessage = new InfoProgressMessage(responsePacket);
                        break;

                    case ResponseCommandId.DataRequest:
                        progressMessage = new DataRequestProgressMessage(responsePacket, defaultResponseTimeout);
                        break;

                    case ResponseCommandId.ValRequest:
                        progressMessage = new ValueRequestProgressMessage(responsePacket, defaultResponseTimeout);
                        break;

                    case ResponseCommandId.Resp:
                    case ResponseCommandId.Realize:
                        // A final response ends the loop and is handed to the command for parsing;
                        // progress messages never reach the command.
                        return responsePacket;

                    default:
                        // An unknown command id aborts the loop and, through ExecuteAsync's catch,
                        // the whole session.
                        throw new NotImplementedException($"Unknown response command ID {responseCommandId}.");
                }

                // Observers run on a thread-pool task that is awaited, so an exception thrown by
                // an observer propagates and ends the session.
                await Task.Run(() => RaiseProgress(progressMessage)).ConfigureAwait(false);

                // For example, an info message with TimeoutInSeconds 30 makes the next read wait
                // 30 seconds; a request message or a zero value restores the default.
                responseTimeout = progressMessage is RequestProgressMessage || progressMessage.TimeoutInSeconds == 0
                    ? defaultResponseTimeout
                    : TimeSpan.FromSeconds(progressMessage.TimeoutInSeconds);

                if (progressMessage is RequestProgressMessage requestProgressMessage)
                {
                    // Waits with no timeout for an observer to supply the answering command, sends
                    // it with no cancellation, and the loop then reads the terminal's next
                    // message.
                    var command = await requestProgressMessage.Task.ConfigureAwait(false);
                    await SendCommandAsync(command, CancellationToken.None).ConfigureAwait(false);
                }
            }
        }

        private void ValidateResponse(ResponsePacket responsePacket)
        {
            if (responsePacket is null)
            {
                throw new ArgumentNullException(nameof(responsePacket));
            }

            var sourceDeviceId = responsePacket.SourceDeviceId;

            // Responses must come from the configured terminal and be addressed to the configured
            // register; any mismatch raises AxaTerminalException.
            if (sourceDeviceId != posTerminalDeviceId)
            {
                throw new AxaTerminalException($"Payment terminal device ID mismatch. Expected: '{posTerminalDeviceId}', received: '{sourceDeviceId}'.");
            }

            var destinationDeviceId = responsePacket.DestinationDeviceId;

            if (destinationDeviceId != cashRegisterDeviceId)
            {
                throw new AxaTerminalException($"Cash register device ID mismatch. Expected: '{cashRegisterDeviceId}', received: '{destinationDeviceId}'.");
            }
        }

        private Task SendCommandAsync(ICommand command, CancellationToken cancellationToken)
        {
            if (command is null)
            {
                throw new ArgumentNullException(nameof(command));
            }

            var requestPacketBuilder = CreateRequestPacketBuilder();

            // Session start and close are sent without a transaction id; every other command,
            // including request answers, carries the current one.
            if (!(command is SessionStartCommand) && !(command is SessionCloseCommand))
            {
                requestPacketBuilder.SetTransactionId(currentTransactionId);
            }

            var requestPacket = command.GetRequestPacket(requestPacketBuilder);

            logger.LogInformation("Sending command {commandId}", requestPacket.RequestCommandId);

            // Returns the transport's task directly, so send errors surface at the caller's await.
            return transport.SendAsync(requestPacket, cancellationToken);
        }

        private async Task EnsureOpenedStateAsync(CancellationToken cancellationToken)
        {
            if (State == SessionState.Opened)
            {
                return;
            }

            // Closing is one-way: a closed session can't be reopened.
            if (State == SessionState.Closed)
            {
                throw new InvalidOperationException("The session has already been closed.");
            }

            logger.LogDebug("Opening transport connection.");
            // The transport opens before the start command, and State becomes Opened only after
            // that command is sent, so a failed open or send leaves it unopened here;
            // ExecuteAsync's catch then closes it.
            await transport.OpenAsync(cancellationToken).ConfigureAwait(false);

            var command = new SessionStartCommand();
            await SendCommandAsync(command, cancellationToken).ConfigureAwait(false);

            State = SessionState.Opened;
        }

        private RequestPacketBuilder CreateRequestPacketBuilder()
            => new RequestPacketBuilder(this.id, this.cashRegisterDeviceId, this.posTerminalDeviceId);

        public IDisposable Subscribe(IObserver<ProgressMessage> observer)
        {
            if (observer is null)
            {
                throw new ArgumentNullException(nameof(observer));
            }

            // Duplicate subscriptions are ignored, but each call still returns a new unsubscriber.
            if (!observers.Contains(observer))
            {
                observers.Add(observer);
            }

            return new Unsubscriber(observers, observer);
        }

        private void RaiseProgress(ProgressMessage progressMessage)
        {
            logger.LogDebug("Invoking observers OnNext method.");

            // Iterates over a snapshot, so observers can unsubscribe during the callback without
            // breaking the enumeration.
            foreach (var observer in observers.ToArray())
            {
                observer.OnNext(progressMessage);
            }
        }

        private void RaiseError(Exception error)
        {
            logger.LogDebug("Invoking observers OnError method.");

            foreach (var observer in observers.ToArray())
            {
                observer.OnError(error);
            }
        }

        private void RaiseCompleted()
        {
            logger.LogDebug("Invoking observers OnCompleted method.");

            foreach (var observer in observers.ToArray())
            {
                observer.OnCompleted();
            }
        }

        private class Unsubscriber : IDisposable
        {
            private bool disposedValue;

            private readonly List<IObserver<ProgressMessage>> observers;
            private readonly IObserver<ProgressMessage> observer;

            public Unsubscriber(List<IObserver<ProgressMessage>> observers, IObserver<ProgressMessage> observer)
            {
                this.observers = observers ?? throw new ArgumentNullException(nameof(observers));
                this.observer = observer ?? throw new ArgumentNullException(nameof(observer));
            }

            protected virtual void Dispose(bool disposing)
            {
                if (!disposedValue)
                {
                    if (disposing)
                    {
                        // Removal happens once; repeated Dispose calls do nothing.
                        observers.Remove(observer);
                    }

                    disposedValue = true;
                }
            }

            public void Dispose()
            {
                // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        }
    }
}
