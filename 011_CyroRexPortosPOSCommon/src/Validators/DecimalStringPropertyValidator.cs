using System.Globalization;
using FluentValidation.Validators;

namespace CyroRex.Portos.POS.Common.Validators
{
	/// <summary>
	/// Accepts text that parses as a decimal in the current culture with NumberStyles.Number, the
	/// way the view models convert typed amounts; null or empty text is refused.
	/// </summary>
	public class DecimalStringPropertyValidator : PropertyValidator
	{
		protected override bool IsValid(PropertyValidatorContext context)
		{
			return decimal.TryParse(context.PropertyValue as string, NumberStyles.Number, CultureInfo.CurrentCulture, out _);
		}

		protected override string GetDefaultMessageTemplate() => "Hodnota nie je platné číslo.";
	}
}
