namespace CyroRex.Portos.POS.Resources.Messages {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class GeneralMessages {
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal GeneralMessages() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("CyroRex.Portos.POS.Resources.Messages.GeneralMessages", typeof(GeneralMessages).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string AnErrorHasOccured {
            get {
                return ResourceManager.GetString("AnErrorHasOccured", resourceCulture);
            }
        }
        
        public static string CashCalculationPrintError {
            get {
                return ResourceManager.GetString("CashCalculationPrintError", resourceCulture);
            }
        }
        
        public static string CloseTicketFailed {
            get {
                return ResourceManager.GetString("CloseTicketFailed", resourceCulture);
            }
        }
        
        public static string ConfirmNavigationRequest {
            get {
                return ResourceManager.GetString("ConfirmNavigationRequest", resourceCulture);
            }
        }
        
        public static string CreateTicketFailed {
            get {
                return ResourceManager.GetString("CreateTicketFailed", resourceCulture);
            }
        }
        
        public static string CustomerSaved {
            get {
                return ResourceManager.GetString("CustomerSaved", resourceCulture);
            }
        }
        
        public static string DefaultFiscalNotSet {
            get {
                return ResourceManager.GetString("DefaultFiscalNotSet", resourceCulture);
            }
        }
        
        public static string DiscardChanges {
            get {
                return ResourceManager.GetString("DiscardChanges", resourceCulture);
            }
        }
        
        public static string DrawerOpeningFailed {
            get {
                return ResourceManager.GetString("DrawerOpeningFailed", resourceCulture);
            }
        }
        
        public static string GetCustomerFailed {
            get {
                return ResourceManager.GetString("GetCustomerFailed", resourceCulture);
            }
        }
        
        public static string GetPlusFailed {
            get {
                return ResourceManager.GetString("GetPlusFailed", resourceCulture);
            }
        }
        
        public static string NavigationFailed {
            get {
                return ResourceManager.GetString("NavigationFailed", resourceCulture);
            }
        }
        
        public static string PaymentTypeNotFound {
            get {
                return ResourceManager.GetString("PaymentTypeNotFound", resourceCulture);
            }
        }
        
        public static string PluNotFoundByCodeAndStockNameFormat {
            get {
                return ResourceManager.GetString("PluNotFoundByCodeAndStockNameFormat", resourceCulture);
            }
        }
        
        public static string PreliminaryTicketPrinterIsNotSet {
            get {
                return ResourceManager.GetString("PreliminaryTicketPrinterIsNotSet", resourceCulture);
            }
        }
        
        public static string ProcessOrdersCompletedFormat {
            get {
                return ResourceManager.GetString("ProcessOrdersCompletedFormat", resourceCulture);
            }
        }
        
        public static string ProcessOrdersFailedFormat {
            get {
                return ResourceManager.GetString("ProcessOrdersFailedFormat", resourceCulture);
            }
        }
        
        public static string SplitTicketFailed {
            get {
                return ResourceManager.GetString("SplitTicketFailed", resourceCulture);
            }
        }
        
        public static string SyncTicketFailed {
            get {
                return ResourceManager.GetString("SyncTicketFailed", resourceCulture);
            }
        }
        
        public static string TicketClosing {
            get {
                return ResourceManager.GetString("TicketClosing", resourceCulture);
            }
        }
        
        public static string TicketClosingCancelled {
            get {
                return ResourceManager.GetString("TicketClosingCancelled", resourceCulture);
            }
        }
        
        public static string TicketIsClosed {
            get {
                return ResourceManager.GetString("TicketIsClosed", resourceCulture);
            }
        }
        
        public static string TicketIsClosedFormat {
            get {
                return ResourceManager.GetString("TicketIsClosedFormat", resourceCulture);
            }
        }
        
        public static string TicketItemAddingFailed {
            get {
                return ResourceManager.GetString("TicketItemAddingFailed", resourceCulture);
            }
        }
        
        public static string TicketRemovedFormat {
            get {
                return ResourceManager.GetString("TicketRemovedFormat", resourceCulture);
            }
        }
        
        public static string TryAgain {
            get {
                return ResourceManager.GetString("TryAgain", resourceCulture);
            }
        }
    }
}
