namespace CyroRex.Portos.POS.Modules.FiscalModule
{
    public static class Constants
    {
        /// <summary>
        /// The icon the activity shows while a report goes to the printer; the home menu's
        /// record-copy button shows the same.
        /// </summary>
        public const string PrintIcon = "icon-printer";
    }
}
