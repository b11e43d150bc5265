/*
 * Holds one set of computed sales statistics: totals and counts, Money breakdowns by key, per-user
 * figures, hourly and timeline sales, PLU lists and the filter used. The constructor gives every
 * Money value and summary the same currency and starts every collection empty, so each property
 * begins non-null. The explicit IStats members expose Hours and PLUs through their interface
 * types.
 */
using CyroRex.Math;
using CyroRex.mPOS.Core.Models;
using CyroRex.Portos.POS.Modules.StatisticsModule.Models;
using CyroRex.Portos.POS.Modules.StatisticsModule.Services;
using System;
using System.Collections.Generic;

namespace CyroRex.Portos.POS.Modules.StatisticsModule.ViewModels
{
    internal class Stats : IStats
    {
        public Money TotalAmount { get; set; }

        public Money DiscountAmount { get; set; }

        public long TicketsCount { get; set; }

        public long DiscountedTicketsCount { get; set; }

        public long TicketItemsCount { get; set; }

        public IDictionary<string, Money> Payments { get; set; }

        public IDictionary<string, Money> Customers { get; set; }

        public IDictionary<string, Money> ArticleCategories { get; set; }

        public IDictionary<string, Money> Stocks { get; set; }

        public VatSummary VatAmounts { get; set; }

        public IDictionary<string, Money> UserSales { get; set; }

        public IDictionary<string, int> UserTicketCounts { get; set; }

        public IDictionary<string, decimal> UserQuantities { get; set; }

        public IDictionary<string, IList<IPluStatsItem>> UserPlus { get; set; }

        public IDictionary<string, IDictionary<string, Money>> UserPaymentsSales { get; set; }

        public IDictionary<string, DiscountStatsItem> UserDiscounts { get; set; }

        public HourlySalesStats Hours { get; set; }

        public IDictionary<DateTime, Money> TimeLine { get; set; }

        public IDictionary<string, IList<IPluStatsItem>> PLUs { get; set; }

        public IStatsFilter Filter { get; set; }

        /// <summary>
        /// Returns the concrete HourlySalesStats as IHourlySalesStats. Callers using IStats see the
        /// interface, while this class keeps a concrete, settable property.
        /// </summary>
        IHourlySalesStats IStats.Hours => Hours;

        /// <summary>
        /// This member exposes the same PLUs dictionary through IStats.
        /// </summary>
        IDictionary<string, IList<IPluStatsItem>> IStats.PLUs => PLUs;

        /// <summary>
        /// currencyName sets the currency of TotalAmount, DiscountAmount, VatAmounts and Hours. The
        /// dictionaries start empty, so the Money values placed in them later are not tied to it
        /// here.
        /// </summary>
        internal Stats(string currencyName)
        {
            TotalAmount = new Money(currencyName);
            DiscountAmount = new Money(currencyName);

            Payments = new Dictionary<string, Money>();
            Customers = new Dictionary<string, Money>();
            ArticleCategories = new Dictionary<string, Money>();
            Stocks = new Dictionary<string, Money>();
            // The VAT summary starts with an empty item list in the same currency as the totals.
            VatAmounts = new VatSummary(new List<VatSummaryItem>(), currencyName);

            UserSales = new Dictionary<string, Money>();
            UserTicketCounts = new Dictionary<string, int>();
            UserQuantities = new Dictionary<string, decimal>();
            // Per-user PLU lists and payment breakdowns are nested collections. Only the outer
            // dictionaries are created here.
            UserPlus = new Dictionary<string, IList<IPluStatsItem>>();
            UserPaymentsSales = new Dictionary<string, IDictionary<string, Money>>();
            UserDiscounts = new Dictionary<string, DiscountStatsItem>();

            Hours = new HourlySalesStats(currencyName);
            TimeLine = new Dictionary<DateTime, Money>();
            PLUs = new Dictionary<string, IList<IPluStatsItem>>();
            // Filter starts as a new StatsFilter rather than null.
            Filter = new StatsFilter();
        }
    }
}
