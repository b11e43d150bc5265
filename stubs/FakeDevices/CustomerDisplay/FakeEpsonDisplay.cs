// Stand-in for an EPSON-compatible customer pole display on a serial line: runs the command bytes it receives on a screen of text.
using System.Linq;
using System.Text;

namespace FakeDevices.CustomerDisplay
{
    public sealed class FakeEpsonDisplay : SerialDevice
    {
        private readonly char[][] screen;
        private readonly Encoding encoding;
        private int row;
        private int column;

        public FakeEpsonDisplay(int columns, int rows, Encoding encoding)
        {
            screen = Enumerable.Range(0, rows).Select(i => new string(' ', columns).ToCharArray()).ToArray();
            this.encoding = encoding;
        }

        /// <summary>The rows of the screen, trailing blanks cut.</summary>
        public string[] Lines
        {
            get
            {
                lock (screen)
                {
                    return screen.Select(line => new string(line).TrimEnd()).ToArray();
                }
            }
        }

        public int Brightness { get; private set; } = 4;

        protected override void Serve()
        {
            byte value = ReadByte();

            lock (screen)
            {
                int columns = screen[0].Length;
                switch (value)
                {
                    case 0x0B: // home
                        row = column = 0;
                        break;
                    case 0x0C: // clear screen
                        foreach (char[] line in screen)
                        {
                            for (int i = 0; i < columns; i++) line[i] = ' ';
                        }
                        row = column = 0;
                        break;
                    case 0x18: // clear the cursor line
                        for (int i = 0; i < columns; i++) screen[row][i] = ' ';
                        column = 0;
                        break;
                    case 0x1B: // ESC @: initialize
                        ReadByte();
                        break;
                    case 0x1F:
                        RunUnitSeparatorCommand(ReadByte());
                        break;
                    default:
                        if (value >= 0x20)
                        {
                            screen[row][column] = encoding.GetString(new[] { value })[0];
                            // The display wraps onto the next row, and from the last row back to the first.
                            if (++column == columns)
                            {
                                column = 0;
                                row = (row + 1) % screen.Length;
                            }
                        }
                        break;
                }
            }
        }

        private void RunUnitSeparatorCommand(byte command)
        {
            switch (command)
            {
                case 0x24: // 1F 24 column row: move the cursor (1-based)
                    column = ReadByte() - 1;
                    row = ReadByte() - 1;
                    break;
                case 0x58: // 1F 58 n: brightness
                    Brightness = ReadByte();
                    break;
                case 0x43: // 1F 43 n: cursor on/off
                case 0x45: // 1F 45 n: blinking
                    ReadByte();
                    break;
            }
        }
    }
}
