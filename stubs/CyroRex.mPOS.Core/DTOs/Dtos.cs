// Stand-in for the product's CyroRex.mPOS.Core.DTOs: the DTO of each resource, with the fields of its model.
using System;
using System.Collections.Generic;
using CyroRex.Math;
using CyroRex.mPOS.Core.Models;

namespace CyroRex.mPOS.Core.DTOs
{
    public class TicketDto : Dto<TicketDto, Ticket>
    {
        public string Id { get; set; }
        public long Version { get; set; }
        public string Name { get; set; }
        public DateTime OpenDate { get; set; }
        public string OriginDeviceName { get; set; }
        public string CurrencyLabel { get; set; }
        public PurchaseType PurchaseType { get; set; }
        public UserInfo Employee { get; set; }
        public CustomerInfo Customer { get; set; }
        public decimal DiscountRate { get; set; }
        public TicketLocation? Location { get; set; }
        public List<TicketItemDto> Items { get; set; } = new List<TicketItemDto>();
        public List<TicketPaymentDto> Payments { get; set; } = new List<TicketPaymentDto>();
        public Money RoundingAmount { get; set; }
        public bool IsClosed { get; set; }
        public TicketCloseInfo CloseInfo { get; set; }
    }

    public class TicketItemDto : Dto<TicketItemDto, TicketItem>
    {
        public uint? Id { get; set; }
        public TicketItemPluDto Plu { get; set; }
        public Quantity Quantity { get; set; }
        public Money UnitPriceBrutto { get; set; }
        public decimal DiscountRate { get; set; }
        public string Comment { get; set; }
        public TicketItemIncomeType IncomeType { get; set; }
    }

    public class TicketPaymentDto
    {
        public TicketPaymentTypeInfo PaymentType { get; set; }
        public MoneyInfo Amount { get; set; }
    }

    public class TicketItemPluDto : Dto<TicketItemPluDto, TicketItemPlu>
    {
        public int Code { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string StockName { get; set; }
        public string ArticleCategoryLabel { get; set; }
        public PluType Type { get; set; }
        public bool IsDiscountAllowed { get; set; }
        public bool IsPriceFixed { get; set; }
        public bool IsSplittable { get; set; }
        public VatInfoDto VatInfo { get; set; } = new VatInfoDto();
        public List<string> OrderEndpointNames { get; set; } = new List<string>();
    }

    public class VatInfoDto
    {
        public byte Category { get; set; }

        /// <summary>The rate in percent.</summary>
        public decimal Rate { get; set; }

        public static VatInfoDto Create(Vat vat)
        {
            if (vat == null)
                throw new ArgumentNullException(nameof(vat));
            return new VatInfoDto { Category = vat.Category, Rate = vat.Rate };
        }
    }

    public class PluDto : Dto<PluDto, Plu>
    {
        public string Id { get; set; }
        public long Version { get; set; }
        public int Code { get; set; }
        public List<string> Codes { get; set; } = new List<string>();
        public string Name { get; set; }
        public string Description { get; set; }
        public string StockName { get; set; }
        public string ArticleCategoryLabel { get; set; }
        public PluType Type { get; set; }
        public string Unit { get; set; }
        public Money RetailPrice { get; set; }
        public Quantity? StockQuantity { get; set; }
        public int VatCategory { get; set; }
        public List<PluPurchaseType> PurchaseTypes { get; set; } = new List<PluPurchaseType>();
        public bool IsActive { get; set; }
        public bool IsDiscountAllowed { get; set; }
        public bool IsPriceFixed { get; set; }
        public bool IsSplittable { get; set; }
        public List<string> OrderEndpointNames { get; set; } = new List<string>();
        public PluPackaging Packaging { get; set; }
    }

    public class ArticleCategoryDto : Dto<ArticleCategoryDto, ArticleCategory>
    {
        public string Id { get; set; }
        public long Version { get; set; }
        public string Label { get; set; }
        public string Description { get; set; }
    }

    public class StockDto : Dto<StockDto, Stock>
    {
        public string Id { get; set; }
        public long Version { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }

