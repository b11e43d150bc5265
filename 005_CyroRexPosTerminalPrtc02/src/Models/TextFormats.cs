using System;

namespace CyroRex.PosTerminal.Prtc02.Models
{
	/// <summary>
	/// Represents a flag holding info about formatting different parts of the text being displayed
	/// / printed on a poster terminal.
	/// </summary>
	[Flags]
	public enum TextFormats
	{
		/// <summary>
		/// No text format in use.
		/// </summary>
		None = 0,

		/// <summary>
		/// Part of text having double height
		/// </summary>
		DoubleHeight = 1,

		/// <summary>
		/// Part of text bold
		/// </summary>
		Bold = 2,

		/// <summary>
		/// Center text.
		/// </summary>
		Center = 4
	}
}
