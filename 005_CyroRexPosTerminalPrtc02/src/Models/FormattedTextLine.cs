/*
 * Parses one line of printer text that carries backslash-plus-lowercase-letter format codes.
 * FromString finds every such pair anywhere in the line and ORs each one PrintTextFormatsConverter
 * recognises into a combined TextFormats value. It keeps only the text after the last pair.
 */
using System;
using System.Text.RegularExpressions;

namespace CyroRex.PosTerminal.Prtc02.Models
{
    /// <summary>
    /// Line of formatted text with single format applied.
    /// </summary>
    public sealed class FormattedTextLine
    {
        public FormattedTextLine(string text, TextFormats format)
        {
            this.Text = text ?? throw new System.ArgumentNullException(nameof(text));
            this.Format = format;
        }

        public string Text { get; }

        public TextFormats Format { get; }

        public static FormattedTextLine FromString(string data)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));

            string processedData;
            TextFormats format = TextFormats.None;

            // Matches a backslash followed by one lowercase letter. Pairs the converter does not
            // know, such as "\x", still count as matches.
            var regex = new Regex(@"(?:\\[a-z])");

            var matches = regex.Matches(data);

            if (matches.Count > 0)
            {
                foreach (Match match in matches)
                {
                    if (PrintTextFormatsConverter.TryParse(match.Value, out var parsedFormat))
                    {
                        format = format | parsedFormat;
                    }
                }

                var lastMatch = matches[matches.Count - 1];

                // Everything up to and including the last pair is dropped, including any text in
                // front of it. For example, "\c\bTotal" gives Center|Bold and "Total", and "A\bB"
                // gives Bold and "B".
                processedData = data.Substring(lastMatch.Index + lastMatch.Length);
            }
            else
            {
                processedData = data;
            }

            return new FormattedTextLine(processedData, format);
        }

        public override string ToString() => this.Text;
    }
}
