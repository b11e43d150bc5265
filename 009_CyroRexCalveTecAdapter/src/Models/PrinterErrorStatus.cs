/*
 * Printer error state parsed from the fourth FRSTAT item.
 */
namespace CyroRex.CalveTecAdapter.Models
{
	public enum PrinterErrorStatus
	{
		None = 0,

		PaperOut = 1
	}
}
