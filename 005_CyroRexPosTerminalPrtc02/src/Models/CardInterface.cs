/*
 * Ways a card was read; Unknown is the NUL character, numeric 0.
 */
namespace CyroRex.PosTerminal.Prtc02.Models
{
	public enum CardInterface
	{
		Unknown = '\0',
		Magstripe = 1,
		Chip = 2,
		Contactless = 3
	}
}
