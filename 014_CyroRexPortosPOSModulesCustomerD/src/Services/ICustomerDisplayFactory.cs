/*
 * Lets the module ask each display type whether the settings select it, then build that display.
 */
using CyroRex.Portos.POS.Modules.CustomerDisplayModule.Models;

namespace CyroRex.Portos.POS.Modules.CustomerDisplayModule.Services
{
    internal interface ICustomerDisplayFactory
    {
        bool CanCreate(CustomerDisplayModuleSettings settings);

        ICustomerDisplay Create(CustomerDisplayModuleSettings settings);
    }
}
