namespace UsabilityStudio.Properties {
    using System;
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("UsabilityStudio.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string AppName {
            get {
                return ResourceManager.GetString("AppName", resourceCulture);
            }
        }
        
        public static string AppCodeName {
            get {
                return ResourceManager.GetString("AppCodeName", resourceCulture);
            }
        }
        
        public static string TextUsabilityStudio {
            get {
                return ResourceManager.GetString("TextUsabilityStudio", resourceCulture);
            }
        }
        
        public static string PublicAPI {
            get {
                return ResourceManager.GetString("PublicAPI", resourceCulture);
            }
        }
        
        public static string UrlWebSite {
            get {
                return ResourceManager.GetString("UrlWebSite", resourceCulture);
            }
        }
        
        public static string UrlOrder {
            get {
                return ResourceManager.GetString("UrlOrder", resourceCulture);
            }
        }
        
        public static string UrlSupport {
            get {
                return ResourceManager.GetString("UrlSupport", resourceCulture);
            }
        }
        
        public static string UrlDownload {
            get {
                return ResourceManager.GetString("UrlDownload", resourceCulture);
            }
        }
        
        public static string TextUnregisteredVersion {
            get {
                return ResourceManager.GetString("TextUnregisteredVersion", resourceCulture);
            }
        }
        
        public static string Question_DeactivateLicense {
            get {
                return ResourceManager.GetString("Question_DeactivateLicense", resourceCulture);
            }
        }
        
        public static string Regex_Key {
            get {
                return ResourceManager.GetString("Regex_Key", resourceCulture);
            }
        }
        
        public static string Regex_Email {
            get {
                return ResourceManager.GetString("Regex_Email", resourceCulture);
            }
        }
        
        public static string Text_ExpirationDateLifetime {
            get {
                return ResourceManager.GetString("Text_ExpirationDateLifetime", resourceCulture);
            }
        }
    }
}
