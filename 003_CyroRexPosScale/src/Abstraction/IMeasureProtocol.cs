/*
 * Defines the request–response contract a scale protocol supplies: an optional handshake, the
 * measure command bytes, and frame completion with parsing.
 */
using System.Collections.Generic;
using System.IO.Ports;

namespace CyroRex.PosScale.Abstraction
{
    internal interface IMeasureProtocol<TMeasureResult>
    {
        void InitiateConnectionCheck(SerialPort serialPort);

        byte[] GetMeasureCommand();

        bool IsResponseComplete(IReadOnlyList<byte> data, out TMeasureResult result);
    }
}
