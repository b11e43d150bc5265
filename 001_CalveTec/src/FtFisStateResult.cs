namespace CalveTec
{
    /// <summary>
    /// Result of FtFiscalizationStateInfo Command
    /// </summary>
    public class FtFisStateResult
    {
        public FtFisStateResult(string data)
        {

        }
    }
}
