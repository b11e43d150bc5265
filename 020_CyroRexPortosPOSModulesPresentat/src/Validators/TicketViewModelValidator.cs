/*
 * Validates only the ticket view model's discount rate with DecimalStringPropertyValidator; no
 * other ticket property has a rule here.
 */
using FluentValidation;
using CyroRex.mPOS.Core.Validators;
using CyroRex.Portos.POS.Common.Validators;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.Validators
{
    internal sealed class TicketViewModelValidator : BaseFluentValidator<TicketViewModel>
    {
        #region Singleton

        /// <summary>
        /// Shared instance built at type initialisation; its rule set is fixed in the constructor.
        /// </summary>
        public static TicketViewModelValidator Instance { get; } = new TicketViewModelValidator();
        #endregion

        public TicketViewModelValidator()
        {
            RuleFor(m => m.DiscountRate)
                .SetValidator(new DecimalStringPropertyValidator());
        }
    }
}
