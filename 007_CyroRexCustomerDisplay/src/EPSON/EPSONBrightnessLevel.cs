/*
 * Byte levels 1 to 4, cast straight into the brightness command's parameter byte.
 */
namespace CyroRex.CustomerDisplay.EPSON
{
    public enum EPSONBrightnessLevel : byte
    {
        Brightness1 = 0x1,
        Brightness2 = 0x2,
        Brightness3 = 0x3,
        Brightness4 = 0x4,
    }
}
