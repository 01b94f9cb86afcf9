namespace LanotaliumLauncher {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class LLRes {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal LLRes() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("LanotaliumLauncher.LLRes", typeof(LLRes).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string DetermineGit {
            get {
                return ResourceManager.GetString("DetermineGit", resourceCulture);
            }
        }
        
        internal static string NeedClone {
            get {
                return ResourceManager.GetString("NeedClone", resourceCulture);
            }
        }
        
        internal static string NeedRedownload {
            get {
                return ResourceManager.GetString("NeedRedownload", resourceCulture);
            }
        }
        
        internal static string UpToDate {
            get {
                return ResourceManager.GetString("UpToDate", resourceCulture);
            }
        }
        
        internal static string HasError {
            get {
                return ResourceManager.GetString("HasError", resourceCulture);
            }
        }
    }
}
