namespace CyroRex.Portos.POS.Modules.FiscalModule
{
    ///<Summary>
    /// Defines the names of the views for registration
    ///</Summary>
    internal class FiscalViewNames
    {
        /// <summary>
        /// These strings are the registration keys for the views, so renaming one breaks navigation
        /// to that view.
        /// </summary>
        internal const string CashTransferListView = "CashTransferListView";
        internal const string RecordCopyView = "RecordCopyView";
        internal const string SalesReportsView = "SalesReportsView";
        internal const string CashCalculationView = "CashCalculationView";
    }
}
