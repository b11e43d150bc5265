/*
 * Builds sales statistics for a filter in one pass over tickets. GetStatsAsync loads the domestic
 * currency and returns an empty Stats when the filter names no daily sales reports. Otherwise it
 * loads the matching tickets plus all article categories and stocks, and hands them to
 * CalculateStats. CalculateStats walks each ticket once, adding its payments, items, VAT,
 * customer, discounts and close hour into the Stats dictionaries, creating each key on first use.
 * AddPluItem merges ticket items into per-key PLU lists, and the filter is attached to the result
 * only after the calculation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CyroRex.Common.Extensions;
using CyroRex.Math;
using CyroRex.mPOS.Core.Models;
using CyroRex.Portos.POS.Infrastructure.Extensions;
using CyroRex.Portos.POS.Modules.StatisticsModule.ViewModels;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Modules.StatisticsModule.Models;

namespace CyroRex.Portos.POS.Modules.StatisticsModule.Services
{
	internal class StatsService : IStatsService
	{
		private readonly IArticleCategoryManager articleCategories;
		private readonly ICurrencyManager currencies;
		private readonly ITicketManager tickets;
		private readonly IStockManager stocks;

		/// <summary>
		/// All four managers are required; a null one throws at construction rather than on the
		/// first stats request.
		/// </summary>
		public StatsService(IArticleCategoryManager articleCategories, ICurrencyManager currencies, ITicketManager tickets, IStockManager stocks)
		{
			this.articleCategories = articleCategories ?? throw new ArgumentNullException(nameof(articleCategories));
			this.currencies = currencies ?? throw new ArgumentNullException(nameof(currencies));
			this.tickets = tickets ?? throw new ArgumentNullException(nameof(tickets));
			this.stocks = stocks ?? throw new ArgumentNullException(nameof(stocks));
		}

		public async Task<IStats> GetStatsAsync(IStatsFilter filter, CancellationToken cancellationToken)
		{
            if (filter == null) throw new ArgumentNullException(nameof(filter));

            // The currency is loaded before the empty check, so even an empty Stats carries the
            // domestic label.
            var currency = await currencies.GetDomesticAsync(cancellationToken).ConfigureAwait(false);

            // A null or empty report list returns at once, without querying tickets, categories or
            // stocks and without the Filter assignment done below.
            if (filter.DailySalesReports == null || filter.DailySalesReports.Count == 0)
                return new Stats(currency.Label);

            // Tickets, categories and stocks are loaded one after another, each awaited before the
            // next starts.
            var tickets = await this.tickets.GetByDailySalesReportsAndUserNamesAsync(filter.DailySalesReports, filter.UsersFilter, cancellationToken).ConfigureAwait(false);
            var articleCategories = await this.articleCategories.GetAllAsync(cancellationToken).ConfigureAwait(false);
            var stocks = await this.stocks.GetAllAsync(cancellationToken).ConfigureAwait(false);
            var result = CalculateStats(tickets, stocks.Items, articleCategories, currency.Label);
            // Set after the calculation, so the returned stats record the filter that produced
            // them.
            result.Filter = filter;

            return result;
        }

		/// <summary>
		/// Validates its inputs, then accumulates every ticket into one Stats; any open ticket,
		/// missing collection or empty currency label throws, and no partial result is returned.
		/// Each dictionary key is added with a Money built from currencyLabel before its first +=.
		/// </summary>
		private Stats CalculateStats(IReadOnlyCollection<Ticket> tickets, IReadOnlyCollection<Stock> stocks, IReadOnlyCollection<ArticleCategory> articleCategories, string currencyLabel)
		{
			var stats = new Stats(currencyLabel);

			if (tickets == null) throw new ArgumentNullException(nameof(tickets));
			if (tickets.Any(t => !t.IsClosed)) throw new ArgumentException("Only closed tickets expected.", nameof(tickets));
			if (articleCategories == null) throw new ArgumentNullException(nameof(articleCategories));
			if (stocks == null) throw new ArgumentNullException(nameof(stocks));
			if (string.IsNullOrEmpty(currencyLabel)) throw new ArgumentNullException(nameof(currencyLabel));

			foreach (var ticket in tickets)
			{
				var employeeName = ticket.Employee.Name;
				// The ticket-level TotalAmountNettoRounded feeds totals, user sales, customers,
				// hours and timeline, while per-item netto feeds categories, stocks and PLUs.
				var ticketAmount = ticket.TotalAmountNettoRounded;
				var discountRate = ticket.DiscountRate;
				var discountAmount = ticket.DiscountAmount;

				foreach (var ticketTender in ticket.Payments)
				{
					var ticketTenderDescription = ticketTender.PaymentType.Description;

					if (!stats.Payments.ContainsKey(ticketTenderDescription))
						stats.Payments.Add(ticketTenderDescription, new Money(currencyLabel));

					var ticketTenderMoney = ticketTender.Amount.ToDomesticMoney();

					stats.Payments[ticketTenderDescription] += ticketTenderMoney;

					// Nested map: employee name, then payment description, then summed amount.
					if (!stats.UserPaymentsSales.ContainsKey(employeeName))
						stats.UserPaymentsSales.Add(employeeName, new Dictionary<string, Money>());
					if (!stats.UserPaymentsSales[employeeName].ContainsKey(ticketTenderDescription))
						stats.UserPaymentsSales[employeeName].Add(ticketTenderDescription, new Money(currencyLabel));

					stats.UserPaymentsSales[employeeName][ticketTenderDescription] += ticketTenderMoney;
				}

				foreach (var item in ticket.Items)
				{
					var plu = item.Plu;
					// The ticket's discount rate goes into the item netto, so category, stock and
					// PLU sums include ticket discounts.
					var itemTotalPriceNetto = item.GetTotalPriceNetto(discountRate);

					string articleCategoryDescription;
                    // Counts item lines, not units: one line of 3 pieces adds 1 here and 3 to
                    // UserQuantities below.
                    stats.TicketItemsCount++;
                    {
						var articleCategoryLabel = plu.ArticleCategoryLabel;
						if (!string.IsNullOrEmpty(articleCategoryLabel))
						{
							// A label is shown by its category's description when one matches,
							// otherwise by the label itself; empty labels fall into the fixed
							// 'Ostatné' bucket. Keys are descriptions, so two labels with the same
							// description share one sum.
							articleCategoryDescription = articleCategories.FirstOrDefault(ac => ac.Label == articleCategoryLabel)?.Description ?? articleCategoryLabel;
						}
						else
						{
							articleCategoryDescription = "Ostatné";
						}

						if (!stats.ArticleCategories.ContainsKey(articleCategoryDescription))
							stats.ArticleCategories.Add(articleCategoryDescription, new Money(currencyLabel));

						stats.ArticleCategories[articleCategoryDescription] += itemTotalPriceNetto;

						string stockDescription;
						var stockName = plu.StockName;
						if (!string.IsNullOrEmpty(stockName))
						{
							// Stock names resolve to descriptions the same way, with the same
							// fallback bucket.
							stockDescription = stocks.FirstOrDefault(ac => ac.Name == stockName)?.Description ?? stockName;
						}
						else
						{
							stockDescription = "Ostatné";
						}

						if (!stats.Stocks.ContainsKey(stockDescription))
							stats.Stocks.Add(stockDescription, new Money(currencyLabel));

						stats.Stocks[stockDescription] += itemTotalPriceNetto;

						if (!stats.UserQuantities.ContainsKey(employeeName))
							stats.UserQuantities.Add(employeeName, decimal.Zero);

						stats.UserQuantities[employeeName] += item.Quantity.Amount;
					}

					// Each item is recorded twice: in PLUs grouped by category description and in
					// UserPlus grouped by employee name.
					AddPluItem(stats.PLUs, articleCategoryDescription, item, articleCategoryDescription, itemTotalPriceNetto);
					AddPluItem(stats.UserPlus, employeeName, item, articleCategoryDescription, itemTotalPriceNetto);
				}

				// The merged VAT summary returned by Add replaces the previous value.
				stats.VatAmounts = stats.VatAmounts.Add(ticket.GetVatSummary());
                stats.TotalAmount += ticketAmount;
                stats.TicketsCount++;

                // Tickets without a customer are left out of Customers; a customer is keyed by
                // name, else by card id, else by 'Ostatné'.
                if (ticket.HasCustomer)
                {
                    var customerCardId = ticket.Customer.CardId;
                    var customerLabel = ticket.Customer.Name ?? customerCardId ?? "Ostatné";

                    if (!stats.Customers.ContainsKey(customerLabel))
                        stats.Customers.Add(customerLabel, new Money(currencyLabel));

                    stats.Customers[customerLabel] += ticketAmount;
                }

                if (!stats.UserSales.ContainsKey(employeeName))
					stats.UserSales.Add(employeeName, new Money(currencyLabel));

				stats.UserSales[employeeName] += ticketAmount;

                if (!stats.UserTicketCounts.ContainsKey(employeeName))
                    stats.UserTicketCounts.Add(employeeName, 0);

                stats.UserTicketCounts[employeeName]++;

                // The overall discount total depends only on a nonzero discount amount, while the
                // per-employee entry below depends on DiscountedItemsCount. A ticket with a
                // discount amount but no discounted items adds here only.
                if(discountAmount.Amount != decimal.Zero)
                {
                    stats.DiscountAmount += discountAmount;
				}

                var ticketDiscountedItemsCount = ticket.DiscountedItemsCount;
                if (ticketDiscountedItemsCount > 0)
                {
                    stats.DiscountedTicketsCount++;
                    if (!stats.UserDiscounts.ContainsKey(employeeName))
                        stats.UserDiscounts.Add(employeeName, new DiscountStatsItem(employeeName, currencyLabel));


                    var userDiscount = stats.UserDiscounts[employeeName];
                    userDiscount.TotalDiscountAmount += discountAmount;
                    userDiscount.DiscountedTicketItemsCount += ticketDiscountedItemsCount;
                    userDiscount.DiscountedTicketsCount++;
                }

                // Close time is converted to local time and rounded to a whole hour. Its hour (0
                // to 23) indexes Hours, and the full rounded DateTime keys TimeLine, so tickets in
                // the same rounded hour of the same day share one entry.
                var date = ticket.CloseInfo.CloseDate.ToLocalTime().RoundToWholeHour();
                var hour = (byte)(date.Hour);
                stats.Hours[hour] += ticketAmount;

                if (!stats.TimeLine.ContainsKey(date))
                    stats.TimeLine.Add(date, new Money(currencyLabel));

                stats.TimeLine[date] += ticketAmount;
            }

            return stats;
		}

		/// <summary>
		/// Finds or creates the list for key, then finds or creates the matching PLU entry in it,
		/// and adds the item's quantity and netto. Named PLUs match on stock name plus code, so the
		/// same code in two stocks stays separate; anonymous ones match on trimmed name. Currency
		/// comes from the item's UnitPriceBrutto, and the unit is set by whichever item created the
		/// entry.
		/// </summary>
		private static void AddPluItem(IDictionary<string, IList<IPluStatsItem>> stats, string key, TicketItem item, string articleCategoryDescription, Money itemTotalPriceNetto)
		{
			var plu = item.Plu;
			var isPluAbsent = plu.IsAnonymous;
			var itemUnit = item.Quantity.Unit;
            var currencyLabel = item.UnitPriceBrutto.CurrencyLabel;

            IList<IPluStatsItem> ticketItems;
			if (!stats.TryGetValue(key, out ticketItems))
				stats.Add(new KeyValuePair<string, IList<IPluStatsItem>>(key, ticketItems = new List<IPluStatsItem>()));

            IPluStatsItem pluItem;
            if (!isPluAbsent)
            {
				pluItem = ticketItems.FirstOrDefault(statsItem => statsItem.StockName == plu.StockName && statsItem.Code == plu.Code);
				if (pluItem == null)
				{
                    pluItem = new PluStatsItem
                    {
                        ArticleCategoryLabel = plu.ArticleCategoryLabel,
                        Code = plu.Code,
                        Name = plu.Name.Trim(),
                        Quantity = 0M,
                        StockName = plu.StockName,
                        TotalAmount = Money.Create(currencyLabel),
                        Unit = itemUnit
                    };
                    ticketItems.Add(pluItem);
				}
			}
            else
            {
                // Anonymous items have no code and are matched by trimmed name against the
                // stored trimmed name.
                var trimmedName = plu.Name.Trim();
                pluItem = ticketItems.FirstOrDefault(statsItem => statsItem.Name == trimmedName);
				if (pluItem == null)
				{
                    // Anonymous entries store Code 0, an empty stock name and the resolved
                    // category description instead of the raw label.
                    pluItem = new PluStatsItem
                    {
                        ArticleCategoryLabel = articleCategoryDescription,
                        Code = 0,
					    Name = plu.Name.Trim(),
					    Quantity = 0M,
                        StockName = string.Empty,
					    TotalAmount = Money.Create(currencyLabel),
					    Unit = itemUnit
				    };
					ticketItems.Add(pluItem);
				}
			}

			// Runs for new and existing entries alike, so a newly created entry already holds this
			// item's quantity and amount.
			pluItem.Quantity += item.Quantity.Amount;
            pluItem.TotalAmount += itemTotalPriceNetto;
		}
	}
}
