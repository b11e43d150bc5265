/*
 * Turns the session section of the terminal settings into a Prtc02TerminalSessionConfiguration. It
 * checks each device ID with DeviceId.IsValid and rejects a zero timeout, throwing
 * InvalidOperationException on the first failure, before it builds anything.
 * CsobPrtc02TerminalSettings.ToPrtc02TerminalConfiguration calls it.
 */
using System;
using CyroRex.PosTerminal.Prtc02;
using CyroRex.PosTerminal.Prtc02.Models;

namespace CyroRex.Portos.POS.Modules.PosTerminalModule.PosTerminals.CsobPrtc02.Configuration
{
    internal sealed class CsobPrtc02TerminalSessionSettings
    {
        public string CashRegisterDeviceId { get; set; }

        public string PosTerminalDeviceId { get; set; }

        public int DeviceResponseTimeoutSeconds { get; set; }

        internal Prtc02TerminalSessionConfiguration ToSessionConfiguration()
        {
            if (!DeviceId.IsValid(this.CashRegisterDeviceId))
            {
                throw new InvalidOperationException(
                    "Cash register device ID configuration is invalid.");
            }

            if (!DeviceId.IsValid(this.PosTerminalDeviceId))
            {
                throw new InvalidOperationException(
                    "POS terminal device ID configuration is invalid.");
            }

            // Only zero is rejected here.
            if (this.DeviceResponseTimeoutSeconds == 0)
            {
                throw new InvalidOperationException(
                    "Device resposne timeout configuration is invalid.");
            }

            // The setting is in whole seconds, so 30 becomes a 30-second TimeSpan.
            var timeout = TimeSpan.FromSeconds(this.DeviceResponseTimeoutSeconds);

            // The explicit casts turn the strings into DeviceId values only after both have passed
            // IsValid.
            var result = new Prtc02TerminalSessionConfiguration((DeviceId)this.CashRegisterDeviceId, (DeviceId)this.PosTerminalDeviceId, timeout);
            return result;
        }
    }
}
