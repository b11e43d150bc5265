/*
 * Registration modes for composition, declared inside the MEF namespace
 * System.ComponentModel.Composition.
 */
namespace System.ComponentModel.Composition
{
    public enum RegistrationPolicy
    {
        Type,
        Instance,
        ExportThisType,
        SubstituteSingleType,
        Manual,
        Register,
        Singleton
    }
}
