/*
 * Holds the cash register and terminal device IDs used by a session. It also holds how long to
 * wait for a device response, which is 30 seconds when none is given.
 */
using CyroRex.PosTerminal.Prtc02.Models;
using System;

namespace CyroRex.PosTerminal.Prtc02
{
	public sealed class Prtc02TerminalSessionConfiguration
	{
		public Prtc02TerminalSessionConfiguration(DeviceId cashRegisterId, DeviceId terminalId, TimeSpan? deviceResponseTimeout = null)
        {
            CashRegisterId = cashRegisterId;
			TerminalId = terminalId;

			DeviceResponseTimeout = deviceResponseTimeout ?? TimeSpan.FromSeconds(30);
        }

		public DeviceId CashRegisterId { get; }
		public DeviceId TerminalId { get; }

		public TimeSpan DeviceResponseTimeout { get; }
	}
}
