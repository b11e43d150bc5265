/*
 * Drives one exchange with a payment terminal. The exchange opens with a session start, runs
 * service commands, and closes with a session finish that lists every completed task id, followed
 * by a session end. Each command is built into a request packet and sent over the shared
 * transport. Reads then loop until a final response arrives: info messages are passed to observers
 * and may change the wait time, and input requests wait for an answer that is sent back to the
 * device. The session tracks the packet id counter, its state and the completed task ids.
 * Observers receive progress messages, an error when execution fails, or completion when the
 * session closes.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using CyroRex.PosTerminal.Prtc02.Builders;
using CyroRex.PosTerminal.Prtc02.Commands;
using CyroRex.PosTerminal.Prtc02.Models;
using CyroRex.PosTerminal.Prtc02.Transport;

namespace CyroRex.PosTerminal.Prtc02.Services
{
    internal class Session : ISession, IObservable<ProgressMessage>
    {
        /// <summary>
        /// Packet id for the next request. It is advanced by two for each request built and reset
        /// to one past each received response's id.
        /// </summary>
        private PacketId nextRequestPacketId;
        private readonly System.Text.Encoding encoding;
        private readonly SessionId id;
        private readonly ITransport transport;
        private readonly DeviceId cashRegisterId;
        private readonly DeviceId terminalId;
        private readonly TimeSpan defaultResponseTimeout;
        private readonly ILogger logger;
        /// <summary>
        /// Task ids of successful commands, sent to the device in the session finish command on
        /// close.
        /// </summary>
        private readonly IList<TaskId> completedTaskIds;
        /// <summary>
        /// Subscribed observers. They are enumerated through a snapshot so that an observer can
        /// unsubscribe during a callback.
        /// </summary>
        private readonly List<IObserver<ProgressMessage>> observers;

        public Session(
            System.Text.Encoding encoding,
            SessionId id,
            DeviceId cashRegisterId,
            DeviceId terminalId,
            TimeSpan defaultResponseTimeout,
            ITransport transport,
            ILoggerFactory loggerFactory)
        {
            this.encoding = encoding ?? throw new ArgumentNullException(nameof(encoding));
            this.logger = loggerFactory.CreateLogger<Session>();
            this.completedTaskIds = new List<TaskId>();
            this.id = id;
            this.cashRegisterId = cashRegisterId;
            this.terminalId = terminalId;
            this.defaultResponseTimeout = defaultResponseTimeout;
            this.transport = transport;
            this.nextRequestPacketId = PacketId.First;
            this.observers = new List<IObserver<ProgressMessage>>();
        }

        /// <summary>
        /// Starts at the default SessionState value. EnsureOpenedAsync treats any state other than
        /// Opened and Closed as not yet opened.
        /// </summary>
        public SessionState State { get; private set; }

        /// <summary>
        /// Opens the session on first use, sends the command and returns its processed result. A
        /// non-success result becomes a CommandFailedException.
        /// </summary>
        public async Task<TResult> ExecuteAsync<TResult>(
            IServiceRequestCommand<TResult> command,
            CancellationToken cancellationToken) where TResult : ResultBase
        {
            if (command is null) throw new ArgumentNullException(nameof(command));

            try
            {
                // The first call sends the session start. Later calls return immediately while the
                // state is Opened.
                await this.EnsureOpenedAsync(cancellationToken).ConfigureAwait(false);

                var commandResponse = await this.SendAndProcessResponsesAsync(command, cancellationToken).ConfigureAwait(false);

                var commandResult = command.ProcessResponse(commandResponse);

                if (commandResult.Result != OperationResult.Success)
                {
                    throw CommandFailedException.Create(commandResult);
                }

                TaskId completedTaskId = command.TaskId;

                this.logger.LogDebug("Task with taskId {taskId} processed.", completedTaskId);

                // Only successful commands reach this point, so the finish command lists only
                // successful tasks.
                this.completedTaskIds.Add(completedTaskId);

                return commandResult;
            }
            catch (Exception exception)
            {
                // Any failure, including a cancellation or timeout, closes the session for good.
                // Later ExecuteAsync calls throw InvalidOperationException, and CloseAsync does
                // nothing because the state is no longer Opened. Observers get OnError and the
                // exception is rethrown unchanged.
                this.logger.LogError(exception, "Error occurred, terminating session execution.");

                this.State = SessionState.Closed;
                this.RaiseError(exception);
                throw;
            }
        }

        private async Task EnsureOpenedAsync(CancellationToken cancellationToken)
        {
            if (this.State == SessionState.Opened)
            {
                return;
            }

            // A closed session cannot be reopened; a new one must be created through the factory.
            if (this.State == SessionState.Closed)
            {
                throw new InvalidOperationException("The session has already been closed.");
            }

            this.logger.LogDebug("Opening session with id {id}.", this.id);

            var response = await this.SendAndProcessResponsesAsync(new SessionStartCommand(), cancellationToken).ConfigureAwait(false);

            // Any final response other than a start confirmation leaves the state unchanged and
            // throws. ExecuteAsync's catch then closes the session.
            if (response.Header.Command != ResponseCommandId.SessionStartConfirmed)
            {
                throw new InvalidOperationException("Unexpected command response when opening the session.");
            }

            this.State = SessionState.Opened;
        }

        /// <summary>
        /// Does nothing unless the session is Opened. An exception here propagates without being
        /// caught, so the state stays Opened and observers are not notified.
        /// </summary>
        public async Task CloseAsync(CancellationToken cancellationToken)
        {
            if (this.State != SessionState.Opened)
            {
                return;
            }

            this.logger.LogDebug("Closing session with id {id}.", this.id);

            var sessionFinishCommand = new SessionFinishCommand(this.completedTaskIds);
            var sessionFinishResponse = await this.SendAndProcessResponsesAsync(sessionFinishCommand, cancellationToken).ConfigureAwait(false);

            if (sessionFinishResponse.Header.Command != ResponseCommandId.SessionCompleteConfirmed)
            {
                throw new InvalidOperationException("Unexpected command response when closing the session.");
            }

            // The end command is sent without waiting for a reply, and only after the device
            // confirms completion.
            await this.SendCommandAsync(new SessionEndCommand(), cancellationToken).ConfigureAwait(false);

            this.State = SessionState.Closed;

            this.RaiseCompleted();
        }

        /// <summary>
        /// Sends the command, then reads packets until one of the final response kinds arrives.
        /// Each info or input packet received along the way is first passed to observers.
        /// </summary>
        private async Task<Models.Packets.ResponsePacket> SendAndProcessResponsesAsync(ICommand command, CancellationToken cancellationToken)
        {
            await this.SendCommandAsync(command, cancellationToken).ConfigureAwait(false);

            var responseTimeout = this.defaultResponseTimeout;

            while (true)
            {
                this.logger.LogDebug("Awaiting message from device (up to {responseTimeout} seconds).", responseTimeout.TotalSeconds);

                Models.Packets.ResponsePacket responsePacket;

                // A new token source for each read gives every wait its own timeout, which can
                // change between iterations.
                var cts = new CancellationTokenSource(responseTimeout);

                try
                {
                    responsePacket = await this.transport.ReadAsync(cts.Token).ConfigureAwait(false);
                }
                catch (OperationCanceledException exception)
                {
                    // The timeout is reported as an OperationCanceledException whose message gives
                    // the number of seconds waited.
                    throw new OperationCanceledException($"Response from device not received after {responseTimeout.TotalSeconds} seconds.", exception, cts.Token);
                }

                // The packet is checked against this session before its packet id is used to move
                // the request counter.
                this.ValidateResponse(responsePacket);

                // The response packet ID essentially should be incremented by one, but in some responses
                // it's actually incremented by two, so we continue from the received packet ID incremented by one.
                this.nextRequestPacketId = responsePacket.Header.PacketId + 1;

                ProgressMessage progressMessage;

                // Info and InputRequest keep the loop running. ServiceResponse,
                // SessionCompleteConfirmed and SessionStartConfirmed end it. Any other command
                // throws.
                switch (responsePacket.Header.Command)
                {
                    case ResponseCommandId.Info:
                        var infoProgressMessage = new InfoProgressMessage(responsePacket);
                        progressMessage = infoProgressMessage;

                        // A non-zero timeout from the device sets the next wait; for example, a 60
                        // s info message makes the following read wait 60 s. A missing or zero
                        // timeout returns the wait to the default.
                        if (infoProgressMessage.Timeout != null && infoProgressMessage.Timeout.Value != TimeSpan.Zero)
                        {
                            responseTimeout = infoProgressMessage.Timeout.Value;
                        }
                        else
                        {
                            responseTimeout = this.defaultResponseTimeout;
                        }

                        break;
                    case ResponseCommandId.InputRequest:
                        progressMessage = new InputRequestProgressMessage(responsePacket, this.defaultResponseTimeout);
                        break;
                    case ResponseCommandId.ServiceResponse:
                    case ResponseCommandId.SessionCompleteConfirmed:
                    case ResponseCommandId.SessionStartConfirmed:
                        return responsePacket;
                    default:
                        throw new NotImplementedException($"Unknown response command ID {responsePacket.Header.Command}.");
                }

                // Observers are called on a thread-pool thread, and the loop waits until all of
                // them have returned.
                await Task.Run(() => this.RaiseProgress(progressMessage)).ConfigureAwait(false);

                if (progressMessage is InputRequestProgressMessage inputRequestProgressMessage)
                {
                    this.logger.LogDebug("Awaiting response for input request progress message.");
                    // Blocks until the input request's task completes with the value chosen by
                    // whoever handles the message. The answer is then sent and the loop reads the
                    // device's next packet.
                    var selectedValue = await Task.Run(() => inputRequestProgressMessage.Task);

                    var responseCommand = new InputResponseCommand(inputRequestProgressMessage.TaskId, selectedValue);

                    this.logger.LogDebug("Sending response for input request progress message with selected value {selectedValue}", selectedValue);
                    await this.SendCommandAsync(responseCommand, cancellationToken).ConfigureAwait(false);
                }
            }
        }

        private void ValidateResponse(Models.Packets.ResponsePacket responsePacket)
        {
            if (responsePacket == null) throw new ArgumentNullException(nameof(responsePacket));

            // Replies must carry this session's id and must come from the terminal addressed to
            // the cash register, the reverse of outgoing requests.
            if (responsePacket.Header.SessionId != this.id)
            {
                throw new InvalidOperationException("The session ID of received packet does not match with current session id.");
            }

            if (responsePacket.Header.SourceId != this.terminalId)
            {
                throw new InvalidOperationException("The source ID of received packet does not match with terminal id.");
            }

            if (responsePacket.Header.DestinationId != this.cashRegisterId)
            {
                throw new InvalidOperationException("The destination ID of received packet does not match with cash register id.");
            }
        }

        /// <summary>
        /// Each command writes its own fields into a fresh builder that already carries the header
        /// values, so every send uses and advances the packet id counter.
        /// </summary>
        private async Task SendCommandAsync(ICommand command, CancellationToken cancellationToken)
        {
            var requestPacketBuilder = this.CreateRequestPacketBuilder();

            command.BindTo(requestPacketBuilder);

            var commandPacket = requestPacketBuilder.Build();

            await this.transport.SendAsync(commandPacket, cancellationToken).ConfigureAwait(false);
        }

        private RequestPacketBuilder CreateRequestPacketBuilder()
        {
            var requestPacketBuilder = new RequestPacketBuilder(
                this.encoding,
                ProtocolName.PRTC,
                (ProtocolVersion)2,
                this.cashRegisterId,
                this.terminalId,
                this.id,
                this.nextRequestPacketId);

            // The request packet ID essentially should be incremented by one, but in some requests
            // it's actually incremented by two, so for sure we set it to increment by two afterwards.
            this.nextRequestPacketId = this.nextRequestPacketId + 2;

            return requestPacketBuilder;
        }

        /// <summary>
        /// A duplicate subscription is ignored. Each call still returns its own unsubscriber, and
        /// disposing any of them removes the observer.
        /// </summary>
        public IDisposable Subscribe(IObserver<ProgressMessage> observer)
        {
            if (observer is null) throw new ArgumentNullException(nameof(observer));

            if (!this.observers.Contains(observer))
            {
                this.observers.Add(observer);
            }

            return new Unsubscriber(this.observers, observer);
        }

        private void RaiseProgress(ProgressMessage progressMessage)
        {
            this.logger.LogDebug("Invoking observers OnNext method.");
            // ToArray takes a snapshot, so an observer disposing its subscription inside OnNext
            // does not change the list being enumerated.
            foreach (var observer in this.observers.ToArray()) observer.OnNext(progressMessage);
        }

        private void RaiseError(Exception error)
        {
            this.logger.LogDebug("Invoking observers OnError method.");
            foreach (var observer in this.observers.ToArray()) observer.OnError(error);
        }

        private void RaiseCompleted()
        {
            this.logger.LogDebug("Invoking observers OnCompleted method.");
            foreach (var observer in this.observers.ToArray()) observer.OnCompleted();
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
                // The flag makes Dispose idempotent, so the observer is removed at most once for
                // each unsubscriber.
                if (!this.disposedValue)
                {
                    if (disposing)
                    {
                        // dispose managed state (managed objects).
                        this.observers.Remove(this.observer);
                    }

                    this.disposedValue = true;
                }
            }

            public void Dispose()
            {
                this.Dispose(true);
                GC.SuppressFinalize(this);
            }
        }
    }
}
