namespace DrataVo.Localization {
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
                    resourceMan = new global::System.Resources.ResourceManager("DrataVo.Localization.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        public static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Scanned file.
        /// </summary>
        public static string AttachmentText {
            get { return ResourceManager.GetString("AttachmentText", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cancel.
        /// </summary>
        public static string CancelBtnText {
            get { return ResourceManager.GetString("CancelBtnText", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This file type is not supported by image enhancement..
        /// </summary>
        public static string FILE_TYPE_NOT_SUPPORTED_IMAGEENHANCE {
            get { return ResourceManager.GetString("FILE_TYPE_NOT_SUPPORTED_IMAGEENHANCE", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The file {0} cannot be moved: its path is {1} characters long..
        /// </summary>
        public static string NST_E_EVE_MOVEFILE {
            get { return ResourceManager.GetString("NST_E_EVE_MOVEFILE", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The file {0} cannot be renamed: its path is {1} characters long..
        /// </summary>
        public static string NST_E_EVE_RENAMEFILE {
            get { return ResourceManager.GetString("NST_E_EVE_RENAMEFILE", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The job file was not found..
        /// </summary>
        public static string NST_E_FILENOTFOUND {
            get { return ResourceManager.GetString("NST_E_FILENOTFOUND", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The program could not be launched for {0}..
        /// </summary>
        public static string NST_E_LNH_APP_FAIL {
            get { return ResourceManager.GetString("NST_E_LNH_APP_FAIL", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The file {0} could not be moved from {1} to {2}..
        /// </summary>
        public static string NST_E_MOVEFILE_FAIL {
            get { return ResourceManager.GetString("NST_E_MOVEFILE_FAIL", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The file could not be renamed ({0}, {1})..
        /// </summary>
        public static string NST_E_RENAME_FILE_FAIL {
            get { return ResourceManager.GetString("NST_E_RENAME_FILE_FAIL", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The e-mail could not be created..
        /// </summary>
        public static string NST_E_SND_MAIL_FAIL {
            get { return ResourceManager.GetString("NST_E_SND_MAIL_FAIL", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The program was launched for {0}..
        /// </summary>
        public static string NST_I_LNH_APP_SUCCESS {
            get { return ResourceManager.GetString("NST_I_LNH_APP_SUCCESS", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The file {0} was moved from {1} to {2}..
        /// </summary>
        public static string NST_I_MOVEFILE_SUCCESS {
            get { return ResourceManager.GetString("NST_I_MOVEFILE_SUCCESS", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The file {0} was renamed to {1}..
        /// </summary>
        public static string NST_I_RNFILE_SUCCESS {
            get { return ResourceManager.GetString("NST_I_RNFILE_SUCCESS", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The e-mail was created..
        /// </summary>
        public static string NST_I_SND_MAIL_SUCCESS {
            get { return ResourceManager.GetString("NST_I_SND_MAIL_SUCCESS", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No.
        /// </summary>
        public static string NoText {
            get { return ResourceManager.GetString("NoText", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Received a scan job from {0}..
        /// </summary>
        public static string Received_Scan_Job {
            get { return ResourceManager.GetString("Received_Scan_Job", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The scanned file from {0} was uploaded to the cloud..
        /// </summary>
        public static string ScannedFile_UploadedTo_CPOServer {
            get { return ResourceManager.GetString("ScannedFile_UploadedTo_CPOServer", resourceCulture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Yes.
        /// </summary>
        public static string YesText {
            get { return ResourceManager.GetString("YesText", resourceCulture); }
        }
    }
}
