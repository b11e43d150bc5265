/*
 * Adapts an Epson display library to ICustomerDisplay. The constructor creates a serial port from
 * the given name and baud rate and hands it, with the column and row counts, to the library
 * object. Every Write sends the lines encoded with the ibm852 code page.
 */
using CyroRex.CustomerDisplay.EPSON;
using CyroRex.Portos.POS.Modules.CustomerDisplayModule.Models;
using System.IO.Ports;
using System.Text;

namespace CyroRex.Portos.POS.Modules.CustomerDisplayModule.CustomerDisplays.Epson
{
    internal class EpsonCustomerDisplay : ICustomerDisplay
    {
        private readonly Encoding encoding;
        private readonly SerialPort serialPort;
        private readonly EPSONCustomerDisplay display;

        public EpsonCustomerDisplay(string portName, int baudRate, byte columnsCount, byte rowsCount)
        {
            encoding = Encoding.GetEncoding("ibm852");
            serialPort = new SerialPort(portName, baudRate);
            display = new EPSONCustomerDisplay(columnsCount, rowsCount, serialPort);
        }

        public void Write(string[] lines)
        {
            this.display.WriteLines(lines, encoding);
        }

        public void Dispose()
        {
            serialPort.Dispose();
            display.Dispose();
        }
    }
}
