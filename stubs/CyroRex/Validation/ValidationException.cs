// Stand-in for the maker's CyroRex.Validation.ValidationException: an object that failed its validation.
using System;
using System.Linq;

namespace CyroRex.Validation
{
    public class ValidationException : Exception
    {
        public ValidationException(string message)
            : base(message)
        {
        }

        public ValidationResult Result { get; private set; }

        public object Target { get; private set; }

        /// <summary>
        /// The message lists every error of the result, one a line.
        /// </summary>
        public static ValidationException Create(ValidationResult result, object target)
        {
            var message = string.Join(Environment.NewLine, result.Errors.Select(e => e.ErrorMessage));
            return new ValidationException(message) { Result = result, Target = target };
        }
    }
}
