using System;

namespace CyroRex.BrariVo.Models
{
    /// <summary>
    /// Formats of a print text line; they combine.
    /// </summary>
    [Flags]
    public enum PrintTextFormats
    {
        None = 0,
        DoubleHeight = 1,
        Bold = 2,
    }
}
