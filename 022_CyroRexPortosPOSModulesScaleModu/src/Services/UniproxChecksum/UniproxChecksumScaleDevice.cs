/*
 * Handles a scale that pushes readings instead of being polled. Initialize attaches the data
 * handler and starts the observable scale. Each reading's product code is looked up as an active
 * PLU in the current user's default stock. The PLU found, or null when none matched, is published
 * as a PluSelectedEvent with the reading's weight in kilograms. The stock name comes from the
 * device settings of each authenticated user reported by UserChanged.
 */
using Microsoft.Extensions.Logging;
using CyroRex.Data.Querying;
using CyroRex.NData.Extensions;
using CyroRex.Portos.POS.Infrastructure.Events;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Modules.ScaleModule.Configuration;
using CyroRex.mPOS.Core.Models;
using CyroRex.mPOS.Core.Models.Queries;
using CyroRex.PosScale;
using CyroRex.PosScale.Protocols.UniproxChecksum;
using Prism.Events;
using System;
using System.Globalization;
using System.IO.Ports;
using System.Threading;
using CyroRex.Portos.POS.Infrastructure.Extensions;
using CyroRex.Portos.POS.Infrastructure.Models;

namespace CyroRex.Portos.POS.Modules.ScaleModule.Services.UniproxChecksum
{
    internal sealed class UniproxChecksumScaleDevice : IScaleDevice
    {
        /// <summary>
        /// Null until an authenticated user is reported; an unauthenticated change keeps the
        /// previous value.
        /// </summary>
        private string defaultStockName;
        private readonly ILogger logger;
        private readonly SerialPort serialPort;
        private readonly UniproxChecksumObservableScale device;
        private readonly IAuthManager authManager;
        private readonly IPluManager pluManager;
        private readonly IEventAggregator eventAggregator;
        /// <summary>
        /// Invariant culture keeps the search text for the product code free of culture-specific
        /// formatting.
        /// </summary>
        private static readonly IFormatProvider formatProvider = CultureInfo.InvariantCulture;

        public UniproxChecksumScaleDevice(
            ScaleModuleSettings settings,
            ILoggerFactory loggerFactory,
            IAuthManager authManager,
            IPluManager pluManager,
            IEventAggregator eventAggregator)
        {
            if (settings is null) throw new ArgumentNullException(nameof(settings));
            if (loggerFactory is null) throw new ArgumentNullException(nameof(loggerFactory));

            this.logger = loggerFactory.CreateLogger<UniproxChecksumScaleDevice>();
            this.serialPort = settings.GetSerialPort();
            this.device = new UniproxChecksumObservableScale(loggerFactory, this.serialPort);

            this.authManager = authManager ?? throw new ArgumentNullException(nameof(authManager));
            this.pluManager = pluManager ?? throw new ArgumentNullException(nameof(pluManager));
            this.eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));

            this.authManager.UserChanged += AuthManager_UserChanged;
        }

        public void Initialize()
        {
            // Attaching the handler before Start lets readings that arrive right after Start reach
            // it.
            this.device.DataReceived += Device_DataReceived;
            this.device.Start();
        }

        private void AuthManager_UserChanged(Principal user)
        {
            var identity = user.Identity;

            if (identity.IsAuthenticated)
            {
                UserProfileContextCashRegisterDevice device = identity.GetDevice();
                this.defaultStockName = device.Settings.DefaultStockName;
            }
        }

        private async void Device_DataReceived(object sender, UniproxChecksumData e)
        {
            int productCode = e.ProductCode;
            decimal quantity = e.WeightInKilograms;
            CyroRex.mPOS.Core.Models.Plu plu = null;

            try
            {
                var pluQuery = new PluQuery
                {
                    Filter = new PluQueryFilter()
                };

                // The product code goes into the free-text search, narrowed by stock name and
                // active state; for example, code 42 is searched as "42".
                pluQuery.Filter.Search.SetValue(productCode.ToString(formatProvider));
                pluQuery.Filter.StockName.Equal(this.defaultStockName);
                pluQuery.Filter.IsActive.Equal(true);

                // ConfigureAwait(true) resumes on the captured synchronization context, if any, so
                // the event is published there.
                QueryResult<CyroRex.mPOS.Core.Models.Plu> queryResult = await this
                    .pluManager
                    .GetAllAsync(pluQuery, CancellationToken.None)
                    .ConfigureAwait(true);

                // When several PLUs match, only the first is used.
                if (queryResult.Count > 0)
                    plu = queryResult.Items[0];
            }
            catch (Exception ex)
            {
                // A failed lookup is logged and the reading is dropped without publishing.
                this.logger.LogError(ex, "Údaje z váhy sa nepodarilo spracovať.");
                return;
            }

            // When nothing matched, a null PLU is still published together with the weight.
            var arg = new PluSelectedEventArgs(plu, quantity);
            this.eventAggregator.GetEvent<PluSelectedEvent>().Publish(arg);
        }

        public void Dispose()
        {
            // Releases the port, stops the device and detaches both handlers, so no further
            // readings or user changes reach this instance.
            this.serialPort.Dispose();

            this.device.Stop();
            this.device.DataReceived -= Device_DataReceived;
            this.authManager.UserChanged -= this.AuthManager_UserChanged;
        }
    }
}
