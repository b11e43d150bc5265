/*
 * Parses the shared fields of a split terminal reply: index 1 gives UID and index 2 maps to a
 * status, while index 0 is not read.
 */
namespace CalveTec
{
    public class FaBase
    {
        public FaBase(string[] data)
        {
            UID = data[1];
            // Matching is exact and case-sensitive, so any other text leaves Result at the enum's
            // default value.
            switch (data[2])
            {
                case "1":
                    Result = CardInfoResultStatus.Accepted;
                    break;
                case "0":
                    Result = CardInfoResultStatus.NotAccepted;
                    break;
                case "P":
                    Result = CardInfoResultStatus.InProgress;
                    break;
                case "not found":
                    Result = CardInfoResultStatus.NotFound;
                    break;
            }
        }

        public string UID { get; set; }

        public CardInfoResultStatus Result { get; set; }
    }
}
