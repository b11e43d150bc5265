// Stand-in for the Portos API client: its sub-clients answer from an in-memory replacement of the Portos API server (Server/), seeded from Server/seed.json.
using System;
using CyroRex.mPOS.ApiClient.Server;
using CyroRex.Portos.Notifications.Client;

namespace CyroRex.mPOS.ApiClient
{
    public class PortosClient
    {
        /// <summary>A client of a new in-memory server in the seed's state; no network call is made.</summary>
        public PortosClient(PortosClientOptions options)
        {
            if (options == null)
                throw new ArgumentNullException(nameof(options));

            // Unlike the real client, where clients share one server, each stub client loads its
            // own seeded server, so writes through one are unseen by another.
            var server = PortosServer.Load();
            Api = new PortosApi(options.Api.ServerUrl, server);
            Notifications = new PortosNotificationClient(options.Notifications, server);
            Auth = new AuthApiClient(Api);
            Licence = new LicenceApiClient(Api);
            ArticleCategories = new ArticleCategoryApiClient(Api);
            Currencies = new CurrencyApiClient(Api);
            Customers = new CustomerApiClient(Api);
            DailySalesReports = new DailySalesReportApiClient(Api);
            Devices = new DeviceApiClient(Api);
            Fiscals = new FiscalApiClient(Api);
            OrderEndpoints = new OrderEndpointApiClient(Api);
            Orders = new OrderApiClient(Api);
            PaymentTypes = new PaymentTypeApiClient(Api);
            Plus = new PluApiClient(Api);
            Roles = new RoleApiClient(Api);
            Stocks = new StockApiClient(Api);
            Tickets = new TicketApiClient(Api);
            Users = new UserApiClient(Api);
            Vats = new VatApiClient(Api);
            Zones = new ZoneApiClient(Api);
        }

        public PortosApi Api { get; }

        public PortosNotificationClient Notifications { get; }

        public AuthApiClient Auth { get; }

        public LicenceApiClient Licence { get; }

        public ArticleCategoryApiClient ArticleCategories { get; }

        public CurrencyApiClient Currencies { get; }

        public CustomerApiClient Customers { get; }

        public DailySalesReportApiClient DailySalesReports { get; }

        public DeviceApiClient Devices { get; }

        public FiscalApiClient Fiscals { get; }

        public OrderEndpointApiClient OrderEndpoints { get; }

        public OrderApiClient Orders { get; }

        public PaymentTypeApiClient PaymentTypes { get; }

        public PluApiClient Plus { get; }

        public RoleApiClient Roles { get; }

        public StockApiClient Stocks { get; }

        public TicketApiClient Tickets { get; }

        public UserApiClient Users { get; }

        public VatApiClient Vats { get; }

        public ZoneApiClient Zones { get; }

        /// <summary>The language the server is asked to answer in, as a culture name.</summary>
        public void SetLanguage(string culture)
        {
            Api.Language = culture;
        }
    }
}
