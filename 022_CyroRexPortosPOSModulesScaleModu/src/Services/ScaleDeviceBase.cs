/*
 * Shared behaviour for polled scales. Each instance subscribes to PLU selection in its constructor
 * and, for splittable PLUs, blocks to read a weight and writes it into the event payload as the
 * quantity. Subclasses supply one reading through GetValidWeightOrDefault, returning null when it
 * is unusable, and the base retries after a delay. Timeout, retry delay and minimum weight default
 * to 5000 ms, 250 ms and 0.006.
 */
using Microsoft.Extensions.Logging;
using CyroRex.Portos.POS.Infrastructure.Events;
using CyroRex.Portos.POS.Modules.ScaleModule.Configuration;
using Prism.Events;
using System;
using System.Threading;

namespace CyroRex.Portos.POS.Modules.ScaleModule.Services
{
    internal abstract class ScaleDeviceBase : IScaleDevice
    {
        private readonly TimeSpan timeout;
        private readonly TimeSpan measurementRetryDelay;
        private readonly decimal measurementMinWeight;
        private readonly ILogger logger;
        private readonly SubscriptionToken pluSelectedSubscriptionToken;

        public ScaleDeviceBase(ScaleModuleSettings settings, ILogger logger, IEventAggregator eventAggregator)
        {
            if (settings is null) throw new ArgumentNullException(nameof(settings));
            if (eventAggregator is null) throw new ArgumentNullException(nameof(eventAggregator));

            this.logger = logger ?? throw new ArgumentNullException(nameof(logger));

            var timeoutInMilliseconds = settings.GetValue("MeasurementTimeout", 5000);
            this.timeout = TimeSpan.FromMilliseconds(timeoutInMilliseconds);

            var retryDelayInMilliseconds = settings.GetValue("MeasurementRetryDelay", 250);
            this.measurementRetryDelay = TimeSpan.FromMilliseconds(retryDelayInMilliseconds);

            this.measurementMinWeight = settings.GetValue("MeasurementMinWeight", 0.006m);

            // Subscribed with a strong reference on the default publisher thread, so the publisher
            // waits for the whole measurement, up to the timeout.
            this.pluSelectedSubscriptionToken = eventAggregator
                .GetEvent<PluSelectedEvent>()
                .Subscribe(this.OnPluSelected, true);
        }

        private void OnPluSelected(EventContext<PluSelectedEventArgs> e)
        {
            if (e is null)
                throw new ArgumentNullException(nameof(e));

            if (!e.Payload.Plu.IsSplittable)
                return;

            // On failure the payload quantity stays as the publisher set it.
            if (this.TryMeasureValidNonZeroQuantity(out decimal quantity))
                e.Payload.Quantity = quantity;
        }

        private bool TryMeasureValidNonZeroQuantity(out decimal weight)
        {
            // The token only cancels what observes it. Thread.Sleep below does not, so the loop
            // ends on timeout only when GetValidWeightOrDefault throws OperationCanceledException
            // or TimeoutException.
            var cancellationTokenSource = new CancellationTokenSource(this.timeout);
            CancellationToken cancellationToken = cancellationTokenSource.Token;

            try
            {
                while (true)
                {
                    decimal? weight2 = this.GetValidWeightOrDefault(cancellationToken);

                    if (weight2.HasValue)
                    {
                        weight = weight2.Value;

                        // Abs compares the reading by magnitude. With the 0.006 default, -0.010
                        // succeeds, while 0.004 returns false at once without retrying.
                        bool isAboveMinWeight = System.Math.Abs(weight) >= this.measurementMinWeight;
                        if (!isAboveMinWeight)
                            this.logger.LogDebug(
                                "Scale device provided measurement result under minimum weight ({measurementMinWeight}). Measurement result will not be considered as successful.",
                                this.measurementMinWeight);

                        // On false the out weight still holds the small reading, but OnPluSelected
                        // ignores it.
                        return isAboveMinWeight;
                    }

                    this.logger.LogDebug(
                        "Scale device provided unstable and/or invalid measurement result. Measurement will be repeated after {measurementRetryDelay}ms delay.",
                        this.measurementRetryDelay.TotalMilliseconds);
                    Thread.Sleep(this.measurementRetryDelay);
                }
            }
            catch (Exception ex) when (ex is OperationCanceledException || ex is TimeoutException)
            {
                this.logger.LogDebug(
                    "Scale device did not provide stable and valid measurement result. Operation has been cancelled after {timeout}ms",
                    this.timeout.TotalMilliseconds);
            }
            catch (Exception ex)
            {
                // Any other failure is logged as an error and reported as no measurement rather
                // than reaching the event publisher.
                this.logger.LogError(ex, "Unknown error when reading measurement result.");
            }

            weight = default;
            return false;
        }

        /// <summary>
        /// Returns one usable weight, or null to request another attempt; throwing on cancellation
        /// is what ends the loop at the timeout.
        /// </summary>
        protected abstract decimal? GetValidWeightOrDefault(CancellationToken cancellationToken);

        public virtual void Initialize()
        {
        }

        public virtual void Dispose()
        {
            this.pluSelectedSubscriptionToken.Dispose();
        }
    }
}
