/*
 * Combinable text style flags, so DoubleWidth | DoubleHeight gives 3.
 */
using System;

namespace CyroRex.CalveTecAdapter.Models
{
	[Flags]
	public enum ReceiptTextOptions
	{
		None = 0,

		DoubleWidth = 1 << 0,

		DoubleHeight = 1 << 1
	}
}
