/*
 * Performs one request–response measurement over a serial port for a given protocol. Measure opens
 * the port if needed, clears stale bytes, lets the protocol run its handshake, writes the
 * protocol's command, then polls the port. Each polled chunk is appended to one growing buffer
 * until the protocol reports a complete frame. The protocol decides both when reading stops and
 * what result comes back, so this class holds no format knowledge.
 */
using Microsoft.Extensions.Logging;
using CyroRex.PosScale.Extensions;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;

namespace CyroRex.PosScale.Abstraction
{
    public abstract class ScaleBase
    {
        private readonly SerialPort serialPort;
        private readonly ILogger logger;

        /// <summary>
        /// Both arguments are required; the port may still be closed because Measure opens it on
        /// first use.
        /// </summary>
        internal ScaleBase(ILoggerFactory loggerFactory, SerialPort serialPort)
        {
            if (loggerFactory is null)
            {
                throw new ArgumentNullException(nameof(loggerFactory));
            }

            this.logger = loggerFactory.CreateLogger<ScaleBase>();

            this.serialPort = serialPort ?? throw new ArgumentNullException(nameof(serialPort));
        }

        internal TMeasureResult Measure<TMeasureResult>(IMeasureProtocol<TMeasureResult> protocol, CancellationToken cancellationToken)
        {
            if (protocol is null)
            {
                throw new ArgumentNullException(nameof(protocol));
            }

            EnsurePortIsOpen();

            cancellationToken.ThrowIfCancellationRequested();

            // Flushing and discarding both buffers before the handshake keeps bytes left from an
            // earlier exchange from being read as part of this response.
            serialPort.BaseStream.Flush();

            serialPort.DiscardInBuffer();
            serialPort.DiscardOutBuffer();

            // The handshake runs before the command is written, so a protocol can stop the
            // measurement by throwing here.
            protocol.InitiateConnectionCheck(serialPort);

            byte[] measureCommand = protocol.GetMeasureCommand();

            serialPort.WriteBytes(measureCommand);

            return ReadResponseMessage(protocol, cancellationToken);
        }

        private TMeasureResult ReadResponseMessage<TMeasureResult>(IMeasureProtocol<TMeasureResult> protocol, CancellationToken cancellationToken)
        {
            // Holds every byte received since the command was sent, so each completion check sees
            // the whole frame so far rather than only the latest chunk.
            var allMessages = new List<byte>();
            TMeasureResult result;

            do
            {
                cancellationToken.ThrowIfCancellationRequested();

                // With nothing buffered the loop sleeps 100 ms; continue in a do-while jumps to
                // the condition, so the protocol re-checks the unchanged buffer before the next
                // poll, and the cancellation check on each pass lets a caller stop waiting.
                if (serialPort.BytesToRead <= 0)
                {
                    logger.LogDebug("No data received from scale. Going to sleep for 100ms");
                    Thread.Sleep(100);
                    continue;
                }

                byte[] currentMessage = serialPort.ReadBytes();

                logger.LogDebug("{bytesToRead} byte(s) received from device (total {totalLength} byte(s) received), {hex}", currentMessage.Length, allMessages.Count + currentMessage.Length, BitConverter.ToString(currentMessage));
                allMessages.AddRange(currentMessage);

            } while (!protocol.IsResponseComplete(allMessages, out result));

            return result;
        }

        private void EnsurePortIsOpen()
        {
            if (!serialPort.IsOpen)
            {
                serialPort.Open();
            }
        }
    }
}
