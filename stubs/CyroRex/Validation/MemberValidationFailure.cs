// Stand-in for the maker's CyroRex.Validation.MemberValidationFailure: one error of one property.
namespace CyroRex.Validation
{
    public class MemberValidationFailure
    {
        public MemberValidationFailure(string propertyName, string errorMessage)
        {
            PropertyName = propertyName;
            ErrorMessage = errorMessage;
        }

        public string PropertyName { get; }

        public string ErrorMessage { get; }

        public override string ToString() => ErrorMessage;
    }
}
