/*
 * Event arguments carrying a nullable resource update status, set once at construction.
 */
using System;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.Models
{
	public sealed class ResourceUpdateStatusEventArgs : EventArgs
	{
		public ResourceUpdateStatusEventArgs(ResourceUdpateStatus? status)
		{
			Status = status;
		}

		public ResourceUdpateStatus? Status { get; private set; }
	}
}
