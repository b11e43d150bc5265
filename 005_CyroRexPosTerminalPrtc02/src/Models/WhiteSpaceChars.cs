/*
 * Names the ASCII control codes as byte constants. The packet code uses STX and ETX to frame each
 * packet and FS to separate data fields.
 */
namespace CyroRex.PosTerminal.Prtc02.Models
{
    internal class WhiteSpaceChars
    {
        public const byte NUL = 0x00;
        public const byte SOH = 0x01;
        /// <summary>
        /// The first byte of every frame, which the checksum excludes.
        /// </summary>
        public const byte STX = 0x02;
        /// <summary>
        /// Closes the data part of a frame. The LRC byte follows it, and the checksum covers it.
        /// </summary>
        public const byte ETX = 0x03;
        public const byte EOT = 0x04;
        public const byte ENQ = 0x05;
        public const byte ACK = 0x06;
        public const byte BEL = 0x07;
        public const byte BS = 0x08;
        public const byte TAB = 0x09;
        public const byte LF = 0x0a;
        public const byte VT = 0x0b;
        public const byte FF = 0x0c;
        public const byte CR = 0x0d;
        public const byte SO = 0x0e;
        public const byte SI = 0x0f;
        public const byte DLE = 0x10;
        public const byte DC1 = 0x11;
        public const byte DC2 = 0x12;
        public const byte DC3 = 0x13;
        public const byte DC4 = 0x14;
        public const byte NAK = 0x15;
        public const byte SYN = 0x16;
        public const byte ETB = 0x17;
        public const byte CAN = 0x18;
        public const byte EM = 0x19;
        public const byte SUB = 0x1a;
        public const byte ESC = 0x1b;
        /// <summary>
        /// RequestPacket joins data fields with this byte, and ResponsePacket splits on it.
        /// </summary>
        public const byte FS = 0x1c;
        public const byte GS = 0x1d;
        public const byte RS = 0x1e;
        public const byte US = 0x1f;

        public const byte DEL = 0x07;
    }
}
