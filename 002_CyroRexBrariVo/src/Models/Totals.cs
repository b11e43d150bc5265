/*
 * Models the terminal's sales totals and parses them from two text formats. LegacyTotals.TryParse
 * reads a fixed-width 246-character record of five categories; each category holds a refunds count
 * and amount followed by a sales count and amount, with amounts in hundredths. Totals.TryParse
 * reads a separator-delimited form: reports are split on 0x1D, lines on 0x1E, names end at 0x0D,
 * and values are split on 0x23 or 0x3B. Both fill SalesReportCategoryValue objects and, when a
 * field fails to parse, return false with a null result instead of partial data.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using CyroRex.BrariVo.Helpers;
using CyroRex.BrariVo.Extensions;

namespace CyroRex.BrariVo.Models
{
	/// <summary>
	/// Holds a fixed set of five categories, each of which the constructor requires to be non-null.
	/// </summary>
	public sealed class LegacyTotals
	{
		public LegacyTotals(
			SalesReportCategoryValue financial,
			SalesReportCategoryValue prepaid,
			SalesReportCategoryValue petroCard,
			SalesReportCategoryValue axaPay,
			SalesReportCategoryValue loyalty)
		{
			Financial = financial ?? throw new ArgumentNullException(nameof(financial));
			Prepaid = prepaid ?? throw new ArgumentNullException(nameof(prepaid));
			PetroCard = petroCard ?? throw new ArgumentNullException(nameof(petroCard));
			AxaPay = axaPay ?? throw new ArgumentNullException(nameof(axaPay));
			Loyalty = loyalty ?? throw new ArgumentNullException(nameof(loyalty));
		}

		public SalesReportCategoryValue Financial { get; }
		public SalesReportCategoryValue Prepaid { get; }
		public SalesReportCategoryValue PetroCard { get; }
		public SalesReportCategoryValue AxaPay { get; }
		public SalesReportCategoryValue Loyalty { get; }

		internal static Boolean TryParse(String data, out LegacyTotals counters)
		{
			counters = null;

			if (String.IsNullOrWhiteSpace(data))
				return false;

			// The layout is 6 leading zeros, then ten 24-character blocks (a 4-digit count and a
			// 20-digit amount). Refunds come before sales, in the order financial, prepaid,
			// petroCard, axaPay, loyalty, giving 6 + 10 * 24 = 246.
			if (data.Length != 246)
				return false;

			if (data.Substring(0, 6) != "000000")
				return false;

			if (!Int32.TryParse(data.Substring(6, 4), out var financialRefundsCount))
				return false;

			// Amount fields are 20 characters wide but parse into Int32, so a value above
			// 2147483647 fails and the whole record returns false. "00000000000000012345" becomes
			// 12345, and later 123.45.
			if (!Int32.TryParse(data.Substring(10, 20), out var financialRefundsAmount))
				return false;

			if (!Int32.TryParse(data.Substring(30, 4), out var financialSalesCount))
				return false;

			if (!Int32.TryParse(data.Substring(34, 20), out var financialSalesAmount))
				return false;

			if (!Int32.TryParse(data.Substring(54, 4), out var prepaidRefundsCount))
				return false;

			if (!Int32.TryParse(data.Substring(58, 20), out var prepaidRefundsAmount))
				return false;

			if (!Int32.TryParse(data.Substring(78, 4), out var prepaidSalesCount))
				return false;

			if (!Int32.TryParse(data.Substring(82, 20), out var prepaidSalesAmount))
				return false;

			if (!Int32.TryParse(data.Substring(102, 4), out var petroCardRefundsCount))
				return false;

			if (!Int32.TryParse(data.Substring(106, 20), out var petroCardRefundsAmount))
				return false;

			if (!Int32.TryParse(data.Substring(126, 4), out var petroCardSalesCount))
				return false;

			if (!Int32.TryParse(data.Substring(130, 20), out var petroCardSalesAmount))
				return false;

			if (!Int32.TryParse(data.Substring(150, 4), out var axaPayRefundsCount))
				return false;

			if (!Int32.TryParse(data.Substring(154, 20), out var axaPayRefundsAmount))
				return false;

			if (!Int32.TryParse(data.Substring(174, 4), out var axaPaySalesCount))
				return false;

			if (!Int32.TryParse(data.Substring(178, 20), out var axaPaySalesAmount))
				return false;

			if (!Int32.TryParse(data.Substring(198, 4), out var loyaltyRefundsCount))
				return false;

			if (!Int32.TryParse(data.Substring(202, 20), out var loyaltyRefundsAmount))
				return false;

			if (!Int32.TryParse(data.Substring(222, 4), out var loyaltySalesCount))
				return false;

			if (!Int32.TryParse(data.Substring(226, 20), out var loyaltySalesAmount))
				return false;

			// Amounts arrive in hundredths, and AsDecimal(2) divides them by 100. The constructor
			// takes sales first, while the record lists refunds first.
			var financial = new SalesReportCategoryValue(
				financialSalesCount,
				financialSalesAmount.AsDecimal(2),
				financialRefundsCount,
				financialRefundsAmount.AsDecimal(2));

			var prepaid = new SalesReportCategoryValue(
				prepaidSalesCount,
				prepaidSalesAmount.AsDecimal(2),
				prepaidRefundsCount,
				prepaidRefundsAmount.AsDecimal(2));

			var petroCard = new SalesReportCategoryValue(
				petroCardSalesCount,
				petroCardSalesAmount.AsDecimal(2),
				petroCardRefundsCount,
				petroCardRefundsAmount.AsDecimal(2));

			var axaPay = new SalesReportCategoryValue(
				axaPaySalesCount,
				axaPaySalesAmount.AsDecimal(2),
				axaPayRefundsCount,
				axaPayRefundsAmount.AsDecimal(2));

			var loyalty = new SalesReportCategoryValue(
				loyaltySalesCount,
				loyaltySalesAmount.AsDecimal(2),
				loyaltyRefundsCount,
				loyaltyRefundsAmount.AsDecimal(2));

			counters = new LegacyTotals(financial, prepaid, petroCard, axaPay, loyalty);

			return true;
		}
	}

	public sealed class SalesReport
	{
		/// <summary>
		/// Categories is a read-only wrapper around the caller's list, not a copy, so later changes
		/// to that list stay visible.
		/// </summary>
		public SalesReport(String name, IList<SalesReportCategory> categories)
		{
			if (String.IsNullOrWhiteSpace(name))
				throw new ArgumentException("'name' cannot be null or whitespace.", nameof(name));

			if (categories == null)
				throw new ArgumentNullException(nameof(categories));

			Name = name;
			Categories = new ReadOnlyCollection<SalesReportCategory>(categories);
		}

		public String Name { get; }
		public IReadOnlyList<SalesReportCategory> Categories { get; }

		public override String ToString()
			=> $"{Name} ({String.Join("; ", Categories)})";
	}

	public sealed class SalesReportCategory
	{
		/// <summary>
		/// Unlike SalesReport, this constructor accepts a whitespace-only name; only null and empty
		/// names are rejected.
		/// </summary>
		public SalesReportCategory(String name, SalesReportCategoryValue value)
		{
			if (String.IsNullOrEmpty(name))
				throw new ArgumentException("'name' cannot be null or empty.", nameof(name));

			Name = name;
			Value = value ?? throw new ArgumentNullException(nameof(value));
		}

		public String Name { get; }
		public SalesReportCategoryValue Value { get; }

		public override String ToString()
			=> $"{Name}: {Value}";
	}

	/// <summary>
	/// Holds one category's sales and refund counts and amounts exactly as given.
	/// </summary>
	public sealed class SalesReportCategoryValue
	{
		public SalesReportCategoryValue(Int32 salesCount, Decimal salesAmount, Int32 refundCount, Decimal refundAmount)
		{
			RefundCount = refundCount;
			SalesCount = salesCount;
			RefundAmount = refundAmount;
			SalesAmount = salesAmount;
		}

		public Int32 RefundCount { get; }
		public Int32 SalesCount { get; }
		public Decimal RefundAmount { get; }
		public Decimal SalesAmount { get; }

		public override String ToString()
			=> $"{SalesCount} sale(s): {SalesAmount}, {RefundCount} Refund(s): {RefundAmount}";
	}

	public sealed class Totals
	{
		/// <summary>
		/// Like SalesReport, this keeps a read-only wrapper over the caller's list rather than a
		/// copy.
		/// </summary>
		public Totals(IList<SalesReport> salesReports)
		{
			if (salesReports == null)
				throw new ArgumentNullException(nameof(salesReports));

			SalesReports = new ReadOnlyCollection<SalesReport>(salesReports);
		}

		public IReadOnlyList<SalesReport> SalesReports { get; }

		internal static Boolean TryParse(String data, out Totals counters)
		{
			counters = null;

			// Null, empty or whitespace input returns false. Input made only of 0x1D characters
			// leaves no entries and returns true with no reports.
			if (String.IsNullOrWhiteSpace(data))
				return false;

			var salesReports = data.Split(new[] { (Char)0x1D }, StringSplitOptions.RemoveEmptyEntries);
			var result = new List<SalesReport>();

			foreach (var salesReport in salesReports)
			{
				// The first 0x1E-separated line holds the report name, cut at its first 0x0D; each
				// later line is one category.
				var lines = salesReport.Split(new[] { (Char)0x1E }, StringSplitOptions.RemoveEmptyEntries);
				var name = lines[0].Split((Char)0x0D)[0];
				var categories = new List<SalesReportCategory>();

				foreach (var line in lines.Skip(1))
				{
					// If a line has no 0x0D, IndexOf returns -1 and the parse returns false.
					var separator = line.IndexOf((Char)0x0D);
					if (separator < 0)
						return false;
					var categoryName = line.Substring(0, separator);

					// Trims possible end-of-transmission characters from the values

					var segments = line
						.Trim((Char)0x04)
						.Substring(separator + 1)
						.Split((Char)0x23, (Char)0x3B);

					// Two segments mean sales only, and the refunds stay 0. Four segments add
					// refunds. Any other count fails the whole parse.
					if (segments.Length != 2 && segments.Length != 4)
						return false;

					if(!Int32.TryParse(segments[0], out var salesCount))
						return false;

					// A decimal comma is turned into a point and parsed with the invariant
					// culture, so "150,00" and "150.00" both give 150.00.
					if (!Decimal.TryParse(segments[1].Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out var salesAmount))
						return false;

					var refundCount = 0;
					var refundAmount = 0M;

					if (segments.Length > 2)
					{
						if (!Int32.TryParse(segments[2], out refundCount))
							return false;

						if (!Decimal.TryParse(segments[3].Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out refundAmount))
							return false;
					}

					var reportValue = new SalesReportCategoryValue(salesCount, salesAmount, refundCount, refundAmount);
					var entry = new SalesReportCategory(categoryName, reportValue);

					categories.Add(entry);
				}

				var report = new SalesReport(name, categories);

				result.Add(report);
			}

			counters = new Totals(result);
			return true;
		}
	}
}
