/*
 * The two device ids get their defaults through DeviceId's explicit string conversion, and the
 * response timeout defaults to 30 seconds.
 */
using System;
using CyroRex.BrariVo.Models;

namespace CyroRex.BrariVo.Configuration
{
	public sealed class AxaTerminalSessionConfiguration
	{
		private Int32 responseTimeoutInSeconds = 30;

		public DeviceId CashRegisterDeviceId { get; set; } = (DeviceId)"TIL001";
		public DeviceId PosTerminalDeviceId { get; set; } = (DeviceId)"POS001";

		public Int32 ResponseTimeoutInSeconds
		{
			get => responseTimeoutInSeconds;
			set
			{
				// Zero and negative timeouts are rejected, so the stored value is always at least
				// 1.
				if (value <= 0)
					throw new ArgumentOutOfRangeException(nameof(value), "Positive non-zero value expected.");

				responseTimeoutInSeconds = value;
			}
		}
	}
}
