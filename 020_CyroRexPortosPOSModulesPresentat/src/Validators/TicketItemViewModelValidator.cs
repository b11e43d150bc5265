/*
 * Registers DecimalStringPropertyValidator for a ticket item's unit price, quantity amount and
 * discount rate, one rule per property, through the FluentValidation base.
 */
using FluentValidation;
using CyroRex.mPOS.Core.Validators;
using CyroRex.Portos.POS.Common.Validators;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.Validators
{
    internal class TicketItemViewModelValidator : BaseFluentValidator<TicketItemViewModel>
    {
        #region Singleton

        public static TicketItemViewModelValidator Instance { get; } = new TicketItemViewModelValidator();
        #endregion

        public TicketItemViewModelValidator()
        {
            // FluentValidation evaluates each rule separately, so one failing property does not
            // stop the others from being checked and reported.
            RuleFor(m => m.UnitPrice)
                .SetValidator(new DecimalStringPropertyValidator());

            RuleFor(m => m.QuantityAmount)
                .SetValidator(new DecimalStringPropertyValidator());

            RuleFor(m => m.DiscountRate)
                .SetValidator(new DecimalStringPropertyValidator());
        }
    }
}
