using System.Collections.Generic;

namespace CyroRex.Portos.POS.Modules.StatisticsModule.Resources
{
    internal class FlatUiColors
    {
        internal static string ColorTurquoise = "#ff1dd2af";
        internal static string ColorGreenSea = "#ff16a085";
        internal static string ColorEmerald = "#ff2ecc71";
        internal static string ColorNephritis = "#ff27ae60";
        internal static string ColorPeterRiver = "#ff3498db";
        internal static string ColorBelizeHole = "#ff2980b9";
        internal static string ColorAmethist = "#ff9b59b6";
        internal static string ColorWisteria = "#ff8e44ad";
        internal static string ColorWetAsphalt = "#ff34495e";
        internal static string ColorMidnightBlue = "#ff2c3e50";
        internal static string ColorSunFlower = "#fff1c40f";
        internal static string ColorOrange = "#fff39c12";
        internal static string ColorCarrot = "#ffe67e22";
        internal static string ColorPumpkin = "#ffd35400";
        internal static string ColorAlizarin = "#ffe74c3c";
        internal static string ColorPomergranate = "#ffc0392b";
        internal static string ColorClouds = "#ffecf0f1";
        internal static string ColorSilver = "#ffbdc3c7";
        internal static string ColorConcrete = "#ff95a5a6";
        internal static string ColorAsbestos = "#ff7f8c8d";

        public static List<string> ColorsBRGL = new List<string> { ColorPeterRiver, ColorBelizeHole, ColorAlizarin, ColorPomergranate, ColorEmerald, ColorNephritis, ColorAmethist, ColorWisteria, ColorCarrot, ColorPumpkin, ColorWetAsphalt, ColorMidnightBlue, ColorTurquoise, ColorGreenSea, ColorSunFlower, ColorOrange, ColorConcrete, ColorAsbestos, ColorClouds, ColorSilver };
        public static List<string> ColorsGLBR = new List<string> { ColorNephritis, ColorEmerald, ColorWisteria, ColorAmethist, ColorBelizeHole, ColorPeterRiver, ColorPomergranate, ColorAlizarin };
        public static List<string> ColorsLBGR = new List<string> { ColorAmethist, ColorWisteria, ColorPeterRiver, ColorBelizeHole, ColorEmerald, ColorNephritis, ColorAlizarin, ColorPomergranate };
        public static List<string> ColorsRBGL = new List<string> { ColorAlizarin, ColorPomergranate, ColorPeterRiver, ColorBelizeHole, ColorEmerald, ColorNephritis, ColorAmethist, ColorWisteria };
    }
}
