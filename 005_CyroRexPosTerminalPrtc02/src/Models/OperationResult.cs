/*
 * Overall result codes: 0 success, 1 declined, 9 error.
 */
namespace CyroRex.PosTerminal.Prtc02.Models
{
	public enum OperationResult
	{
		Success = 0,
		Declined = 1,
		Error = 9
	}
}
