/*
 * Holds the terminal's network endpoint, which is required and throws on null, plus an
 * acknowledgement timeout of 3 seconds and the windows-1250 text encoding when none is given.
 */
using System;
using System.Net;
using System.Text;

namespace CyroRex.PosTerminal.Prtc02
{
	public sealed class Prtc02TerminalTransportConfiguration
	{
		static Prtc02TerminalTransportConfiguration()
		{
			// The code-pages provider must be registered before windows-1250 can be looked up on
			// runtimes without legacy code pages. The static constructor does this before
			// DefaultEncoding is first read.
			Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
			DefaultEncoding = Encoding.GetEncoding("windows-1250");
		}

		public Prtc02TerminalTransportConfiguration(IPEndPoint ipEndpoint, TimeSpan? ackTimeout = null, Encoding encoding = default)
		{
			IPEndPoint = ipEndpoint ?? throw new ArgumentNullException(nameof(ipEndpoint));

			Encoding = encoding ?? DefaultEncoding;
			AckTimeout = ackTimeout ?? TimeSpan.FromSeconds(3);
		}

		public IPEndPoint IPEndPoint { get; }
		
		public TimeSpan AckTimeout { get; }

		public Encoding Encoding { get; }
		
		public static Encoding DefaultEncoding { get; }
	}
}
