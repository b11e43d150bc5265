/*
 * Reads a UID and an optional integer error code; an empty or null second field leaves EKasaError
 * at 0.
 */
using System;

namespace CalveTec
{
    public class FtErrUidResult
    {
        public FtErrUidResult(string[] data)
        {
            Uid = data[0];
            if (!string.IsNullOrEmpty(data[1]))
            {
                EKasaError = Convert.ToInt32(data[1]);
            }

        }
        public string Uid { get; set; }
        public int EKasaError { get; set; }
    }
}
