namespace CyroRex.Portos.POS.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class FiscalResources {
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal FiscalResources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("CyroRex.Portos.POS.Resources.FiscalResources", typeof(FiscalResources).Assembly);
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
        
        public static string DailySalesReportCopy_Activity_Message {
            get {
                return ResourceManager.GetString("DailySalesReportCopy_Activity_Message", resourceCulture);
            }
        }
        
        public static string DailySalesReportCopy_Confirmation_Message {
            get {
                return ResourceManager.GetString("DailySalesReportCopy_Confirmation_Message", resourceCulture);
            }
        }
        
        public static string DailySalesReportCopy_Confirmation_Primary {
            get {
                return ResourceManager.GetString("DailySalesReportCopy_Confirmation_Primary", resourceCulture);
            }
        }
        
        public static string DailySalesReportCopy_Error_Message {
            get {
                return ResourceManager.GetString("DailySalesReportCopy_Error_Message", resourceCulture);
            }
        }
        
        public static string DailySalesReportCopy_Success_Message {
            get {
                return ResourceManager.GetString("DailySalesReportCopy_Success_Message", resourceCulture);
            }
        }
        
        public static string DailySalesReportCopy_Title {
            get {
                return ResourceManager.GetString("DailySalesReportCopy_Title", resourceCulture);
            }
        }
        
        public static string DailySalesReport_Activity_Message {
            get {
                return ResourceManager.GetString("DailySalesReport_Activity_Message", resourceCulture);
            }
        }
        
        public static string DailySalesReport_Confirmation_Message {
            get {
                return ResourceManager.GetString("DailySalesReport_Confirmation_Message", resourceCulture);
            }
        }
        
        public static string DailySalesReport_Confirmation_Primary {
            get {
                return ResourceManager.GetString("DailySalesReport_Confirmation_Primary", resourceCulture);
            }
        }
        
        public static string DailySalesReport_Error_Message {
            get {
                return ResourceManager.GetString("DailySalesReport_Error_Message", resourceCulture);
            }
        }
        
        public static string DailySalesReport_Success_Message {
            get {
                return ResourceManager.GetString("DailySalesReport_Success_Message", resourceCulture);
            }
        }
        
        public static string DailySalesReport_Title {
            get {
                return ResourceManager.GetString("DailySalesReport_Title", resourceCulture);
            }
        }
        
        public static string DetailedIntervalSalesReport_Activity_Message {
            get {
                return ResourceManager.GetString("DetailedIntervalSalesReport_Activity_Message", resourceCulture);
            }
        }
        
        public static string DetailedIntervalSalesReport_Confirmation_Message {
            get {
                return ResourceManager.GetString("DetailedIntervalSalesReport_Confirmation_Message", resourceCulture);
            }
        }
        
        public static string DetailedIntervalSalesReport_Confirmation_Primary {
            get {
                return ResourceManager.GetString("DetailedIntervalSalesReport_Confirmation_Primary", resourceCulture);
            }
        }
        
        public static string DetailedIntervalSalesReport_Error_Message {
            get {
                return ResourceManager.GetString("DetailedIntervalSalesReport_Error_Message", resourceCulture);
            }
        }
        
        public static string DetailedIntervalSalesReport_Success_Message {
            get {
                return ResourceManager.GetString("DetailedIntervalSalesReport_Success_Message", resourceCulture);
            }
        }
        
        public static string DetailedIntervalSalesReport_Title {
            get {
                return ResourceManager.GetString("DetailedIntervalSalesReport_Title", resourceCulture);
            }
        }
        
        public static string LastDailySalesReportCopy_Activity_Message {
            get {
                return ResourceManager.GetString("LastDailySalesReportCopy_Activity_Message", resourceCulture);
            }
        }
        
        public static string LastDailySalesReportCopy_Confirmation_Message {
            get {
                return ResourceManager.GetString("LastDailySalesReportCopy_Confirmation_Message", resourceCulture);
            }
        }
        
        public static string LastDailySalesReportCopy_Confirmation_Primary {
            get {
                return ResourceManager.GetString("LastDailySalesReportCopy_Confirmation_Primary", resourceCulture);
            }
        }
        
        public static string LastDailySalesReportCopy_Error_Message {
            get {
                return ResourceManager.GetString("LastDailySalesReportCopy_Error_Message", resourceCulture);
            }
        }
        
        public static string LastDailySalesReportCopy_Success_Message {
            get {
                return ResourceManager.GetString("LastDailySalesReportCopy_Success_Message", resourceCulture);
            }
        }
        
        public static string LastDailySalesReportCopy_Title {
            get {
                return ResourceManager.GetString("LastDailySalesReportCopy_Title", resourceCulture);
            }
        }
        
        public static string OverviewSalesReport_Activity_Message {
            get {
                return ResourceManager.GetString("OverviewSalesReport_Activity_Message", resourceCulture);
            }
        }
        
        public static string OverviewSalesReport_Confirmation_Message {
            get {
                return ResourceManager.GetString("OverviewSalesReport_Confirmation_Message", resourceCulture);
            }
        }
        
        public static string OverviewSalesReport_Confirmation_Primary {
            get {
                return ResourceManager.GetString("OverviewSalesReport_Confirmation_Primary", resourceCulture);
            }
        }
        
        public static string OverviewSalesReport_Error_Message {
            get {
                return ResourceManager.GetString("OverviewSalesReport_Error_Message", resourceCulture);
            }
        }
        
        public static string OverviewSalesReport_Success_Message {
            get {
                return ResourceManager.GetString("OverviewSalesReport_Success_Message", resourceCulture);
            }
        }
        
        public static string OverviewSalesReport_Title {
            get {
                return ResourceManager.GetString("OverviewSalesReport_Title", resourceCulture);
            }
        }
        
        public static string SummaryIntervalSalesReport_Activity_Message {
            get {
                return ResourceManager.GetString("SummaryIntervalSalesReport_Activity_Message", resourceCulture);
            }
        }
        
        public static string SummaryIntervalSalesReport_Confirmation_Message {
            get {
                return ResourceManager.GetString("SummaryIntervalSalesReport_Confirmation_Message", resourceCulture);
            }
        }
        
        public static string SummaryIntervalSalesReport_Confirmation_Primary {
            get {
                return ResourceManager.GetString("SummaryIntervalSalesReport_Confirmation_Primary", resourceCulture);
            }
        }
        
        public static string SummaryIntervalSalesReport_Error_Message {
            get {
                return ResourceManager.GetString("SummaryIntervalSalesReport_Error_Message", resourceCulture);
            }
        }
        
        public static string SummaryIntervalSalesReport_Success_Message {
            get {
                return ResourceManager.GetString("SummaryIntervalSalesReport_Success_Message", resourceCulture);
            }
        }
        
        public static string SummaryIntervalSalesReport_Title {
            get {
                return ResourceManager.GetString("SummaryIntervalSalesReport_Title", resourceCulture);
            }
        }
    }
}
