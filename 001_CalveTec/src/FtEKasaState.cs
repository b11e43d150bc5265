using System;

namespace CalveTec
{
    public class FtEKasaState
    {
        /// <summary>
        /// Expects six fields. Only the two certificate fields may be empty; the others must parse
        /// as integers or this throws.
        /// </summary>
        public FtEKasaState(string[] data)
        {
            Status = Convert.ToInt32(data[0]);

            // An empty field leaves CertificateValidDays null rather than zero, so a missing value
            // stays distinguishable.
            if (!string.IsNullOrEmpty(data[1]))
            {
                CertificateValidDays = Convert.ToInt32(data[1]);
            }

            if (!string.IsNullOrEmpty(data[2]))
            {
                // DateTime.Parse follows the current culture, so the same text may parse
                // differently under another locale.
                CertificateValidTo = DateTime.Parse(data[2]);
            }
            TaxId = data[3];
            Type = data[4];
            OfflineDocumentCount = Convert.ToInt32(data[5]);
        }
        /// <summary>
        /// Status pokladníc
        /// 0 - Nedošlo se doposud k přihlášení pokladny na eKase. 
        /// 1 - Pokladna je v režimu online 
        /// 2 - Pokladna je v režimu musí se odeslat hlášení o výpadku
        /// 3 - Pokladna je v režimu offline - odeslání při dalším online fiskalizačním dokladu 
        /// 4 - Pokladna je v OFFLINE režimu 
        /// 5 - Pokladna je v BEZ EET režimu. Hlášení o plánovaném výpadku bylo na EET odesláno. 
        /// 6 - Pokladna v BEZ EET režimu. Ohlášen včasný/opožděný výpadek. 
        /// 8 - Pokladna v BEZ EET režimu. Výpadek EET, ale byly vystaveny neodeslané doklady. 
        /// 9 - Pokladna v režime BEZ EET.
        /// Výpadek EET, ale byly vystaveny neodeslané doklady a následně pokladní server v cloudu zahájil akci Dávka před uplynutím výpadku.
        /// 10 - Potvrzená akce DÁVKA
        /// 11 - Nepotvrzená akce Dávka
        /// 12 - Vyprešaný certifikat
        /// 13 - Nereálny čas
        /// 
        /// </summary>
        public int Status { get; set; }

        public int? CertificateValidDays { get; set; }

        public DateTime? CertificateValidTo { get; set; }

        /// <summary>
        /// Pri hlavnej prevadzke je to DIC
        /// Pri alternatíve, alebo viac prevádzkach OKP
        /// </summary>
        public string TaxId { get; set; }

        public string Type { get; set; }

        public int OfflineDocumentCount { get; set; }
    }
}
