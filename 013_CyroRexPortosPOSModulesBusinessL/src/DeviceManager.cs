/*
 * Looks up cash register devices by name through DataStoreBase, using a delegate that fetches the
 * device from the devices endpoint and wraps the mapped model with CashRegisterDevice.Create. A
 * missing DTO or a null mapped model both yield null instead of an exception.
 */
using Microsoft.Extensions.Logging;
using CyroRex.mPOS.ApiClient;
using CyroRex.mPOS.Core.Models;
using CyroRex.Portos.POS.Infrastructure.Services;
using Prism.Events;
using System;
using System.Threading.Tasks;

namespace CyroRex.Portos.POS.Modules.BusinessLogicModule.Services
{
    internal class DeviceManager : DataStoreBase<CashRegisterDevice>, IDeviceManager
    {
        private readonly DeviceApiClient api;

        public DeviceManager(NotificationDataStoreOptions options, PortosClient apiClient, IAuthManager authManager, IResourceNotificationClient notificationClient, IEventAggregator eventAggregator, ILoggerFactory loggerFactory)
            : base(options, notificationClient, authManager, eventAggregator, loggerFactory)
        {
            if (apiClient == null)
                throw new ArgumentNullException(nameof(apiClient));

            api = apiClient.Devices;
        }

        public Task<CashRegisterDevice> GetCashRegisterByNameAsync(string deviceName, System.Threading.CancellationToken cancellationToken)
            => base.GetByIdAsync(deviceName, GetCashRegisterDeviceByNameAsyncDelegate, cancellationToken);

        private async Task<CashRegisterDevice> GetCashRegisterDeviceByNameAsyncDelegate(string deviceName, System.Threading.CancellationToken cancellationToken)
        {
            var dto = await api.Get(deviceName, cancellationToken).ConfigureAwait(false);
            // Early return so ToModel is never called on a null DTO.
            if (dto == null)
                return null;
            var device = dto.ToModel();
            // The mapped model is passed to CashRegisterDevice.Create only when it is non-null.
            return device == null
                ? null
                : CashRegisterDevice.Create(device);
        }
    }
}
