// Stand-in for the maker's CyroRex.Math.Internal: the check that two amounts share a currency or unit.
using System;

namespace CyroRex.Math.Internal
{
    public static class UnitHelper
    {
        /// <summary>
        /// The label two operands share; an empty label (a default value) takes the other's.
        /// Different labels can't be added or compared: no exchange rate or conversion is known.
        /// </summary>
        public static string Join(string a, string b, string what)
        {
            if (string.IsNullOrEmpty(a))
                return b;
            if (string.IsNullOrEmpty(b) || string.Equals(a, b, StringComparison.Ordinal))
                return a;
            throw new InvalidOperationException($"Cannot combine amounts of different {what}: '{a}' and '{b}'.");
        }
    }
}
