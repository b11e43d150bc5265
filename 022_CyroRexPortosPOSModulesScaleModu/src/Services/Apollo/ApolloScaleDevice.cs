/*
 * Adapts the Apollo protocol to the shared measurement loop. It builds a SerialPort from settings
 * and hands it to ApolloScale with checksum verification turned off. A reading is accepted only
 * when the result is valid, stable and carries a weight.
 */
using Microsoft.Extensions.Logging;
using CyroRex.Portos.POS.Modules.ScaleModule.Configuration;
using CyroRex.PosScale.Protocols.Apollo;
using Prism.Events;
using System;
using System.IO.Ports;
using System.Threading;

namespace CyroRex.Portos.POS.Modules.ScaleModule.Services.Apollo
{
    internal sealed class ApolloScaleDevice : ScaleDeviceBase
    {
        private readonly SerialPort serialPort;
        private readonly ApolloScale device;

        public ApolloScaleDevice(
            ScaleModuleSettings settings,
            ILoggerFactory loggerFactory,
            IEventAggregator eventAggregator) : base(settings, CreateLogger(loggerFactory), eventAggregator)
        {
            if (settings is null) throw new ArgumentNullException(nameof(settings));

            this.serialPort = settings.GetSerialPort();
            var options = new ApolloScaleOptions() { VerifyChecksum = false };
            this.device = new ApolloScale(loggerFactory, this.serialPort, options);
        }

        /// <summary>
        /// Static, so the null check on loggerFactory runs while the base constructor's arguments
        /// are evaluated, before the constructor body executes.
        /// </summary>
        private static ILogger CreateLogger(ILoggerFactory loggerFactory)
        {
            if (loggerFactory is null) throw new ArgumentNullException(nameof(loggerFactory));

            return loggerFactory.CreateLogger<ApolloScaleDevice>();
        }

        protected override decimal? GetValidWeightOrDefault(CancellationToken cancellationToken)
        {
            ApolloScaleMeasureResult measureResult = this.device.Measure(cancellationToken);

            // Any invalid, unstable or weightless reading yields null, which makes the base loop
            // wait and measure again until its timeout.
            if (measureResult.IsValid is false || measureResult.IsStable is false || measureResult.Weight.HasValue is false)
                return default;

            return measureResult.Weight.Value;
        }

        public override void Dispose()
        {
            // Base disposal first ends the PLU subscription, so no new measurement starts on the
            // port being released.
            base.Dispose();

            this.serialPort.Dispose();
        }
    }
}
