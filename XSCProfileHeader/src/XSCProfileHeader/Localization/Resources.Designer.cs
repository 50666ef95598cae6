namespace XSCProfileHeader.Localization {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("XSCProfileHeader.Localization.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        public static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Display nst.
        /// </summary>
        public static string DisplayNST {
            get { return ResourceManager.GetString("DisplayNST", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Click OK to stop sending the X-SC-PROFILE header with scanner profiles..
        /// </summary>
        public static string DoNotShowText {
            get { return ResourceManager.GetString("DoNotShowText", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Scanner profile header (X-SC-PROFILE).
        /// </summary>
        public static string MessageText {
            get { return ResourceManager.GetString("MessageText", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Click OK to send the X-SC-PROFILE header with scanner profiles again..
        /// </summary>
        public static string ShowText {
            get { return ResourceManager.GetString("ShowText", resourceCulture); }
        }
    }
}
