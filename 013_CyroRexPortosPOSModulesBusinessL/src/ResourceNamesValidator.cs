using System.Linq;

namespace CyroRex.Portos.POS.Modules.BusinessLogicModule.Services
{
    /// <summary>
    /// A resource name is the server's name of one kind of resource, such as "plus" or
    /// "dailySalesReports": a letter followed by letters or digits.
    /// </summary>
    internal static class ResourceNamesValidator
    {
        public static bool IsValid(string resourceName)
        {
            return !string.IsNullOrEmpty(resourceName)
                && char.IsLetter(resourceName[0])
                && resourceName.All(char.IsLetterOrDigit);
        }
    }
}
