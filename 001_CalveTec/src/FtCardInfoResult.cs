/*
 * Wraps a card-terminal reply by choosing a FaBase subtype from the tag in the first field and
 * mapping that record's CardInfoResultStatus onto CardPayStatus. The constructor matches data[0]
 * against four literal tags, builds the matching record, sets FaResultType and then translates the
 * record's Result. The typed accessors cast the same record with "as", so each returns null when
 * the record is not of that type.
 */
namespace CalveTec
{
    public class FtCardInfoResult
    {
        public FaPurchase FaPurchase { get { return FaResult as FaPurchase; } }
        public FaCancel FaCancel { get { return FaResult as FaCancel; } }
        public FaResp FaResp { get { return FaResult as FaResp; } }
        public FaReturn FaReturn { get { return FaResult as FaReturn; } }
        public FaBase FaResult { get; protected set; }
        public CardPayStatus Result { get; set; }
        public FtCardInfoResultType FaResultType { get; set; }

        /// <summary>
        /// Leaves FaResult null and both enums at None; FaResult has a protected setter, so only a
        /// subclass can fill it.
        /// </summary>
        public FtCardInfoResult() { }

        /// <summary>
        /// data[0] must be one of the four tags; otherwise FaResult stays null and the status check
        /// below throws NullReferenceException.
        /// </summary>
        public FtCardInfoResult(string[] data)
        {
            //fa_purchase
            if (data[0] == "fa_purchase")
            {
                FaResultType = FtCardInfoResultType.FaPurchase;
                FaResult = new FaPurchase(data);
            }
            //fa_cancel
            else if (data[0] == "fa_cancel")
            {
                FaResultType = FtCardInfoResultType.FaCancel;
                FaResult = new FaCancel(data);
            }
            //fa_resp
            else if (data[0] == "fa_resp")
            {
                FaResultType = FtCardInfoResultType.FaResp;
                FaResult = new FaResp(data);
            }
            //fa_return
            else if (data[0] == "fa_return")
            {
                FaResultType = FtCardInfoResultType.FaReturn;
                FaResult = new FaReturn(data);
            }

            // Accepted maps to Successful, InProgress to InProgress, NotAccepted to UnSuccessful
            // and NotFound to None; any other status leaves Result at its default, None.
            if (FaResult.Result == CardInfoResultStatus.Accepted)
            {
                Result = CardPayStatus.Successful;
                return;
            }

            if(FaResult.Result == CardInfoResultStatus.InProgress)
            {
                Result = CardPayStatus.InProgress;
                return;
            }

            if (FaResult.Result == CardInfoResultStatus.NotAccepted)
            {
                Result = CardPayStatus.UnSuccessful;
                return;
            }

            if (FaResult.Result == CardInfoResultStatus.NotFound)
            {
                Result = CardPayStatus.None;
                return;
            }
        }

    }

    public enum CardInfoResultStatus
    {
        Accepted = 0,
        NotAccepted = 1,
        /// <summary>
        /// Value 2 is not assigned; a record carrying it matches none of the constructor's checks.
        /// </summary>
        InProgress = 3,
        NotFound = 4
    }

    public enum FtCardInfoResultType
    {
        None = 0,

        /// <summary>
        /// Nákup
        /// </summary>
        FaPurchase = 1,

        /// <summary>
        /// Chargeback / Rollback
        /// </summary>
        FaCancel = 2,

        /// <summary>
        /// Kód odpovedi z transakcie
        /// </summary>
        FaResp = 3,

        /// <summary>
        /// Vrátenie tovaru
        /// </summary>
        FaReturn = 4
    }
}
