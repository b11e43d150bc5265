/*
 * Contract that hands out a task id on each Next call.
 */
using CyroRex.PosTerminal.Prtc02.Models;

namespace CyroRex.PosTerminal.Prtc02.Services
{
	internal interface ITaskIdGenerator
	{
		TaskId Next();
	}
}
