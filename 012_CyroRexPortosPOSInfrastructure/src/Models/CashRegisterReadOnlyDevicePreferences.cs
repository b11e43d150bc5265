/*
 * A separate sealed type for existing read-only device preferences; it hands them to the base
 * constructor and adds no members.
 */
using CyroRex.Data;
using CyroRex.mPOS.Core.Models;

namespace CyroRex.Portos.POS.Infrastructure.Models
{
    public sealed class CashRegisterReadOnlyDevicePreferences : ReadOnlyDevicePreferences
    {
        public CashRegisterReadOnlyDevicePreferences(ReadOnlyDevicePreferences preferences) : base(preferences)
        { }
    }
}
