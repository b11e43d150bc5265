/*
 * Runs one request-response exchange with a device over a serial port, blocking the calling thread
 * throughout and returning an already completed task. ExecuteAsync opens the port if needed,
 * clears stale buffered bytes and performs an 0x05/0x06 handshake. It then resends the
 * converter-built frame until the device acknowledges it. Finally it polls for a reply the
 * converter judges complete, parses it, and acknowledges or refuses each received frame. Sending
 * and receiving each allow three attempts, and framing is left entirely to the converter.
 */
using Microsoft.Extensions.Logging;
using CyroRex.PosTerminal.Extensions;
using CyroRex.PosTerminal.Models;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CyroRex.PosTerminal.Transport
{
    public class SerialTransport<TMessage> : ITransport<TMessage>
        where TMessage : Message
    {
        private readonly ILogger logger;
        private readonly SerialPort serialPort;
        private readonly ICommandConverter<TMessage> commandConverter;

        /// <summary>
        /// Bounds send retries and receive retries separately, so one call can involve up to three
        /// sends and three received frames.
        /// </summary>
        private const int MessageTransferMaxAttempts = 3;

        private const byte ConnectionCheckRequest = 0x05;

        private const byte ConnectionCheckAccepted = 0x06;

        /// <summary>
        /// Same byte value as ConnectionCheckAccepted, so both handshakes are acknowledged with one
        /// byte.
        /// </summary>
        private const byte MessageTransferAccepted = 0x06;
        private const byte MessageTransferRefused = 0x21;

        public SerialTransport(
            ICommandConverter<TMessage> commandConverter,
            SerialPort serialPort,
            ILoggerFactory loggerFactory)
        {
            if (loggerFactory == null)
            {
                throw new ArgumentNullException(nameof(loggerFactory));
            }
            this.logger = loggerFactory.CreateLogger<SerialTransport<TMessage>>();
            this.commandConverter = commandConverter ?? throw new ArgumentNullException(nameof(commandConverter));
            this.serialPort = serialPort ?? throw new ArgumentNullException(nameof(serialPort));
        }

        /// <summary>
        /// Cancellation is checked only between steps and inside the send and receive loops; the
        /// token is not passed to the blocking single-byte reads, so a read already in progress is
        /// not interrupted.
        /// </summary>
        public Task<TMessage> ExecuteAsync(Message requestMessage, CancellationToken cancellationToken)
        {
            if (requestMessage == null) throw new ArgumentNullException(nameof(requestMessage));

            cancellationToken.ThrowIfCancellationRequested();
            EnsurePortIsOpen();

            cancellationToken.ThrowIfCancellationRequested();
            // Flushing and discarding both buffers before the handshake keeps bytes left over from
            // an earlier exchange from being taken as this exchange's acknowledgement or reply.
            serialPort.BaseStream.Flush();
            serialPort.DiscardInBuffer();
            serialPort.DiscardOutBuffer();

            ConnectionCheck();

            var requestCommand = commandConverter.GetCommand(requestMessage);

            SendRequestMessage(requestCommand, cancellationToken);

            var responseMessage = ReadResponseMessage(cancellationToken);

            // Everything above runs synchronously, so exceptions are thrown directly from
            // ExecuteAsync instead of being stored in the returned task.
            return Task.FromResult<TMessage>(responseMessage);
        }

        private void EnsurePortIsOpen()
        {
            if (false == serialPort.IsOpen)
            {
                serialPort.Open();
            }
        }

        private void ConnectionCheck()
        {
            logger.LogDebug("Sending connection check.");

            // connection check
            serialPort.WriteByte(ConnectionCheckRequest);
            try
            {
                // A TimeoutException from this read becomes an InvalidOperationException, and any
                // byte other than 0x06 is treated as a rejection.
                var connectionCheck = serialPort.ReadByte(5000);

                if (connectionCheck != ConnectionCheckAccepted)
                {
                    throw new InvalidOperationException("Device rejected connection check.");
                }
                logger.LogDebug("Connection accepted from device.");
            }
            catch (TimeoutException tEx)
            {
                throw new InvalidOperationException("Device did not respond to connection check.", tEx);
            }
        }

        private void SendRequestMessage(byte[] command, CancellationToken cancellationToken)
        {
            if (command == null)
            {
                throw new ArgumentNullException(nameof(command));
            }

            //Check if device confirm message transfer
            for (int i = 0; i < MessageTransferMaxAttempts; i++)
            {
                // Only the refusal byte leads to another send. Any other byte throws at once, and
                // an exception from the read itself is not caught here.
                logger.LogDebug("Attempt {attempt}/{maxAttempts} of message transfer.", i + 1, MessageTransferMaxAttempts);

                cancellationToken.ThrowIfCancellationRequested();
                logger.LogDebug("Sending {dataLength} byte(s) to device: {data}.", command.Length, command);
                serialPort.WriteBytes(command);

                //READ ACK BYTE
                var response = serialPort.ReadByte(10000);

                logger.LogDebug("Single byte has been read: {value}", response);
                switch (response)
                {
                    case MessageTransferAccepted:
                        logger.LogDebug("Attempt {attempt}/{maxAttempts}: Message transfer accepted!", i + 1, MessageTransferMaxAttempts);

                        // message transfer has been accepted
                        return;
                    case MessageTransferRefused:
                        logger.LogDebug("Attempt {attempt}/{maxAttempts}: Message transfer refused...", i + 1, MessageTransferMaxAttempts);

                        break;
                    default:
                        throw new InvalidOperationException($"Unexpected response from device.");
                }
            }
            // Reached only after three refusals in a row.
            throw new InvalidOperationException("Device is not accepted request message transfer.");
        }

        private TMessage ReadResponseMessage(CancellationToken cancellationToken)
        {
            Exception lastEx = null;
            for (int i = 1; i <= MessageTransferMaxAttempts; i++)
            {
                logger.LogDebug("Attempt {attempt}/{maxAttempts} of response transfer", i, MessageTransferMaxAttempts);

                // Called outside the try, so cancellation or a port error while waiting ends the
                // whole exchange instead of counting as a failed attempt.
                var data = WaitForData(cancellationToken);
                try
                {
                    var response = commandConverter.ParseResponse(data);

                    logger.LogDebug("Attempt {attempt}/{maxAttempts}: Response transfer successful. Sending 'message transfer accepted' signal to device.", i, MessageTransferMaxAttempts);

                    // Inside the try, so a failure writing this acknowledgement is also counted as
                    // a failed attempt.
                    serialPort.WriteByte(MessageTransferAccepted);

                    return response;
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "Attempt {attempt}/{maxAttempts}: Response transfer failed.", i, MessageTransferMaxAttempts);
                    lastEx = ex;
                    // The refusal asks the device to resend; it is not sent after the last
                    // attempt, because no further read would pick up the resend.
                    if (i < MessageTransferMaxAttempts)
                    {
                        serialPort.WriteByte(MessageTransferRefused);
                    }
                }
            }
            // The last parse or write failure is kept as the inner exception.
            throw new InvalidOperationException("Device response message cannot be retrieved.", lastEx);
        }


        private byte[] WaitForData(CancellationToken cancellationToken)
        {
            var responseData = new List<byte>();
            logger.LogDebug("Waiting for data ...");

            // WAIT FOR DATA
            while (true)
            {
                // The loop has no timeout of its own; it ends only when the converter reports a
                // complete frame or the token is cancelled.
                cancellationToken.ThrowIfCancellationRequested();

                if (serialPort.BytesToRead > 0)
                {
                    var bytes = serialPort.ReadBytes();

                    logger.LogDebug("Serial read {dataLength} byte(s): {data}", bytes.Length, bytes);

                    responseData.AddRange(bytes);

                    // The check might be interrupted by an request from the terminal (byte 5)  
                    //  We have to respond to this request in this point, and we have to continue with checks.
                    if (responseData.Count > 0 && responseData[0] == ConnectionCheckRequest)
                    {
                        logger.LogDebug("Device requires connection check. Sending 'connection check accepted' message.");

                        serialPort.WriteByte(ConnectionCheckAccepted);
                        responseData.Clear();
                    }
                }

                // Checked on every pass, including passes that read nothing.
                if (commandConverter.IsResponseComplete(responseData))
                {
                    logger.LogDebug("Complete message has been received! {count} byte(s) were evaluated as complete response.", responseData.Count);

                    break;
                }
                // Waits 300 milliseconds between polls, which also limits how quickly cancellation
                // is noticed.
                Thread.Sleep(300);
            }
            return responseData.ToArray();
        }
    }
}
