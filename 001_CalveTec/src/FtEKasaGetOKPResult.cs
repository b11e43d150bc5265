namespace CalveTec
{
    public class FtEKasaGetOKPResult
    {
        /// <summary>
        /// Expects at least two fields: OKP first, then UID, both kept as raw strings.
        /// </summary>
        public FtEKasaGetOKPResult(string[] data)
        {
            OKP = data[0];
            UID = data[1];
        }
        /// <summary>
        /// OKP
        /// 
        /// Volitelný 
        /// </summary>
        public string OKP { get; set; }

        /// <summary>
        /// UID uživatele z certifikátu
        /// 
        /// </summary>
        public string UID { get; set; }
    }
}
