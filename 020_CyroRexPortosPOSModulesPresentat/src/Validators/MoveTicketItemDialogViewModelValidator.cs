/*
 * Applies DecimalStringPropertyValidator to the discount, unit price and quantity of the
 * move-ticket-item dialog view model, with one rule per property registered through the
 * FluentValidation base.
 */
using FluentValidation;
using CyroRex.mPOS.Core.Validators;
using CyroRex.Portos.POS.Common.Validators;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels.Dialogs;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.Validators
{
    internal class MoveTicketItemDialogViewModelValidator : BaseFluentValidator<MoveTicketItemDialogViewModel>
    {
        #region Singleton

        /// <summary>
        /// Created once at type initialisation; because the class is not sealed and the constructor
        /// is public, subclasses and further instances remain possible.
        /// </summary>
        public static MoveTicketItemDialogViewModelValidator Instance { get; } = new MoveTicketItemDialogViewModelValidator();
        #endregion

        public MoveTicketItemDialogViewModelValidator()
        {
            RuleFor(m => m.Discount)
                .SetValidator(new DecimalStringPropertyValidator());

            RuleFor(m => m.UnitPrice)
                .SetValidator(new DecimalStringPropertyValidator());

            RuleFor(m => m.Quantity)
                .SetValidator(new DecimalStringPropertyValidator());
        }
    }
}
