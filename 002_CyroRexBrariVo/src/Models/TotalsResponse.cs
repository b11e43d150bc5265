/*
 * Totals reply from closure or subtotals requests. The print, message and print-type values are
 * read from the packet on each access. The four TryGet methods pass the TotalsServer or TotalsPos
 * string to either the fixed-width LegacyTotals parser or the separator-based Totals parser.
 */
using System;

namespace CyroRex.BrariVo.Models
{
	public sealed class TotalsResponse
		: FunctionCommandResult
	{
		internal TotalsResponse(ResponsePacket response)
			: base(response)
		{
		}

		public PrintText PrintData
			=> PrintText.FromMultilineStringOrNull(Response.GetStringValueOrNull(FunctionResponseParameter.Print));

		public String DisplayMessage
			=> Response.GetStringValueOrNull(FunctionResponseParameter.DisplayMessage);

		public String Text
			=> Response.GetStringValue(FunctionResponseParameter.Text);

		public Boolean? PrintImmediately
			=> Response.GetBooleanValueOrNull(FunctionResponseParameter.PrintImmediately, "1", "0");

		public PrintType? PrintType
		{
			get
			{
				var printType = Response.GetIntValueOrNull(FunctionResponseParameter.PrintType);
				return printType != null
					? (PrintType?)printType
					: null;
			}
		}

		/// <summary>
		/// The legacy parser accepts only the 246-character layout. The separator-based parser
		/// returns true even for text with no separators, treating it as one report name with no
		/// categories.
		/// </summary>
		public Boolean TryGetLegacyTotalsServer(out LegacyTotals counters)
			=> LegacyTotals.TryParse(Response.GetStringValue(FunctionResponseParameter.TotalsServer), out counters);

		public Boolean TryGetLegacyTotalsPos(out LegacyTotals counters)
			=> LegacyTotals.TryParse(Response.GetStringValue(FunctionResponseParameter.TotalsPos), out counters);

		public Boolean TryGetTotalsServer(out Totals counters)
			=> Totals.TryParse(Response.GetStringValue(FunctionResponseParameter.TotalsServer), out counters);

		public Boolean TryGetTotalsPos(out Totals counters)
			=> Totals.TryParse(Response.GetStringValue(FunctionResponseParameter.TotalsPos), out counters);
	}
}
