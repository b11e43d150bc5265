/*
 * Maps a two-character format code, a backslash followed by one letter, to a TextFormats flag for
 * FormattedTextLine.
 */
namespace CyroRex.PosTerminal.Prtc02.Models
{
    internal static class PrintTextFormatsConverter
    {
        private const string FormatPrefix = @"\";

        public static bool TryParse(string value, out TextFormats result)
        {
            // Only exactly two characters starting with a backslash are considered. "\c" gives
            // Center, "\b" gives Bold and "\h" gives DoubleHeight. Any other input, such as "\x"
            // or "\cc", returns false with None.
            if (value.StartsWith(PrintTextFormatsConverter.FormatPrefix) && value.Length == 2)
            {
                switch (value[1])
                {
                    case 'c':
                        result = TextFormats.Center;
                        return true;
                    case 'b':
                        result = TextFormats.Bold;
                        return true;
                    case 'h':
                        result = TextFormats.DoubleHeight;
                        return true;
                }
            }

            result = TextFormats.None;
            return false;
        }
    }
}
