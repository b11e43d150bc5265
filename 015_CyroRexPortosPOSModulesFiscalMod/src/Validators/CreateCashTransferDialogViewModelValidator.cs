/*
 * Validates the cash-transfer dialog's Amount with a decimal-string rule, against the concrete
 * view model type rather than its interface.
 */
using CyroRex.mPOS.Core.Validators;
using CyroRex.Portos.POS.Common.Validators;
using CyroRex.Portos.POS.Modules.FiscalModule.ViewModels.Dialogs;

namespace CyroRex.Portos.POS.Modules.FiscalModule.Validators
{
    public class CreateCashTransferDialogViewModelValidator : BaseFluentValidator<CashTransferDialogViewModel>
    {
        /// <summary>
        /// One shared instance, created by the static initializer.
        /// </summary>
        public static CreateCashTransferDialogViewModelValidator Instance { get; } = new CreateCashTransferDialogViewModelValidator();

        public CreateCashTransferDialogViewModelValidator()
        {
            RuleFor(m => m.Amount)
                .SetValidator(new DecimalStringPropertyValidator());
        }
    }
}
