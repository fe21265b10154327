namespace Jam.Properties {
    
    
    /// <summary>
    ///   A strongly-typed resource class of the core, for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Jam.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The web browser could not be started. The address was copied to the clipboard..
        /// </summary>
        public static string AboutDialog_OpenBrowserError {
            get {
                return ResourceManager.GetString("AboutDialog_OpenBrowserError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The mail program could not be started. The address was copied to the clipboard..
        /// </summary>
        public static string AboutDialog_OpenMailClientError {
            get {
                return ResourceManager.GetString("AboutDialog_OpenMailClientError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   The log icons of the errors, warnings and information entries: blank 16x16
        ///   placeholders, since the product's art is not here.
        /// </summary>
        public static global::System.Drawing.Bitmap Error_16x16_72 {
            get {
                return new global::System.Drawing.Bitmap(16, 16);
            }
        }
        
        public static global::System.Drawing.Bitmap Warning_16x16_72 {
            get {
                return new global::System.Drawing.Bitmap(16, 16);
            }
        }
        
        public static global::System.Drawing.Bitmap Info_16x16_72 {
            get {
                return new global::System.Drawing.Bitmap(16, 16);
            }
        }
    }
}
