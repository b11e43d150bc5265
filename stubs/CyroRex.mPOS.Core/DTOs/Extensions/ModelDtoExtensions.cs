// Stand-in for the product's CyroRex.mPOS.Core.DTOs.Extensions: a model's DTO, as the server takes it.
using CyroRex.mPOS.Core.Models;

namespace CyroRex.mPOS.Core.DTOs.Extensions
{
    public static class ModelDtoExtensions
    {
        public static TicketDto ToDto(this Ticket model) => TicketDto.Create(model);

        public static TicketItemPluDto ToDto(this TicketItemPlu model) => TicketItemPluDto.Create(model);

        public static PluDto ToDto(this Plu model) => PluDto.Create(model);

        public static ArticleCategoryDto ToDto(this ArticleCategory model) => ArticleCategoryDto.Create(model);

        public static StockDto ToDto(this Stock model) => StockDto.Create(model);

        public static VatDto ToDto(this Vat model) => VatDto.Create(model);

        public static CurrencyDto ToDto(this Currency model) => CurrencyDto.Create(model);

        public static PaymentTypeDto ToDto(this PaymentType model) => PaymentTypeDto.Create(model);

        public static FiscalDto ToDto(this Fiscal model) => FiscalDto.Create(model);

        public static RoleDto ToDto(this Role model) => RoleDto.Create(model);

        public static CustomerDto ToDto(this Customer model) => CustomerDto.Create(model);

        public static UserProfileDto ToDto(this UserProfile model) => UserProfileDto.Create(model);

        public static UserProfileContextDto ToDto(this UserProfileContext model) => UserProfileContextDto.Create(model);

        public static DeviceDto ToDto(this Device model) => DeviceDto.Create(model);

        public static DailySalesReportDto ToDto(this DailySalesReport model) => DailySalesReportDto.Create(model);

        public static OrderDto ToDto(this Order model) => OrderDto.Create(model);

        public static OrderEndpointDto ToDto(this OrderEndpoint model) => OrderEndpointDto.Create(model);

        public static ZoneDto ToDto(this Zone model) => ZoneDto.Create(model);

        public static ProductLicenceDto ToDto(this ProductLicence model) => ProductLicenceDto.Create(model);
    }
}
