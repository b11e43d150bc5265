/*
 * Checks whether the module settings ask for an Epson customer display, matching the display type
 * to "EPSON" in any letter case, and builds one from the port, baud rate and size settings. One
 * shared instance is created on first access.
 */
using CyroRex.Portos.POS.Modules.CustomerDisplayModule.Models;
using CyroRex.Portos.POS.Modules.CustomerDisplayModule.Services;

namespace CyroRex.Portos.POS.Modules.CustomerDisplayModule.CustomerDisplays.Epson
{
    internal class EpsonCustomerDisplayFactory : ICustomerDisplayFactory
    {
        public static EpsonCustomerDisplayFactory Instance => instance ?? (instance = new EpsonCustomerDisplayFactory());

        private const string SupportedScaleType = "EPSON";
        private static EpsonCustomerDisplayFactory instance;

        public bool CanCreate(CustomerDisplayModuleSettings settings)
        {
            if (settings == null)
            {
                return false;
            }
            
            // A null DisplayType gives null here, which is not equal to true, so the result is
            // false.
            return settings.DisplayType?.Equals(SupportedScaleType, System.StringComparison.InvariantCultureIgnoreCase) == true;
        }

        /// <summary>
        /// Expects non-null settings, as checked by CanCreate.
        /// </summary>
        public ICustomerDisplay Create(CustomerDisplayModuleSettings settings)
        {
            var portName = settings.PortName;
            var baudRate = settings.BaudRate;
            // Counts above 255 do not fit in a byte. In the default unchecked context 256 becomes
            // 0.
            var columnsCount = (byte)settings.ColumnsCount;
            var rowsCount = (byte)settings.RowsCount;

            return new EpsonCustomerDisplay(portName, baudRate, columnsCount, rowsCount);
        }
    }
}
