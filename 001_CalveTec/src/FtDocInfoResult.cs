using System;
using System.Globalization;

namespace CalveTec
{
    public class FtDocInfoResult
    {

        /// <summary>
        /// e_kasa
        /// </summary>

        public FtDocInfoResult(string[] data)
        {
            JournalDocumentNumber = Convert.ToInt32(data[0]);
            FiscalDayNumber = Convert.ToInt32(data[1]);
            FiscalDateTime = DateTime.ParseExact(data[2], "yyyyMMdd", CultureInfo.InvariantCulture);
            EKasaDocumentNo = Convert.ToInt32(data[3]);
            // OKP and UID stay raw strings, copied as received.
            OKP = data[4];
            UID = data[5];
        }

        /// <summary>
        /// Strana 35
        /// </summary>
        public int JournalDocumentNumber { get; set; }

        /// <summary>
        /// Strana 35
        /// </summary>
        public int FiscalDayNumber { get; set; }

        /// <summary>
        /// Strana 35
        /// </summary>
        public DateTime FiscalDateTime { get; set; }

        /// <summary>
        ///  Strana 70. Používane pre e_kasa
        /// </summary>
        public int EKasaDocumentNo { get; set; } 


        /// <summary>
        /// Vráti šesť znakov identifikátora otlačenia dokladu.
        /// </summary>
        public string OKP { get; set; }

        /// <summary>
        /// Vráti UID zaevidovaného dokladu na eKase.
        /// </summary>
        public string UID { get; set; }
    }

}
