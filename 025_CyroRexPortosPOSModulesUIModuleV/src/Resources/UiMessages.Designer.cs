namespace CyroRex.Portos.POS.Modules.UIModule.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class UiMessages {
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal UiMessages() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("CyroRex.Portos.POS.Modules.UIModule.Resources.UiMessages", typeof(UiMessages).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static string TicketDisplayMode_Grid => ResourceManager.GetString("TicketDisplayMode_Grid");
        
        internal static string TicketDisplayMode_List => ResourceManager.GetString("TicketDisplayMode_List");
        
        internal static string TicketDisplayMode_Map => ResourceManager.GetString("TicketDisplayMode_Map");
    }
}
