/*
 * Holds the payment view model's validation rules. The Amount string must pass a decimal-string
 * check, and the payment type is checked by its own validator. The single shared Instance is what
 * TicketPaymentViewModel passes to its base constructor.
 */
using FluentValidation;
using CyroRex.mPOS.Core.Models;
using CyroRex.mPOS.Core.Validators;
using CyroRex.Portos.POS.Common.Validators;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels
{
    internal sealed class TicketPaymentViewModelValidator : BaseFluentValidator<TicketPaymentViewModel>
    {
        public TicketPaymentViewModelValidator()
        {
            this.RuleFor(m => m.Amount)
                .SetValidator(new DecimalStringPropertyValidator());

            this.RuleFor(tp => tp.PaymentType)
                .SetValidator(new TicketPaymentTypeInfoValidator());
        }

        public static TicketPaymentViewModelValidator Instance { get; } = new TicketPaymentViewModelValidator();
    }
}
