/*
 * Device operating modes, mapped from FRMODEINFO replies.
 */
namespace CyroRex.CalveTecAdapter.Models
{
	public enum DeviceMode
	{
		ECR,
		FiscalPrinter,
		PosTerminal
	}
}
