/*
 * Holds the two device IDs as strings and copies them into a library session configuration only
 * after validating both.
 */
using CyroRex.BrariVo.Configuration;
using CyroRex.BrariVo.Models;
using System;

namespace CyroRex.Portos.POS.Modules.PosTerminalModule.PosTerminals.BririBex.Configuration
{
    internal sealed class BrariVoSessionSettings
    {
        public string CashRegisterDeviceId { get; set; }
        public string PosTerminalDeviceId { get; set; }

        public void BindTo(AxaTerminalSessionConfiguration configuration)
        {
            if (configuration == null) throw new ArgumentNullException(nameof(configuration));

            // Both IDs are checked before either is assigned, so an invalid value throws
            // InvalidOperationException and leaves the configuration untouched.
            if (!DeviceId.IsValid(this.CashRegisterDeviceId))
                throw new InvalidOperationException("Cash register device ID configuration is invalid.");
            if (!DeviceId.IsValid(this.PosTerminalDeviceId))
                throw new InvalidOperationException("POS terminal device ID configuration is invalid.");

            // The explicit string-to-DeviceId conversions run only after both values have passed
            // DeviceId.IsValid.
            configuration.CashRegisterDeviceId = (DeviceId)this.CashRegisterDeviceId;
            configuration.PosTerminalDeviceId = (DeviceId)this.PosTerminalDeviceId;
        }
    }
}
