namespace CyroRex.Portos.POS.Infrastructure.Services
{
    /// <summary>
    /// The sets of buttons a message box can show.
    /// </summary>
    public enum MessageBoxButton
    {
        OK,
        OKCancel,
        YesNo,
        YesNoCancel,
        /// <summary>
        /// Yes, No and an abort button, which answers Cancel.
        /// </summary>
        YesNoAbort,
    }
}
