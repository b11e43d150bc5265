/*
 * Compares versions strictly: equal versions, say 5 and 5, count as not newer.
 */
using CyroRex.mPOS.Core.Models;

namespace CyroRex.Portos.POS.Modules.BusinessLogicModule.Services
{
    public static class IVersionableObjectExtensions
    {
        public static bool IsNewerThan(this IVersionableObject self, IVersionableObject other)
        {
            return self.GetVersion() > other.GetVersion();
        }
    }
}
