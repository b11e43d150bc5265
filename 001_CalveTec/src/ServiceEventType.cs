/*
 * Service event kinds numbered 1 to 13, then 15, with 14 unassigned; FrSerResult carries one of
 * these alongside a date.
 */
namespace CalveTec
{
    public enum ServiceEventType
    {
        VatSetting = 1,

        MSR = 2,

        FMOut = 3,

        PrinterDisconnected = 4,

        DisplayDisconnected = 5,

        ServiceInterval1 = 6,

        Serialization = 7,

        Fiscalization = 8,

        FMChanged = 9,

        NoVatPayer = 10,

        VatPayer = 11,

        ServiceInterval2 = 12,

        ServiceInterval = 13,

        WriteFirstServiceInterval = 15
    }
}
