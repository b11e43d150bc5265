/*
 * Attribute that carries a RegistrationPolicy chosen at construction, readable and settable
 * through its property.
 */
namespace System.ComponentModel.Composition
{
    public class PartRegistrationPolicyAttribute : Attribute
    {
        public PartRegistrationPolicyAttribute(RegistrationPolicy policy)
        {
            this.RegistrationPolicy = policy;
        }

        public RegistrationPolicy RegistrationPolicy
        {
            get; set;
        }
    }
}
