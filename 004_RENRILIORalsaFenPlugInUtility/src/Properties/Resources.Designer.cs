namespace RENRILIO.RalsaFen.PlugInUtility.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("RENRILIO.RalsaFen.PlugInUtility.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static string Ralsafen_Not_Installed {
            get {
                return ResourceManager.GetString("Ralsafen_Not_Installed");
            }
        }
        
        internal static string Reg_Key_Bin {
            get {
                return ResourceManager.GetString("Reg_Key_Bin");
            }
        }
        
        internal static string Reg_Key_Path {
            get {
                return ResourceManager.GetString("Reg_Key_Path");
            }
        }
    }
}
