// Stand-in for the product's CyroRex.mPOS.Core.Models.Queries: the queries of each resource, with the filters the parts set.
using System;
using System.Linq;
using CyroRex.NData;

namespace CyroRex.mPOS.Core.Models.Queries
{
    public class TicketQuery : QueryOptions<Ticket, TicketQueryFilter>
    {
    }

    public class TicketQueryFilter : QueryFilter<Ticket>
    {
        public FilterProperty<bool> IsClosed { get; } = new FilterProperty<bool>();
    }

    public class PluQuery : QueryOptions<Plu, PluQueryFilter>
    {
    }

    public class PluQueryFilter : QueryFilter<Plu>
    {
        public FilterProperty<int> Code { get; } = new FilterProperty<int>();

        public FilterProperty<string> StockName { get; } = new FilterProperty<string>();

        public FilterProperty<bool> IsActive { get; } = new FilterProperty<bool>();

        /// <summary>A text the product's name contains, or its code or one of its bar codes equals (any case).</summary>
        public FilterProperty<string> Search { get; } = new FilterProperty<string>();

        public override bool Filter(Plu item)
        {
            if (!base.Filter(item))
                return false;
            if (!Search.HasValue || string.IsNullOrEmpty(Search.Value))
                return true;

            var text = Search.Value.Trim();
            return (item.Name ?? string.Empty).IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0
                || item.Code.ToString(System.Globalization.CultureInfo.InvariantCulture) == text
                || (item.Codes?.Any(c => string.Equals(c, text, StringComparison.OrdinalIgnoreCase)) ?? false);
        }
    }

    public class DailySalesReportQuery : QueryOptions<DailySalesReport, DailySalesReportQueryFilter>
    {
    }

    public class DailySalesReportQueryFilter : QueryFilter<DailySalesReport>
    {
        public FilterProperty<string> FiscalName { get; } = new FilterProperty<string>();

        public FilterProperty<bool> IsClosed { get; } = new FilterProperty<bool>();
    }

    public class CurrencyQuery : QueryOptions<Currency, CurrencyQueryFilter>
    {
    }

    public class CurrencyQueryFilter : QueryFilter<Currency>
    {
        public FilterProperty<bool> IsDomestic { get; } = new FilterProperty<bool>();
    }

    public class PaymentTypeQuery : QueryOptions<PaymentType, PaymentTypeQueryFilter>
    {
    }

    public class PaymentTypeQueryFilter : QueryFilter<PaymentType>
    {
        public FilterProperty<bool> IsActive { get; } = new FilterProperty<bool>();

        public FilterProperty<PaymentTypeCategory> Category { get; } = new FilterProperty<PaymentTypeCategory>();
    }

    public class UserProfileQuery : QueryOptions<UserProfile, UserProfileQueryFilter>
    {
    }

    public class UserProfileQueryFilter : QueryFilter<UserProfile>
    {
        public FilterProperty<bool> IsActive { get; } = new FilterProperty<bool>();
    }

    public class FiscalQuery : QueryOptions<Fiscal, FiscalQueryFilter>
    {
    }

    public class FiscalQueryFilter : QueryFilter<Fiscal>
    {
        public FilterProperty<bool> IsActive { get; } = new FilterProperty<bool>();
    }

    public class CustomerQuery : QueryOptions<Customer, EmptyQueryFilter<Customer>>
    {
    }

    public class OrderQuery : QueryOptions<Order, EmptyQueryFilter<Order>>
    {
    }

    public class OrderEndpointQuery : QueryOptions<OrderEndpoint, EmptyQueryFilter<OrderEndpoint>>
    {
    }

    public class RoleQuery : QueryOptions<Role, EmptyQueryFilter<Role>>
    {
    }

    public class StockQuery : QueryOptions<Stock, EmptyQueryFilter<Stock>>
    {
    }

    public class VatQuery : QueryOptions<Vat, EmptyQueryFilter<Vat>>
    {
    }

    public class ZoneQuery : QueryOptions<Zone, EmptyQueryFilter<Zone>>
    {
    }

    public class ArticleCategoryQuery : QueryOptions<ArticleCategory, EmptyQueryFilter<ArticleCategory>>
    {
    }

    /// <summary>The filter of a query the parts never narrow: every model passes.</summary>
    public class EmptyQueryFilter<T> : QueryFilter<T>
    {
    }
}
