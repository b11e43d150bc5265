/*
 * Groups the session settings and the network transport settings into one object; both are stored
 * as given, with no null checks.
 */
namespace CyroRex.PosTerminal.Prtc02
{
	public sealed class Prtc02TerminalConfiguration
	{
		public Prtc02TerminalConfiguration(
			Prtc02TerminalSessionConfiguration session,
			Prtc02TerminalTransportConfiguration transport)
		{
			Session = session;
			Transport = transport;
		}

		public Prtc02TerminalSessionConfiguration Session { get; }
		public Prtc02TerminalTransportConfiguration Transport { get; }
	}
}
