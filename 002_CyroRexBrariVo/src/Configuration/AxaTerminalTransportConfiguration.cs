/*
 * Transport settings that default to the loopback address on port 2244 and the ISO-8859-2 text
 * encoding.
 */
using System;
using System.Net;
using System.Text;

namespace CyroRex.BrariVo.Configuration
{
	public sealed class AxaTerminalTransportConfiguration
	{
		/// <summary>
		/// This runs before any instance is built, so the Encoding default below can be resolved.
		/// </summary>
		static AxaTerminalTransportConfiguration()
		{
			// Without this, Encoding.GetEncoding('ISO-8859-2') will throw an ArgumentException

			Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
		}

		public IPEndPoint IPEndPoint { get; set; } = new IPEndPoint(IPAddress.Loopback, 2244);
		public Encoding Encoding { get; set; } = Encoding.GetEncoding("ISO-8859-2");
	}
}
