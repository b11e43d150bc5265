// Stand-in for a Printec card terminal on a serial line: approves a sale the card can pay, for the amount requested, and declines the rest.
using System.Linq;

namespace FakeDevices.Terminals
{
    public sealed class FakePrintecTerminal : FakeSerialTerminal
    {
        protected override string Answer(string request)
        {
            string fixedPart = request.Split(FieldSeparator)[0];
            if (fixedPart[0] != 'S' || !ulong.TryParse(fixedPart.Substring(1), out ulong amount))
            {
                return "9" + FieldSeparator + "TUnsupported request";
            }

            string transaction = Charge(amount);
            return transaction == null
                ? "1" + FieldSeparator + "TDeclined" + FieldSeparator + "c" + amount
                : "0" + FieldSeparator + "A" + transaction + FieldSeparator + "I" + transaction + FieldSeparator + "c" + amount + FieldSeparator + "TApproved";
        }
    }
}
