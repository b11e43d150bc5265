/*
 * Groups the transport and session settings; both objects exist from construction and are changed
 * only through their own properties.
 */
namespace CyroRex.BrariVo.Configuration
{
	public sealed class AxaTerminalConfiguration
	{
		public AxaTerminalTransportConfiguration Transport { get; } = new AxaTerminalTransportConfiguration();
		public AxaTerminalSessionConfiguration Session { get; } = new AxaTerminalSessionConfiguration();
	}
}
