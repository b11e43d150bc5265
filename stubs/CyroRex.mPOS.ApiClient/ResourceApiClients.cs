// Stand-in for the Portos API client's sub-clients of the catalogue, customers, devices, users and zones, answered by the in-memory server.
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using CyroRex.mPOS.Core.DTOs;
using CyroRex.mPOS.Core.Models;
using CyroRex.mPOS.Core.Models.Queries;
using CyroRex.Portos.API.Core.DTOs.Queries;

namespace CyroRex.mPOS.ApiClient
{
    public class ArticleCategoryApiClient
    {
        private readonly ResourceEndpoint<ArticleCategoryDto, ArticleCategory> endpoint;

        internal ArticleCategoryApiClient(PortosApi api) => endpoint = new ResourceEndpoint<ArticleCategoryDto, ArticleCategory>(api, "articleCategories");

        public Task<QueryResultDto<ArticleCategoryDto>> GetAll(CancellationToken cancellationToken) => endpoint.GetAll(null, null, cancellationToken);
    }

    public class CurrencyApiClient
    {
        private readonly ResourceEndpoint<CurrencyDto, Currency> endpoint;

        internal CurrencyApiClient(PortosApi api) => endpoint = new ResourceEndpoint<CurrencyDto, Currency>(api, "currencies");

        public Task<QueryResultDto<CurrencyDto>> GetAll(CurrencyQuery query, CancellationToken cancellationToken) => endpoint.GetAll(query, cancellationToken);

        public Task<CurrencyDto> Get(string label, CancellationToken cancellationToken) => endpoint.Get(label, cancellationToken);

        public Task<CurrencyDto> Create(CurrencyDto currency, CancellationToken cancellationToken) => endpoint.Create(currency, cancellationToken);

        public Task<CurrencyDto> Update(string id, CurrencyDto currency, CancellationToken cancellationToken) => endpoint.Update(id, currency, cancellationToken);

        public Task<CurrencyDto> Delete(string label, CancellationToken cancellationToken) => endpoint.Delete(label, cancellationToken);
    }

    public class CustomerApiClient
    {
        private readonly ResourceEndpoint<CustomerDto, Customer> endpoint;

        internal CustomerApiClient(PortosApi api) => endpoint = new ResourceEndpoint<CustomerDto, Customer>(api, "customers");

        public Task<QueryResultDto<CustomerDto>> GetAll(CustomerQuery query, CancellationToken cancellationToken) => endpoint.GetAll(query, cancellationToken);

        /// <summary>The customer with the card; null when there is none.</summary>
        public Task<CustomerDto> Get(string cardId, CancellationToken cancellationToken = default) => endpoint.Get(cardId, cancellationToken);

        public Task<CustomerDto> Create(CustomerDto customer, CancellationToken cancellationToken) => endpoint.Create(customer, cancellationToken);

        public Task<CustomerDto> Update(string id, CustomerDto customer, CancellationToken cancellationToken) => endpoint.Update(id, customer, cancellationToken);

        public Task<CustomerDto> Delete(string cardId, CancellationToken cancellationToken) => endpoint.Delete(cardId, cancellationToken);
    }

    public class DailySalesReportApiClient
    {
        private readonly ResourceEndpoint<DailySalesReportDto, DailySalesReport> endpoint;

        internal DailySalesReportApiClient(PortosApi api) => endpoint = new ResourceEndpoint<DailySalesReportDto, DailySalesReport>(api, "dailySalesReports");

        public Task<QueryResultDto<DailySalesReportDto>> GetAll(DailySalesReportQuery query, CancellationToken cancellationToken) => endpoint.GetAll(query, cancellationToken);

        public Task<DailySalesReportDto> Get(string id, CancellationToken cancellationToken) => endpoint.Get(id, cancellationToken);
    }

    public class DeviceApiClient
    {
        private readonly ResourceEndpoint<DeviceDto, Device> endpoint;

        internal DeviceApiClient(PortosApi api) => endpoint = new ResourceEndpoint<DeviceDto, Device>(api, "devices");

        /// <summary>The device with its preferences; null when the server knows no such device.</summary>
        public Task<DeviceDto> Get(string deviceName, CancellationToken cancellationToken) => endpoint.Get(deviceName, cancellationToken);
    }

    public class OrderEndpointApiClient
    {
        private readonly ResourceEndpoint<OrderEndpointDto, OrderEndpoint> endpoint;

        internal OrderEndpointApiClient(PortosApi api) => endpoint = new ResourceEndpoint<OrderEndpointDto, OrderEndpoint>(api, "orderEndpoints");

        public Task<QueryResultDto<OrderEndpointDto>> GetAll(OrderEndpointQuery query, CancellationToken cancellationToken) => endpoint.GetAll(query, cancellationToken);

