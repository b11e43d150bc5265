using System;
using System.Linq;
using System.Text;
using System.IO.Ports;

namespace CyroRex.CustomerDisplay.EPSON
{
    /// <summary>
    /// EPSON-compatible customer display. This class should be used with all EPSON-compatible devices.
    /// </summary>
    public class EPSONCustomerDisplay : CustomerDisplay
    {
        #region Instance fields

        protected readonly byte columnsCount;
        protected readonly byte rowsCount;

        #endregion

        #region CTors

        /// <summary>
        /// Constructs an instance of a EPSONCustomerDisplay.
        /// </summary>
        /// <param name="columnsCount">Display columns count.</param>
        /// <param name="rowsCount">Display rows count.</param>
        /// <param name="serialPort">Display serial port.</param>
        /// <exception cref="ArgumentOutOfRangeException">Invalid parameter(s) have been passed.</exception>
        public EPSONCustomerDisplay(byte columnsCount, byte rowsCount, SerialPort serialPort)
            : base(serialPort)
        {
            // Bytes cannot be negative, so this only rejects zero; a zero size would make every
            // line empty and cursor positions impossible.
            if (columnsCount <= 0)
                throw new ArgumentOutOfRangeException("columnsCount");

            if (rowsCount <= 0)
                throw new ArgumentOutOfRangeException("rowsCount");

            this.rowsCount = rowsCount;
            this.columnsCount = columnsCount;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Moves device cursor in specified direction.
        /// </summary>
        /// <param name="direction">Direction to move cursor.</param>
        /// <exception cref="ArgumentOutOfRangeException">Direction parameter has unknown value.</exception>
        public void MoveCursor(EPSONMoveCursorDirection direction)
        {
            byte[] commandData;

            // Each direction maps to a fixed command sequence; single-byte ones are control
            // characters, the rest are prefixed by 0x1F.
            switch (direction)
            {
                case EPSONMoveCursorDirection.Bottom:
                    commandData = new byte[] { 0x1F, 0x42 };
                    break;
                case EPSONMoveCursorDirection.Down:
                    commandData = new byte[] { 0x0A };
                    break;
                case EPSONMoveCursorDirection.Home:
                    commandData = new byte[] { 0x0B };
                    break;
                case EPSONMoveCursorDirection.Left:
                    commandData = new byte[] { 0x08 };
                    break;
                case EPSONMoveCursorDirection.LeftMost:
                    commandData = new byte[] { 0x0D };
                    break;
                case EPSONMoveCursorDirection.Right:
                    commandData = new byte[] { 0x09 };
                    break;
                case EPSONMoveCursorDirection.RightMost:
                    commandData = new byte[] { 0x1F, 0x0D };
                    break;
                case EPSONMoveCursorDirection.Up:
                    commandData = new byte[] { 0x1F, 0x0A };
                    break;
                default:
                    throw new ArgumentOutOfRangeException("direction", "Unknown direction value.");
            }

            Write(commandData);
        }

        /// <summary>
        /// Moves device cursor to specified position on display.
        /// </summary>
        /// <param name="column">Column where to move the cursor.</param>
        /// <param name="row">Row where to move the cursor.</param>
        /// <exception cref="ArgumentOutOfRangeException">Invalid parameter(s) have been passed.</exception>
        public void MoveCursor(int column, int row)
        {
            // Positions are 1-based; column 1, row 1 is the top-left cell. Checking against the
            // display size keeps both values within a byte for the cast below.
            if (column < 1 || column > columnsCount)
                throw new ArgumentOutOfRangeException("column");

            if (row < 1 || row > rowsCount)
                throw new ArgumentOutOfRangeException("row");

            var columnAsByte = (byte)column;
            var rowAsByte = (byte)row;

            var commandData = new byte[] { 0x1F, 0x24, columnAsByte, rowAsByte };

            Write(commandData);
        }

        /// <summary>
        /// Sets cursor visibility.
        /// </summary>
        /// <param name="isCursorVisible">Is cursor visible or not.</param>
        public void SetCursorVisibility(bool isCursorVisible)
        {
            byte visibilityAsByte = isCursorVisible ? (byte)0x1 : (byte)0x0;
            var commandData = new byte[] { 0x1F, 0x43, visibilityAsByte };

            Write(commandData);
        }

        /// <summary>
        /// Clears device screen.
        /// </summary>
        public void ClearScreen()
        {
            var commandData = new byte[] { 0x0C };

            Write(commandData);
        }

        /// <summary>
        /// Clears cursor line.
        /// </summary>
        public void ClearCursorLine()
        {
            var commandData = new byte[] { 0x18 };

            Write(commandData);
        }

        /// <summary>
        /// Sets brightness level of the device.
        /// </summary>
        /// <param name="brightnessLevel">Brightness level to be set.</param>
        public void SetBrightnessLevel(EPSONBrightnessLevel brightnessLevel)
        {
            SetBrightnessLevel((byte)brightnessLevel);
        }

        /// <summary>
        /// Sets brightness level of the device.
        /// </summary>
        /// <param name="brightnessLevel">Brightness level to be set. Value between 1 and 4 expected.</param>
        /// <exception cref="ArgumentOutOfRangeException">brightnessLevel has invalid value.</exception>
        public void SetBrightnessLevel(byte brightnessLevel)
        {
            // Only 1 to 4 are accepted, matching the four values of EPSONBrightnessLevel; the enum
            // overload casts and comes through this check too.
            if (brightnessLevel < 1 || brightnessLevel > 4)
                throw new ArgumentOutOfRangeException("brightnessLevel", "Brightness level value between 1 and 4 expected.");

            var commandData = new byte[] { 0x1F, 0x58, brightnessLevel };

            Write(commandData);
        }

        /// <summary>
        /// Sets device display blinking interval.
        /// </summary>
        /// <param name="interval">Blinking interval</param>
        public void SetDisplayBlinking(byte interval)
        {
            // The interval byte is sent unchecked, so any value from 0 to 255 reaches the device.
            var commandData = new byte[] { 0x1F, 0x45, interval };

            Write(commandData);
        }

        /// <summary>
        /// Initializes device.
        /// </summary>
        public void Initialize()
        {
            var commandData = new byte[] { 0x1B, 0x40 };

            Write(commandData);
        }

        /// <summary>
        /// Writes multiple lines of text (one line per device display line) to the device.
        /// </summary>
        /// <param name="lines">Lines to be written.</param>
        /// <param name="encoding">Encoding to be used for converting lines to bytes.</param>
        public void WriteLines(string[] lines, Encoding encoding)
        {
            if (lines == null)
                throw new ArgumentNullException("lines");

            var dataBuilder = new StringBuilder();

            // Exactly rowsCount lines are written: extra entries in lines are ignored and missing
            // or null ones become blank rows.
            for (int line = 0; line < rowsCount; line++)
            {
                // Each line is padded with spaces and cut to columnsCount, so with 20 columns
                // "Total" becomes "Total" plus 15 spaces and a 25-character line loses its last 5.
                var lineText = (lines.ElementAtOrDefault(line) ?? string.Empty).PadRight(columnsCount).Substring(0, columnsCount);

                dataBuilder.Append(lineText);
            }

            // Rows are sent as one string with no line breaks; each row fills its width exactly,
            // so the display wraps onto the next row.
            var dataAsString = dataBuilder.ToString();
            // A null encoding throws here, after the lines were built but before anything is sent.
            // A multi-byte encoding can yield more bytes than cells.
            var dataAsBytes = encoding.GetBytes(dataAsString);

            // Homing first makes the text start at the top-left regardless of where the cursor was
            // left. The two writes take the lock separately, so another thread's write can land
            // between them.
            MoveCursor(EPSONMoveCursorDirection.Home);

            Write(dataAsBytes);
        }

        #endregion
    }
}
