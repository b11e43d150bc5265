namespace CalveTec
{
    /// <summary>
    /// Result of FmDocugmentFiscalInfo Command
    /// </summary>
    public class FtDocFisInfoResult
    {
        /// <summary>
        /// Strana 22
        /// </summary>
        public int FiscalDocumentNumber { get; set; }

        /// <summary>
        /// Strana 22
        /// </summary>
        public bool TrainingModeEnabled { get; set; }
    }
}
