/*
 * Input device codes, stored as the characters K and B.
 */
namespace CyroRex.PosTerminal.Prtc02.Models
{
	public enum InputDevice
	{
		Keyboard = 'K',

		BarCodeReader = 'B'
	}
}
