/*
 * Puts a backslash before every separator in a cell, so "a;b" with ';' becomes "a\;b"; null stays
 * null.
 */
using System;

namespace CyroRex.Portos.POS.Modules.SaleDeletionsModule.Extensions
{
    internal static class StringExtensions
    {
        public static string ToCsvCell(this string value, char separatorChar)
        {
            if (value == null)
            {
                return null;
            }

            return value.Replace(separatorChar.ToString(), "\\" + separatorChar);
        }
    }
}
