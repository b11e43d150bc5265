/*
 * Reads attributes from enum members by reflection, finding the member whose name equals the
 * value's ToString. GetDescription builds on this to return DescriptionAttribute text, such as
 * "AT" for Prtc02Subcommand.AllTotals.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace CyroRex.PosTerminal.Extensions
{
    internal static class EnumExtensions
    {
        public static TAttribute GetAttribute<TAttribute>(this Enum enumValue) where TAttribute : Attribute
        {
            var enumValueAsString = enumValue.ToString();
            var memberInfo = enumValue.GetType()
                .GetTypeInfo()
                .GetMember(enumValueAsString)
                .FirstOrDefault();

            // A value with no named member, such as an undefined number cast to the enum, finds no
            // member and ends here.
            if (memberInfo == null)
            {
                throw new InvalidOperationException("Cannot access attribute.");
            }

            return (TAttribute)memberInfo.GetCustomAttribute(typeof(TAttribute));
        }

        public static string GetDescription(this Enum self)
        {
            var attributes = self.GetAttribute<DescriptionAttribute>();
            // A member without a DescriptionAttribute gives null from GetAttribute, so reading
            // Description then throws.
            return attributes.Description;
        }
    }
}
