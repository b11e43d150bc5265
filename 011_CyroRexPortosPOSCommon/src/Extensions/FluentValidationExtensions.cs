/*
 * Converts each FluentValidation error into a DataAnnotations ValidationResult holding its message
 * and its one property name, keeping order; the sequence is built lazily.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace CyroRex.Portos.POS.Common.Extensions
{
	public static class FluentValidationExtensions
	{
		public static IEnumerable<ValidationResult> ToValidationResult(this FluentValidation.Results.ValidationResult validationResult) =>
			validationResult.Errors.Select(item => new ValidationResult(item.ErrorMessage, new List<string> { item.PropertyName }));
	}
}
