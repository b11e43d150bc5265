/*
 * Parses one line of print data into its text and the formats named by embedded tokens of "#$" and
 * two digits. The meaning of each token is left to PrintTextFormatsConverter.
 */
using System;
using System.Text.RegularExpressions;

namespace CyroRex.BrariVo.Models
{
    public sealed class PrintTextLine
    {
        public PrintTextLine(string text, PrintTextFormats format)
        {
            Text = text ?? throw new ArgumentNullException(nameof(text));
            Format = format;
        }

        public string Text { get; }

        public PrintTextFormats Format { get; }

        public static PrintTextLine FromString(string data)
        {
            if (data is null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            var text = default(string);
            var format = PrintTextFormats.None;

            // Every recognized token is ORed into the format. The text is whatever follows the
            // last token, recognized or not, so text before or between tokens is dropped:
            // "#$15#$14Total" gives Bold|DoubleHeight with "Total", and "ab#$99cd" gives None with
            // "cd".
            var r = new Regex(@"(?:#\$\d{2})");
            var matches = r.Matches(data);
            if (matches.Count > 0)
            {
                foreach (var i in matches)
                {
                    if (PrintTextFormatsConverter.TryParse(((Match)i).Value, out var f))
                    {
                        format |= f;
                    }
                }

                var lastMatch = matches[matches.Count - 1];
                text = data.Substring(lastMatch.Index + lastMatch.Length);
            }
            else
            {
                text = data;
            }

            return new PrintTextLine(text, format);
        }

        public override string ToString() => Text;
    }
}
