/*
 * Contract that hands out a session id on each Next call.
 */
using CyroRex.PosTerminal.Prtc02.Models;

namespace CyroRex.PosTerminal.Prtc02.Services
{
	internal interface ISessionIdGenerator
	{
		SessionId Next();
	}
}
