/*
 * Prism interaction confirmation that also carries a Plu.
 */
using CyroRex.mPOS.Core.Models;

using Prism.Interactivity.InteractionRequest;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.Models.Confirmations
{
	public class PluConfirmation : Confirmation
	{
		public Plu Plu { get; set; }
	}
}
