// Stand-in for the maker's CyroRex.Validation.ValidationResult: the errors of one validation.
using System.Collections.Generic;
using System.Linq;

namespace CyroRex.Validation
{
    public class ValidationResult
    {
        private ValidationResult(IReadOnlyList<MemberValidationFailure> errors)
        {
            Errors = errors;
        }

        public IReadOnlyList<MemberValidationFailure> Errors { get; }

        public bool HasErrors => Errors.Count > 0;

        public static ValidationResult Create(IEnumerable<MemberValidationFailure> errors)
        {
            return new ValidationResult((errors ?? Enumerable.Empty<MemberValidationFailure>()).ToList());
        }
    }
}
