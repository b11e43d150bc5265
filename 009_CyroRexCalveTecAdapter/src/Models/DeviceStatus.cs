/*
 * Device state as returned by the status query: receipt and printer status, report and training
 * flags, and an eKasa error receipt UID with its code, all set only inside the adapter assembly.
 */
namespace CyroRex.CalveTecAdapter.Models
{
    public sealed class DeviceStatus
    {
        public ReceiptStatus ReceiptStatus { get; internal set; }

        public bool IsDailySalesReportRequired { get; internal set; }

        public bool IsInTraningMode { get; internal set; }

        public PrinterErrorStatus PrinterErrorStatus { get; internal set; }

        public string EkasaErrorReceiptUid { get; internal set; }

        public int EkasaErrorCode { get; internal set; }
    }
}
