// Stand-in for the maker's CyroRex.Common.Helpers secure string helper.
using System.Security;

namespace CyroRex.Common.Helpers
{
    public static class SecureStringHelper
    {
        /// <summary>
        /// Copies the text into a read-only SecureString; null gives an empty one.
        /// </summary>
        public static SecureString ToSecureString(this string self)
        {
            var result = new SecureString();
            foreach (char c in self ?? string.Empty)
            {
                result.AppendChar(c);
            }

            result.MakeReadOnly();
            return result;
        }
    }
}
