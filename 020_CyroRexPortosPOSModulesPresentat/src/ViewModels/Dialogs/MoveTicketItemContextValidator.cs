/*
 * Builds the move rules from the source item's quantity and whether its PLU can be split. The
 * discount rate must pass the shared discount check. The quantity must be non-zero, lie between
 * zero and the source quantity inclusive, and be whole when the PLU is not splittable.
 */
using FluentValidation;
using CyroRex.Math;
using CyroRex.mPOS.Core.Validators;
using System;
using System.Linq.Expressions;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels.Dialogs
{
    internal sealed class MoveTicketItemContextValidator : BaseFluentValidator<MoveTicketItemContext>
    {
        public MoveTicketItemContextValidator(Quantity qty, bool isPluSplittable)
        {
            // Ordering the bounds keeps negative source quantities valid: 3 gives 0..3, -2 gives
            // -2..0, and the non-zero rule then excludes 0.
            decimal minAmount = System.Math.Min(Decimal.Zero, qty.Amount);
            decimal maxAmount = System.Math.Max(Decimal.Zero, qty.Amount);

            RuleFor(m => m.DiscountRate)
                .SetValidator(new DiscountRatePropertyValidator());

            RuleFor(m => m.Quantity)
                .SetValidator(new IntegerQuantityPropertyValidator())
                .When(_ => !isPluSplittable);

            RuleFor(m => m.Quantity)
                .SetValidator(new InclusiveBetweenQuantityPropertyValidator(minAmount, maxAmount));

            RuleFor(m => m.Quantity)
                .SetValidator(new NonZeroQuantityPropertyValidator());
        }
    }
}
