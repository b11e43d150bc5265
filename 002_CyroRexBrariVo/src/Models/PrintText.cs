/*
 * Holds print text as a read-only list of PrintTextLine items, built by splitting a multiline
 * string and parsing each line's format codes. ToString joins only the lines' plain text with
 * Environment.NewLine, so the format codes are not restored.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CyroRex.BrariVo.Models
{
    public sealed class PrintText : System.Collections.ObjectModel.ReadOnlyCollection<PrintTextLine>
    {
        public PrintText(IList<PrintTextLine> lines) : base(lines)
        {
        }

        public static PrintText FromMultilineStringOrNull(string data)
        {
            if (data == null)
            {
                return null;
            }
            return FromMultilineString(data);
        }

        public static PrintText FromMultilineString(string data)
        {
            if (data is null)
            {
                throw new ArgumentNullException(nameof(data));
            }
            // "\r\n" is listed first so a CRLF counts as one break instead of two; empty lines are
            // kept, so "a\n\nb" gives three lines.
            var lines = data.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None)
                            .Select(i => PrintTextLine.FromString(i))
                            .ToList();
            return new PrintText(lines);
        }

        public override string ToString()
        {
            return string.Join(Environment.NewLine, Items);
        }
    }
}
