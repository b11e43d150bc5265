/*
 * Observes a scale that pushes 13-digit payloads, decoding them with the shared protocol instance.
 */
using Microsoft.Extensions.Logging;
using CyroRex.PosScale.Abstraction;
using System;
using System.IO.Ports;

namespace CyroRex.PosScale.Protocols.UniproxChecksum
{
    public sealed class UniproxChecksumObservableScale : ObservableScaleBase<UniproxChecksumData>
    {
        public UniproxChecksumObservableScale(ILoggerFactory loggerFactory, SerialPort serialPort)
            : base(loggerFactory, serialPort, UniproxChecksumObservableScaleProtocol.Instance)
        {
        }

        protected override void OnBeforeObserving(SerialPort serialPort)
        {
            base.OnBeforeObserving(serialPort);

            if (serialPort is null)
            {
                throw new ArgumentNullException(nameof(serialPort));
            }

            // Sets ReceivedBytesThreshold so the port raises DataReceived only once at least 15
            // bytes are buffered, making a whole payload more likely per event.
            serialPort.ReceivedBytesThreshold = UniproxChecksumObservableScaleProtocol.PayloadLength;
        }
    }
}
