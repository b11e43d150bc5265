namespace CyroRex.PosTerminal.Models
{
    // see https://www.ascii-code.com
    internal class WhiteSpaceChars
    {
        /// <summary> Null </summary>
        public const byte NUL = 0;

        /// <summary> Start of heading </summary>
        public const byte SOH = 1;

        /// <summary> Start of text </summary>
        public const byte STX = 2;

        /// <summary> End of text </summary>
        public const byte ETX = 3;

        /// <summary> End of transmission </summary>
        public const byte EOT = 4;

        /// <summary> Enquiry </summary>
        public const byte ENQ = 5;

        /// <summary> Acknowledge </summary>
        public const byte ACK = 6;

        /// <summary> Bell </summary>
        public const byte BEL = 7;

        /// <summary> Backspace </summary>
        public const byte BS = 8;

        /// <summary> Horizontal tab </summary>
        public const byte TAB = 9;

        /// <summary> Line feed </summary>
        public const byte LF = 10;

        /// <summary> Vertical tab </summary>
        public const byte VT = 11;

        /// <summary> Form feed </summary>
        public const byte FF = 12;

        /// <summary> Carriage return </summary>
        public const byte CR = 13;

        /// <summary> Shift out </summary>
        public const byte SO = 14;

        /// <summary> Shift in </summary>
        public const byte SI = 15;

        /// <summary> Data link escape </summary>
        public const byte DLE = 16;

        /// <summary> Device control 1 (XON) </summary>
        public const byte DC1 = 17;

        /// <summary> Device control 2 </summary>
        public const byte DC2 = 18;

        /// <summary> Device control 3 (XOFF)  </summary>
        public const byte DC3 = 19;

        /// <summary> Device control 4  </summary>
        public const byte DC4 = 20;

        /// <summary> Negative acknowledge  </summary>
        public const byte NAK = 21;

        /// <summary> Synchronous idle  </summary>
        public const byte SYN = 22;

        /// <summary> End of transmission block  </summary>
        public const byte ETB = 23;

        /// <summary> Cancel  </summary>
        public const byte CAN = 24;

        /// <summary> End of medium  </summary>
        public const byte EM = 25;

        /// <summary> Substitute  </summary>
        public const byte SUB = 26;

        /// <summary> Escape  </summary>
        public const byte ESC = 27;

        /// <summary> File separator  </summary>
        public const byte FS = 28;

        /// <summary> Group separator  </summary>
        public const byte GS = 29;

        /// <summary> Record separator  </summary>
        public const byte RS = 30;

        /// <summary> Unit separator  </summary>
        public const byte US = 31;

        /// <summary> Delete  </summary>
        public const byte DEL = 7;
    }
}
