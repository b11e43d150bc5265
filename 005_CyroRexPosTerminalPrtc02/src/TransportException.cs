/*
 * Exception thrown when the device link fails, such as a rejected connection check, refused
 * request or unreadable response.
 */
using System;

namespace CyroRex.PosTerminal.Prtc02
{
    public sealed class TransportException : Exception
    {
        public TransportException(string message)
            : base(message)
        {

        }

        public TransportException(string message, Exception innerException)
            : base(message, innerException)
        {

        }
    }
}
