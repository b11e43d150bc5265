// Stand-in for the product's CyroRex.mPOS.Core.Validators: the validator base and the property rules of discounts, quantities and payment types.
using System;
using CyroRex.Math;
using CyroRex.mPOS.Core.Models;
using FluentValidation;
using FluentValidation.Validators;

namespace CyroRex.mPOS.Core.Validators
{
    /// <summary>The base of the parts' validators.</summary>
    public abstract class BaseFluentValidator<T> : AbstractValidator<T>
    {
    }

    /// <summary>A discount rate is a percentage: from 0 to 100.</summary>
    public class DiscountRatePropertyValidator : PropertyValidator
    {
        protected override bool IsValid(PropertyValidatorContext context)
        {
            return context.PropertyValue is decimal rate && rate >= decimal.Zero && rate <= 100m;
        }

        protected override string GetDefaultMessageTemplate() => "Zľava musí byť v rozmedzí 0 až 100 %.";
    }

    /// <summary>A quantity of whole units, for a product that can't be split.</summary>
    public class IntegerQuantityPropertyValidator : PropertyValidator
    {
        protected override bool IsValid(PropertyValidatorContext context)
        {
            return context.PropertyValue is Quantity quantity && decimal.Truncate(quantity.Amount) == quantity.Amount;
        }

        protected override string GetDefaultMessageTemplate() => "Množstvo musí byť celé číslo.";
    }

    /// <summary>A quantity whose amount lies from the lower to the upper bound, both included.</summary>
    public class InclusiveBetweenQuantityPropertyValidator : PropertyValidator
    {
        private readonly decimal from;
        private readonly decimal to;

        public InclusiveBetweenQuantityPropertyValidator(decimal from, decimal to)
        {
            if (to < from)
                throw new ArgumentOutOfRangeException(nameof(to), "The upper bound is below the lower one.");
            this.from = from;
            this.to = to;
        }

        protected override bool IsValid(PropertyValidatorContext context)
        {
            if (!(context.PropertyValue is Quantity quantity))
                return false;
            context.MessageFormatter.AppendArgument("From", from).AppendArgument("To", to);
            return quantity.Amount >= from && quantity.Amount <= to;
        }

        protected override string GetDefaultMessageTemplate() => "Množstvo musí byť v rozmedzí {From} až {To}.";
    }

    public class NonZeroQuantityPropertyValidator : PropertyValidator
    {
        protected override bool IsValid(PropertyValidatorContext context)
        {
            return context.PropertyValue is Quantity quantity && quantity.Amount != decimal.Zero;
        }

        protected override string GetDefaultMessageTemplate() => "Množstvo nesmie byť nulové.";
    }

    /// <summary>A payment needs a payment type with its number.</summary>
    public class TicketPaymentTypeInfoValidator : AbstractValidator<TicketPaymentTypeInfo>
    {
        public TicketPaymentTypeInfoValidator()
        {
            RuleFor(p => p.Number).NotNull().WithMessage("Platidlo nie je zvolené.");
        }
    }
}
