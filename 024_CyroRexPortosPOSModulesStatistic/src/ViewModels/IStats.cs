/*
 * The result of one statistics computation. It holds overall totals and counts, amounts broken
 * down by payment type, category, stock, customer, VAT rate and user, hourly and time-line series,
 * and product lists.
 */
namespace CyroRex.Portos.POS.Modules.StatisticsModule.ViewModels
{
    using System;
    using System.Collections.Generic;
    using CyroRex.Math;
    using CyroRex.mPOS.Core.Models;
    using CyroRex.Portos.POS.Modules.StatisticsModule.Models;
    using CyroRex.Portos.POS.Modules.StatisticsModule.Services;

    public interface IStats
    {
        Money TotalAmount { get; }

        Money DiscountAmount { get; }

        long TicketsCount { get; }

        long DiscountedTicketsCount { get; }

        long TicketItemsCount { get; }

        IDictionary<string, Money> Payments { get; }

        IDictionary<string, Money> ArticleCategories { get; }

        IDictionary<string, Money> Stocks { get; }

        IDictionary<string, Money> Customers { get; }

        /// <summary>
        /// Each VAT entry gives Rate, Amount and VatAmount; VatAmountsChart maps these into its
        /// rows.
        /// </summary>
        VatSummary VatAmounts { get; }

        IDictionary<string, Money> UserSales { get; }

        IDictionary<string, int> UserTicketCounts { get; }

        IDictionary<string, decimal> UserQuantities { get; }

        /// <summary>
        /// Product lists keyed by user name; PLUs below holds product lists under its own keys.
        /// </summary>
        IDictionary<string, IList<IPluStatsItem>> UserPlus { get; }

        IDictionary<string, IDictionary<string, Money>> UserPaymentsSales { get; }

        IDictionary<string, DiscountStatsItem> UserDiscounts { get; }

        IHourlySalesStats Hours { get; }

        IDictionary<DateTime, Money> TimeLine { get; }

        IDictionary<string, IList<IPluStatsItem>> PLUs { get; }

        /// <summary>
        /// The filter these statistics were computed for, returned with the result.
        /// </summary>
        IStatsFilter Filter { get; }
    }
}
