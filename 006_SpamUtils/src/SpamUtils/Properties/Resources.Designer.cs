namespace SpamUtils.Properties {
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SpamUtils.Properties.Resources", typeof(Resources).Assembly);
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
        
        /// <summary>
        ///   Looks up the localized string DefaultCustomCfContent.
        /// </summary>
        public static string DefaultCustomCfContent {
            get {
                return ResourceManager.GetString("DefaultCustomCfContent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized string SaOkLocalesList_SaOkLocalesList_Chinese.
        /// </summary>
        public static string SaOkLocalesList_SaOkLocalesList_Chinese {
            get {
                return ResourceManager.GetString("SaOkLocalesList_SaOkLocalesList_Chinese", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized string SaOkLocalesList_SaOkLocalesList_Cyrillic.
        /// </summary>
        public static string SaOkLocalesList_SaOkLocalesList_Cyrillic {
            get {
                return ResourceManager.GetString("SaOkLocalesList_SaOkLocalesList_Cyrillic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized string SaOkLocalesList_SaOkLocalesList_Japanese.
        /// </summary>
        public static string SaOkLocalesList_SaOkLocalesList_Japanese {
            get {
                return ResourceManager.GetString("SaOkLocalesList_SaOkLocalesList_Japanese", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized string SaOkLocalesList_SaOkLocalesList_Korean.
        /// </summary>
        public static string SaOkLocalesList_SaOkLocalesList_Korean {
            get {
                return ResourceManager.GetString("SaOkLocalesList_SaOkLocalesList_Korean", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized string SaOkLocalesList_SaOkLocalesList_Thai.
        /// </summary>
        public static string SaOkLocalesList_SaOkLocalesList_Thai {
            get {
                return ResourceManager.GetString("SaOkLocalesList_SaOkLocalesList_Thai", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized string SaOkLocalesList_SaOkLocalesList_Western.
        /// </summary>
        public static string SaOkLocalesList_SaOkLocalesList_Western {
            get {
                return ResourceManager.GetString("SaOkLocalesList_SaOkLocalesList_Western", resourceCulture);
            }
        }
    }
}
