/*
 * Works on a ReceiptText through its string form, both to append a line and to count lines.
 */
using System;
using CyroRex.CalveTecAdapter.Models;

namespace CyroRex.CalveTecAdapter
{
    public static class ReceiptTextExtensions
    {
        public static Models.ReceiptText AppendLine(this ReceiptText self, string line, ReceiptTextOptions options = ReceiptTextOptions.None)
        {
            // Casting to object makes this a reference check that bypasses any equality operators
            // on ReceiptText.
            if ((object)self == null)
            {
                throw new ArgumentNullException(nameof(self));
            }

            if (line == null)
            {
                throw new ArgumentNullException(nameof(line));
            }

            // The existing text loses its first two characters, the length of "%N"; then
            // Environment.NewLine and the new line's string form are appended, and the result is
            // converted back.
            return (ReceiptText)(((string)self).Substring("%N".Length) + Environment.NewLine + (string)new ReceiptText(line, options));
        }

        public static int GetLinesCount(this ReceiptText self)
            => self != null
                ? self.ToString().SplitToLines(StringSplitOptions.None).Count
                : throw new ArgumentNullException(nameof(self));
    }
}
