/*
 * Settable pair holding a purchase record and a cancel record together.
 */
namespace CalveTec
{
    public class FtPayInfoResult
    {
        public FaPurchase Purchase { get; set; }
        public FaCancel Cancel { get; set; }
    }
}
