/*
 * Adapts the Nixdorf protocol to the shared measurement loop by building a SerialPort from
 * settings and passing it to NixdorfScale.
 */
using Microsoft.Extensions.Logging;
using CyroRex.Portos.POS.Modules.ScaleModule.Configuration;
using CyroRex.PosScale.Protocols.Nixdorf;
using Prism.Events;
using System;
using System.IO.Ports;
using System.Threading;

namespace CyroRex.Portos.POS.Modules.ScaleModule.Services.Nixdorf
{
    internal sealed class NixdorfScaleDevice : ScaleDeviceBase
    {
        private readonly SerialPort serialPort;
        private readonly NixdorfScale device;

        public NixdorfScaleDevice(
            ScaleModuleSettings settings,
            ILoggerFactory loggerFactory,
            IEventAggregator eventAggregator) : base(settings, CreateLogger(loggerFactory), eventAggregator)
        {
            if (settings is null) throw new ArgumentNullException(nameof(settings));

            this.serialPort = settings.GetSerialPort();
            this.device = new NixdorfScale(loggerFactory, this.serialPort);
        }

        /// <summary>
        /// Static, so loggerFactory is checked while the base constructor's arguments are
        /// evaluated, before the body runs.
        /// </summary>
        private static ILogger CreateLogger(ILoggerFactory loggerFactory)
        {
            if (loggerFactory is null) throw new ArgumentNullException(nameof(loggerFactory));

            return loggerFactory.CreateLogger<NixdorfScaleDevice>();
        }

        protected override decimal? GetValidWeightOrDefault(CancellationToken cancellationToken)
        {
            NixdorfScaleMeasureResult measureResult = this.device.Measure(cancellationToken);

            // Only validity is checked here, unlike the Apollo device. A valid result's Weight is
            // returned as is, with no stability check.
            if (measureResult.IsValid is false)
                return default;

            return measureResult.Weight;
        }

        public override void Dispose()
        {
            // Ending the subscription first stops new measurements before the port is released.
            base.Dispose();

            this.serialPort.Dispose();
        }
    }
}
