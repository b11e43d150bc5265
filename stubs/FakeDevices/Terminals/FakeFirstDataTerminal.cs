// Stand-in for a FirstData card terminal on a serial line: approves a sale the card can pay and declines the rest.
namespace FakeDevices.Terminals
{
    public sealed class FakeFirstDataTerminal : FakeSerialTerminal
    {
        protected override string Answer(string request)
        {
            if (request[0] != 'S' || !ulong.TryParse(request.Split(FieldSeparator)[0].Substring(1), out ulong amount))
            {
                return "9" + FieldSeparator + "TUnsupported request";
            }

            string transaction = Charge(amount);
            return transaction == null
                ? "1" + FieldSeparator + "TDeclined"
                : "0" + FieldSeparator + "A" + transaction + FieldSeparator + "I" + transaction + FieldSeparator + "TApproved";
        }
    }
}
