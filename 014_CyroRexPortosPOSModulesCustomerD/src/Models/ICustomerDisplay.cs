/*
 * Contract for a device that shows text lines and can be disposed.
 */
using System;

namespace CyroRex.Portos.POS.Modules.CustomerDisplayModule.Models
{
    internal interface ICustomerDisplay : IDisposable
    {
        void Write(string[] lines);
    }
}
