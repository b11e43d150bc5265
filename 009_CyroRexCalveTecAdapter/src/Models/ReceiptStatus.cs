/*
 * Receipt state parsed from the first FRSTAT item.
 */
namespace CyroRex.CalveTecAdapter.Models
{
	public enum ReceiptStatus
	{
		None = 0,

		Opened = 1,

		InPayment = 2,

		Closed = 3
	}
}
