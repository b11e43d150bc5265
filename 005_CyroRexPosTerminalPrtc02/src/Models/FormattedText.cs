using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace CyroRex.PosTerminal.Prtc02.Models
{
    /// <summary>
    /// Formatted text of one or more lines.
    /// </summary>
    public sealed class FormattedText : ReadOnlyCollection<FormattedTextLine>
    {
        public FormattedText(System.Collections.Generic.IList<FormattedTextLine> lines)
            : base(lines)
        {
        }

        public static FormattedText? FromMultilineStringOrNull(string? data)
        {
            if (data is null)
            {
                return null;
            }

            return FormattedText.FromMultilineString(data);
        }

        /// <summary>
        /// Escape sequences arrive as literal backslash pairs, e.g. the text "\bTotal\n\cThanks"
        /// gives a bold line "Total" and a centred line "Thanks".
        /// </summary>
        public static FormattedText FromMultilineString(string data)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));

            var lines = data
                .Replace("\\e", "") // Form feed (to be ignored). This starts a new page.
                .Split(new string[] { "\\n" }, StringSplitOptions.None)    // Line feed (maybe preceded by backslash).
                .Select(i => FormattedTextLine.FromString(i.TrimEnd('\\')))
                .ToList();

            return new FormattedText(lines);
        }

        public override string ToString()
        {
            return string.Join(Environment.NewLine, this.Items);
        }
    }
}
