/*
 * Wraps the generic module settings so the scale's keyed values can be read as typed properties,
 * each read through GetValue on every access.
 */
using CyroRex.Portos.POS.Infrastructure.Models;
using System.IO.Ports;

namespace CyroRex.Portos.POS.Modules.ScaleModule.Configuration
{
    internal sealed class ScaleModuleSettings : PosModuleSettings
    {
        public ScaleModuleSettings(PosModuleSettings baseSettings)
            : base(baseSettings)
        {
        }

        public string ScaleType => this.GetValue<string>("ScaleType", null);
        public string PortName => this.GetValue<string>("PortName", null);
        /// <summary>
        /// BaudRate is the only serial value with a non-null default, 9600. The other serial values
        /// default to null, so GetSerialPort leaves the SerialPort's own defaults in place.
        /// </summary>
        public int BaudRate => this.GetValue("BaudRate", 9600);
        public int? DataBits => this.GetValue<int?>("DataBits", null);
        public Parity? Parity => this.GetValue<Parity?>("Parity", null);
        public float? StopBits => this.GetValue<float?>("StopBits", null);
        public Handshake? FlowControl => this.GetValue<Handshake?>("FlowControl", null);
    }
}
