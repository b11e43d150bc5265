/*
 * Checks a customer view model's credit amount and discount rate with
 * DecimalStringPropertyValidator, and exposes one shared instance for callers.
 */
using FluentValidation;
using CyroRex.mPOS.Core.Validators;
using CyroRex.Portos.POS.Common.Validators;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.Validators
{
    internal sealed class CustomerViewModelValidator : BaseFluentValidator<CustomerViewModel>
    {
        #region Singleton

        /// <summary>
        /// The constructor stays public, so further instances can be made beside this shared one;
        /// each builds the same two rules.
        /// </summary>
        public static CustomerViewModelValidator Instance { get; } = new CustomerViewModelValidator();
        #endregion

        public CustomerViewModelValidator()
        {
            RuleFor(m => m.CreditAmount)
                .SetValidator(new DecimalStringPropertyValidator());

            RuleFor(m => m.DiscountRate)
                .SetValidator(new DecimalStringPropertyValidator());
        }
    }
}
