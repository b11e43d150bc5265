/*
 * Cursor moves that MoveCursor maps to one- or two-byte commands; other values throw.
 */
namespace CyroRex.CustomerDisplay.EPSON
{
    public enum EPSONMoveCursorDirection
    {
        Home,
        Bottom,
        Right,
        RightMost,
        Left,
        LeftMost,
        Up,
        Down
    }
}