        public Task<OrderEndpointDto> Get(string name, CancellationToken cancellationToken) => endpoint.Get(name, cancellationToken);

        public Task<OrderEndpointDto> Create(OrderEndpointDto orderEndpoint, CancellationToken cancellationToken) => endpoint.Create(orderEndpoint, cancellationToken);

        public Task<OrderEndpointDto> Update(string name, OrderEndpointDto orderEndpoint, CancellationToken cancellationToken) => endpoint.Update(name, orderEndpoint, cancellationToken);

        public Task<OrderEndpointDto> Delete(string name, CancellationToken cancellationToken) => endpoint.Delete(name, cancellationToken);
    }

    public class PaymentTypeApiClient
    {
        private readonly ResourceEndpoint<PaymentTypeDto, PaymentType> endpoint;

        internal PaymentTypeApiClient(PortosApi api) => endpoint = new ResourceEndpoint<PaymentTypeDto, PaymentType>(api, "paymentTypes");

        public Task<QueryResultDto<PaymentTypeDto>> GetAll(PaymentTypeQuery query, CancellationToken cancellationToken) => endpoint.GetAll(query, cancellationToken);

        public Task<PaymentTypeDto> Get(byte id, CancellationToken cancellationToken) => endpoint.Get(id.ToString(CultureInfo.InvariantCulture), cancellationToken);
    }

    public class PluApiClient
    {
        private readonly ResourceEndpoint<PluDto, Plu> endpoint;

        internal PluApiClient(PortosApi api) => endpoint = new ResourceEndpoint<PluDto, Plu>(api, "plus");

        public Task<QueryResultDto<PluDto>> GetAll(PluQuery query, CancellationToken cancellationToken) => endpoint.GetAll(query, cancellationToken);

        public Task<PluDto> Get(string id, CancellationToken cancellationToken) => endpoint.Get(id, cancellationToken);
    }

    public class RoleApiClient
    {
        private readonly ResourceEndpoint<RoleDto, Role> endpoint;

        internal RoleApiClient(PortosApi api) => endpoint = new ResourceEndpoint<RoleDto, Role>(api, "roles");

        public Task<QueryResultDto<RoleDto>> GetAll(RoleQuery query, CancellationToken cancellationToken) => endpoint.GetAll(query, cancellationToken);

        public Task<RoleDto> Get(string roleName, CancellationToken cancellationToken) => endpoint.Get(roleName, cancellationToken);
    }

    public class StockApiClient
    {
        private readonly ResourceEndpoint<StockDto, Stock> endpoint;

        internal StockApiClient(PortosApi api) => endpoint = new ResourceEndpoint<StockDto, Stock>(api, "stocks");

        public Task<QueryResultDto<StockDto>> GetAll(StockQuery query, CancellationToken cancellationToken) => endpoint.GetAll(query, cancellationToken);
    }

    public class UserApiClient
    {
        private readonly ResourceEndpoint<UserProfileDto, UserProfile> endpoint;

        internal UserApiClient(PortosApi api) => endpoint = new ResourceEndpoint<UserProfileDto, UserProfile>(api, "users");

        public Task<QueryResultDto<UserProfileDto>> GetAll(UserProfileQuery query, CancellationToken cancellationToken) => endpoint.GetAll(query, cancellationToken);
    }

    public class VatApiClient
    {
        private readonly ResourceEndpoint<VatDto, Vat> endpoint;

        internal VatApiClient(PortosApi api) => endpoint = new ResourceEndpoint<VatDto, Vat>(api, "vats");

        public Task<QueryResultDto<VatDto>> GetAll(VatQuery query, CancellationToken cancellationToken) => endpoint.GetAll(query, cancellationToken);
    }

    public class ZoneApiClient
    {
        private readonly ResourceEndpoint<ZoneDto, Zone> endpoint;

        internal ZoneApiClient(PortosApi api) => endpoint = new ResourceEndpoint<ZoneDto, Zone>(api, "zones");

        public Task<QueryResultDto<ZoneDto>> GetAll(ZoneQuery query, CancellationToken cancellationToken) => endpoint.GetAll(query, cancellationToken);

        public Task<ZoneDto> Get(string zoneName, CancellationToken cancellationToken) => endpoint.Get(zoneName, cancellationToken);

        public Task<ZoneDto> Create(ZoneDto zone, CancellationToken cancellationToken) => endpoint.Create(zone, cancellationToken);

        public Task<ZoneDto> Update(string id, ZoneDto zone, CancellationToken cancellationToken) => endpoint.Update(id, zone, cancellationToken);

        public Task<ZoneDto> Delete(string zoneName, CancellationToken cancellationToken) => endpoint.Delete(zoneName, cancellationToken);
    }
}
