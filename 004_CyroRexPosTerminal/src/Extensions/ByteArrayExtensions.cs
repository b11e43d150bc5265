/*
 * Appends one optional field to a ByteArray: separator byte, identifier char, then the encoded
 * value.
 */
using CyroRex.PosTerminal.Helpers;
using System;

namespace CyroRex.PosTerminal.Extensions
{
    internal static class ByteArrayExtensions
    {
        internal static void AddOptionalParam(this ByteArray self, byte fieldSeparator, char fieldIdentifier, string value)
        {
            // The value is checked before any Add, so a rejected null or empty value leaves the
            // array unchanged.
            if (String.IsNullOrEmpty(value))
            {
                throw new ArgumentNullException(nameof(value));
            }

            self.Add(fieldSeparator);
            self.Add(fieldIdentifier);
            self.Add(value);
        }
    }
}
