/*
 * Names the carriage-return and line-feed characters as constants.
 */
namespace CyroRex.CalveTecAdapter.Models
{
    internal sealed class ControlChars
    {
        public const char CR = '\r';

        public const char LF = '\n';
    }
}