    public class VatDto : Dto<VatDto, Vat>
    {
        public string Id { get; set; }
        public long Version { get; set; }
        public byte Category { get; set; }
        public decimal Rate { get; set; }
    }

    public class CurrencyDto : Dto<CurrencyDto, Currency>
    {
        public string Id { get; set; }
        public long Version { get; set; }
        public string Label { get; set; }
        public string Name { get; set; }
        public bool IsDomestic { get; set; }
    }

    public class PaymentTypeDto : Dto<PaymentTypeDto, PaymentType>
    {
        public string Id { get; set; }
        public long Version { get; set; }
        public byte? Number { get; set; }
        public string Description { get; set; }
        public PaymentTypeCategory Category { get; set; }
        public bool IsActive { get; set; }
    }

    public class FiscalDto : Dto<FiscalDto, Fiscal>
    {
        public string Id { get; set; }
        public long Version { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsActive { get; set; }
    }

    public class RoleDto : Dto<RoleDto, Role>
    {
        public string Id { get; set; }
        public long Version { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public List<string> Permissions { get; set; } = new List<string>();
    }

    public class CustomerDto : Dto<CustomerDto, Customer>
    {
        public string Id { get; set; }
        public long Version { get; set; }
        public string Name { get; set; }
        public string CardId { get; set; }
        public string CRN { get; set; }
        public string VatId { get; set; }
        public Address Address { get; set; }
        public Contact Contact { get; set; }
        public Money Credit { get; set; }
        public decimal DiscountRate { get; set; }
        public bool IsActive { get; set; }
    }

    public class UserProfileDto : Dto<UserProfileDto, UserProfile>
    {
        public string Id { get; set; }
        public long Version { get; set; }
        public string UserName { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }
        public List<string> Roles { get; set; } = new List<string>();
    }

    /// <summary>The signed-in user as the sign-in answers it.</summary>
    public class UserProfileContextDto : Dto<UserProfileContextDto, UserProfileContext>
    {
        public string UserName { get; set; }
        public string Name { get; set; }
        public List<string> Roles { get; set; } = new List<string>();
        public DeviceDto Device { get; set; }
    }

    public class DeviceDto : Dto<DeviceDto, Device>
    {
        public string Id { get; set; }
        public long Version { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public CashRegisterReadOnlyDeviceSettings Settings { get; set; } = new CashRegisterReadOnlyDeviceSettings();
    }

    public class DailySalesReportDto : Dto<DailySalesReportDto, DailySalesReport>
    {
        public string Id { get; set; }
        public long Version { get; set; }
        public uint Number { get; set; }
        public string FiscalName { get; set; }
        public DateTime OpenDate { get; set; }
        public bool IsClosed { get; set; }
        public DailySalesReportFiscalInfo FiscalInfo { get; set; }
        public List<CashTransfer> CashTransfers { get; set; } = new List<CashTransfer>();
    }

    public class OrderDto : Dto<OrderDto, Order>
    {
        public string Id { get; set; }
        public long Version { get; set; }
        public string TicketId { get; set; }
        public string OrderEndpointName { get; set; }
        public OrderStatus Status { get; set; }
        public DateTime CreateDate { get; set; }
    }

    public class OrderEndpointDto : Dto<OrderEndpointDto, OrderEndpoint>
    {
        public string Id { get; set; }
        public long Version { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsActive { get; set; }
    }

    public class ZoneDto : Dto<ZoneDto, Zone>
    {
        public string Id { get; set; }
        public long Version { get; set; }
        public string Name { get; set; }
        public string DefaultFiscalName { get; set; }
        public List<ZoneItem> Items { get; set; } = new List<ZoneItem>();
    }

    public class ProductLicenceDto : Dto<ProductLicenceDto, ProductLicence>
    {
        public string CertificateId { get; set; }
        public DateTime ActivationDate { get; set; }
        public DateTime ExpirationDate { get; set; }
        public List<string> DKPs { get; set; } = new List<string>();
        public int MaxDevicesCount { get; set; }
        public List<string> Modules { get; set; } = new List<string>();
    }
}
