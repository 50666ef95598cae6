/*
 * Starts the WPF desktop application as a single instance and prepares the process-wide state its
 * windows read. Main first waits for a factory-reset process when asked, then runs App only in the
 * first instance. OnStartup sets the locale, logging and data-file paths, and stops if setup is
 * still running or the firewall blocks the app. It then loads or creates NstConfig.xml for the
 * current Windows user, applies the theme and proxy settings, and runs an uninstall when asked.
 * Encrypt and Decrypt wrap stored secrets in Base64 TripleDES, and helpers read install and inbox
 * paths from the registry.
 */
using System;
using System.Collections.Generic;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Windows;
using Microsoft.Win32;
using System.Xml.Serialization;
using System.IO;
using System.Diagnostics;
using AnalyticsLogger;
using LogUtility;
using NetworkScannerToolNew.PInvoke_Native;
using FirewallUnblockUtility;
using System.Threading;
using System.Globalization;
using ImageConverterLib;
using System.Windows.Media;
using System.Runtime.InteropServices;
using ProfileOperations;
using Microsoft.Shell;
using SerializeManager;
using NetworkScannerToolNew.Localization;
using RemoteScan;


namespace NetworkScannerToolNew
{
    public partial class App : Application, ISingleInstanceApp
    {
        /// <summary>
        /// Holds the raw registry value read in OnStartup and UserManual_Click; null means the
        /// locale value is absent.
        /// </summary>
        public static object ResourceLocale = null;     
        #region Members
        /// <summary>
        /// These fields are static, so every window sees the same lists and selections for the life
        /// of the process.
        /// </summary>
        public static List<string> ReceivedFiles = new List<string>();
        public static RemoteScanHandler RemoteScanInstance;
        public static Scanner RemoteScanSelected = new Scanner();
        public static Scanner SelectedScanner = new Scanner();
        public static Profile SelectedProfile = new Profile();
        public static MonitoringProfile SelectedMonitoringProfile = new MonitoringProfile();
        public static List<Scanner> CheckedScanners = new List<Scanner>();
        public static List<Profile> CheckedProfiles = new List<Profile>();
        public static List<MonitoringProfile> CheckedMonitoringProfiles = new List<MonitoringProfile>();
        public static Page CurrentPage = Page.Profiles;
        public static PropertiesPage PropertyPage = PropertiesPage.Profile;
        public static List<DirtyProfile> DirtyProfilesList = new List<DirtyProfile>();
        public static List<DirtySacnner> DirtyScannersList = new List<DirtySacnner>();
        public static List<ProfileItem> DeletedProfiles = new List<ProfileItem>();
        public static List<CopierItem> DeletedScanners = new List<CopierItem>();
        public static List<SetAsDefaultProfile> SetasDefaultList = new List<SetAsDefaultProfile>();
        /// <summary>
        /// All of these except EnableLog are full file paths set in OnStartup, and they stay null
        /// until it runs.
        /// </summary>
        public static string  EnableLog; public static string NSTDataXML; public static string FolderMonitorDataXML; public static string commandLineXML; public static string NSTFileFolderIndexXML; 
        public static string CustomSizeRegistrationXML;
        public static string RemoteScanSettingsXML;
        /// <summary>
        /// Loaded or created in OnStartup, and stays null if startup fails before that point.
        /// </summary>
        public static NstConfigEntry config = null; 
        public static string NSTTimeOutSettingsXML;
        public static bool IsCPOLoginSuccess = false;
        /// <summary>
        /// Stays empty unless the CPOUrl app setting is non-empty.
        /// </summary>
        public static string CPOURL = String.Empty;
        /// <summary>
        /// Overwritten from NstConfig.xml in OnStartup, where a newly created config sets it to 2.
        /// </summary>
        public static int CpoProxyOption = 1;
        public static string CpoProxyHost = String.Empty;
        public static string CpoProxyUserName = String.Empty;
        /// <summary>
        /// Holds the decrypted password, not the Base64 text stored in NstConfig.xml.
        /// </summary>
        public static string CpoProxyPassword = String.Empty;
        public static string OCRAppDataPath;
        /// <summary>
        /// Stays null until OnStartup converts the config's IsCPOEnabled text.
        /// </summary>
        public static bool? IsCPOEnabled;
        /// <summary>
        /// Holds a Windows language id such as 0x0409 or 0x0411, parsed from the registry in
        /// OnStartup and UserManual_Click.
        /// </summary>
        public static int CurlangId;
        public const int APP_NETWORKSCANNERTOOL = 3;
        public const int APP_OCR = 4;
        /// <summary>
        /// Overwritten from NstConfig.xml in OnStartup, which then picks the colour scheme from it.
        /// </summary>
        public static int ThemeIndex = 1;
        public static bool ShouldShowCPOSettings = false;
        /// <summary>
        /// Set to "cmd" when an uninstall runs from the command line.
        /// </summary>
        public static string ApplicationMode = "";
        public static bool launchLicenseDlg = true;
        /// <summary>
        /// Captured once when the class is initialized, and used to find and add the current user's
        /// entry in NstConfig.xml.
        /// </summary>
        public static readonly string WindowsIdentityName = WindowsIdentity.GetCurrent().Name.ToString();

        public static string InstalledLocation = String.Empty;
        /// <summary>
        /// Selects which timeout QueryConfigValue reads from NSTTimeOutSettingsXML.xml.
        /// </summary>
        public enum NSTTimeOutSettingsNode
        {
            FTP,
            Ping,
            HTTP,
            Discovery,
            SNMP,
            DNS,
            ScanJobNotify,
            MFPNASTimerInterval
        }

        /// <summary>
        /// QueryConfigValue returns these values when the timeout file is missing or cannot be
        /// read. The caller chooses which default to pair with the node, since the two are passed
        /// separately.
        /// </summary>
        public enum NSTTimeoutSettingsDefault
        {
            FTPVal = 180000,
            PingVal = 2000,
            HTTPVal = 60000,
            Discovery = 1000,
            SNMPValQuery = 5000,
            DNS = 2000,
            ScanJobNotify = 30000,
            MFPNASTimerInterval = 180000
        }
        private static string _OSversion="";
        public static string OSversion
        {
            get
            {
                return _OSversion;
            }
            set
            {
                _OSversion = value;
            }
        }
        public static string TotalTrialDays;
        public static string NSTAppData;
        /// <summary>
        /// This is the key material for Encrypt and Decrypt; if it changes, values already
        /// encrypted with it can no longer be decrypted.
        /// </summary>
        public const string keyAsHex = "REPLACE_WITH_ENCRYPTION_KEY";
        public static string NstConfigXML;
        #endregion

        #region Main

        public static Dictionary<NSTTimeOutSettingsNode, int> NSTTimeoutSettingsMap;
        /// <summary>
        /// Set only when OnStartup has to create NstConfig.xml, which marks a first launch.
        /// </summary>
        private static bool isLaunchWithDeafultprop = false;

        public static bool IsLaunchWithDeafultprop 
        { 
            get { return isLaunchWithDeafultprop; } 
        }
        [STAThread]
        public static void Main(string[] args)
        {            

            // A first argument of "FactoryReset,<process id>" makes this process wait for that
            // process to end before starting. For example, "FactoryReset,1234" waits on process
            // 1234.
            if (args.Length > 0)
            {                
                string[] arr = args[0].Split(',');
                if (arr[0].Equals("FactoryReset"))
                {

                    try
                    {                       

                        System.Threading.Tasks.Task.Delay(10000);

                        // A missing or non-numeric id, or a process that has already ended, throws
                        // here; the error is logged and startup goes on.
                        var factoryResetProcess = Process.GetProcessById(Int32.Parse(arr[1]));

                        // Blocks with no timeout until the given process ends.
                        factoryResetProcess.WaitForExit();
                   }
                    catch(Exception ex)
                    {
                       LogUtility.Logger.WriteLog(ex.Message, "Main");
                    }

                }                       
                
            }

            // Every instance uses this name to detect one another.
            const string Unique = "NST_New_Application";
            
            // Only the first instance builds and runs App, while a later instance skips to the end
            // of Main.
            if (SingleInstance<App>.InitializeAsFirstInstance(Unique))
            {              
                var application = new App();
                // load application resources for easier access to resources throughout the application
                application.InitializeComponent();              
                // Blocks until the application shuts down, so Cleanup runs only after that.
                application.Run();

                // Allow single instance code to perform cleanup operations
                SingleInstance<App>.Cleanup();
            }
        }

        #endregion

        #region ISingleInstanceApp Members

        /// <summary>
        /// Handles the command-line arguments of a subsequent instance.
        /// </summary>
        /// <param name="args">
        /// The command-line arguments of a subsequent instance of your application.
        /// </param>
        /// <returns>True if the arguments are accepted; otherwise, false.</returns>
        public bool SignalExternalCommandLineArgs(IList<string> args)
        {
            // Only the second argument is examined, and any second argument containing "uninstall"
            // starts the uninstall in this running instance. The method returns true whatever it
            // receives.
            if (args.Count > 1 && args[1] != null)
            {               
                if (args[1].Contains("uninstall"))
                {
                    ApplicationMode = "cmd";
                    string input = Convert.ToString(args[1]);
                    DoUninstall(input);
                }
            }
            return true;
        }

        #endregion

        #region Private Methods

        public static void DoUninstall(string input)
        {
            // Every hyphen is removed, so "-uninstall" and "--uninstall" both become "uninstall",
            // while other text such as "/uninstall" does nothing.
            input = input.Replace("-", "");
            if (input.Equals("uninstall"))
            {

                ProfileOperation _profileOperation = new ProfileOperation();

                // Subscribed before the operation starts, so the app shuts down when the profile
                // operation raises its close event.
                _profileOperation.ApplicationCloseEvent += new EventHandler(_profileOperation_ApplicationCloseEvent);
                _profileOperation.SetOpcodeOfProfilesToDelete();
                _profileOperation.DoProfileOperationForUpdateNow(false);
            }
        }
        static void _profileOperation_ApplicationCloseEvent(object sender, EventArgs e)
        {
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Reads the install location from HKLM and reports whether the executable exists there,
        /// appending the executable name to the stored text with no separator. Item2 and Item3 both
        /// carry the stored location, and the result is false with two empty strings when the value
        /// is missing.
        /// </summary>
        public static Tuple<bool, string, string> IsNordeBexInstalled()
        {
            object installedLocation = null;
            string exePath = string.Empty;
            string installLocation = string.Empty;
            bool nordebexIsInstalled = false;
            RegistryWrapper registry = new RegistryWrapper();
            installedLocation = registry.Read(@"SOFTWARE\FenlaBex\Nordebex", "InstalledLocation", RegistryHive.LocalMachine);
            if (installedLocation != null)
            {
                string strexepath = installedLocation.ToString() + "Nordebex.exe";
                installLocation = installedLocation.ToString();
                if (File.Exists(strexepath))
                    nordebexIsInstalled = true;

                exePath = installedLocation.ToString();
            }

            return new Tuple<bool, string, string>(nordebexIsInstalled, installLocation, exePath);

        }

        /// <summary>
        /// Returns the HKLM inbox path, or an empty string when the value is missing or the read
        /// throws.
        /// </summary>
        private static string GetInboxPathFromHKLM()
        {
            try
            {
                object inboxPath = null;
                RegistryWrapper registry = new RegistryWrapper();
                inboxPath = registry.Read(@"SOFTWARE\FenlaBex\Nordebex", "InboxPath", RegistryHive.LocalMachine);
                if (inboxPath != null)
                {
                    return inboxPath.ToString();
                }

            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "GetInboxPathFromHKLM()");
            }

            return string.Empty;

        }
        /// <summary>
        /// Picks the inbox folder in this order: the HKLM inbox path when the HKLM CommonInboxPath
        /// value is "Y" in any case, then the current user's InboxPath, then the user's Documents
        /// folder from the Explorer Shell Folders key. Returns an empty string when none is found
        /// or a read throws.
        /// </summary>
        public static string GetDefaultPath()
        {
            string InboxPath = string.Empty;
            try
            {
                RegistryWrapper registry = new RegistryWrapper();
                object commonInboxPathYN = null;
                commonInboxPathYN = registry.Read(@"SOFTWARE\FenlaBex\Nordebex", "CommonInboxPath", RegistryHive.LocalMachine);
                if (commonInboxPathYN != null)
                {
                    string strCommonInbox = commonInboxPathYN.ToString();
                    if (strCommonInbox.Equals("Y", StringComparison.OrdinalIgnoreCase))
                    {

                        InboxPath = GetInboxPathFromHKLM();
                        // When the common inbox is on, an empty HKLM path is returned as it is,
                        // and the per-user values are not consulted.
                        return InboxPath;
                    }
                }

                object path1 = null;
                path1 = registry.Read(@"SOFTWARE\FenlaBex\NordeBex", "InboxPath", RegistryHive.CurrentUser);
                if (path1 != null)
                {
                    InboxPath = path1.ToString();
                    return InboxPath;
                }

                object path2 = null;
                path2 = registry.Read(@"Software\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Personal", RegistryHive.CurrentUser);
                if (path2 != null)
                {
                    InboxPath = path2.ToString();
                }


            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "GetDefaultPath()");
            }
            return InboxPath;

        }

        public static string GetValidHostIP()
        {
            return ProfileOperations.GenUtilsInternal.GetValidHostIP();
        }
        public static Tuple<bool, string, string> IsSharpDeskInstalled()
        {
            return ProfileOperations.GenUtilsInternal.IsSharpDeskInstalled();
        }
        /// <summary>
        /// Returns the folder that holds the running executable, not the file name; the timeout
        /// settings file is looked up there.
        /// </summary>
        public static string NSTGetModuleFileName()
        {
            string module = string.Empty;
            Process myProcess = Process.GetCurrentProcess();
            if (myProcess != null)
            {
                module = Path.GetDirectoryName(myProcess.MainModule.FileName);
            }

            return module;
        }

        #endregion

        /// <summary>
        /// Reads NstConfig.xml, by default the one for 2.0.10. When it is missing or fails to
        /// deserialize, writes a new default config with one entry for the current Windows user,
        /// which, unlike the first-launch block in OnStartup, sets no window size. Any exception is
        /// logged, and whatever was built so far, possibly null, is returned.
        /// </summary>
        public static NstConfigEntry GetNSTConfigData(string path = null)
        {
            NstConfigEntry configData = null;
            try
            {                
                if (string.IsNullOrEmpty(path))
                {
                    path = FileHelper.GetNstAppDataPath("2.0.10", "NstConfig.xml");
                }
                string CurrentUserName = WindowsIdentityName;
                if (File.Exists(path))
                {                    
                    configData = XmlHelper.DeserializeFromFileWithIPSyncObj(path, typeof(NstConfigEntry)) as NstConfigEntry;                    
                }

                if (configData == null)
                {
                    configData = new NstConfigEntry();
                    configData.CPOCredentialSaveCheck = "false";
                    configData.CPOUsername = "";
                    configData.CPOPassword = "";
                    configData.CpoProxyOption = "2";
                    configData.CpoProxyHost = "";
                    configData.CpoProxyUserName = "";
                    configData.CpoProxyPassword = "";
                    configData.ThemeIndex = "2";
                    configData.IsCPOEnabled = "false";
                    configData.nstConfig = new NstConfig();
                    // Relies on a new NstConfig already holding a users collection.
                    ConfigUsers configurationUsers = configData.nstConfig.users;
                    ConfigUser user = new ConfigUser();
                    user.Initial = string.Empty;
                    user.Prefix = WindowsIdentityName;
                    user.RunWizard = true;
                    user.DisplayAgain = true;
                    user.PromptDuringLogin = "No";
                    configurationUsers.Add(user);
                    // Saving here means the next call reads the file instead of building the
                    // defaults again.
                    XmlHelper.SerializeToFileWithIPSyncObj(configData, path);
                }

            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "GetNSTConfigData()");
            }
            return configData;
        }
       
        #region Events
       
        protected override void OnStartup(StartupEventArgs e)
        {
            try
            {
                RegistryWrapper registry = new RegistryWrapper();
                // The value is stored as decimal text, so "1041" parses to 0x0411 and "1033" to
                // 0x0409. With no value, the language is 0x0409.
                ResourceLocale = registry.Read(@"SOFTWARE\FenlaBex\NST", "ResourceLocale", RegistryHive.LocalMachine);
                if (ResourceLocale != null)
                    CurlangId = Convert.ToInt16(ResourceLocale.ToString());
                else
                    CurlangId = 0x0409;

                if ((e.Args.Length > 0) && (e.Args[0].Contains("uninstall")))
                {
                    launchLicenseDlg = false;
                }

                SingleInstance.Make();

                base.OnStartup(e);
                // Logging is configured from app.config before anything below can log, and missing
                // settings convert to false or 0.
                AnalyticsLogger.GAnalytics.EnableGALog = System.Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["EnableGALog"]);
                LogUtility.Logger.EnableLog = System.Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["EnableLog"]);
                Logger.expiryDays = System.Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["ExpiryDays"]);
                Logger.fileSize = System.Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["FileSizeInMB"]);
                Logger.Path = FileHelper.GetNstAppDataPath(new string[] {"2.0.10", "LogData"}, "");                
                FileVersionInfo fv = FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
                Logger.AssemblyName = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + "-" + fv.FileVersion;
                if (!string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["CPOUrl"]))
                {
                    CPOURL = System.Configuration.ConfigurationManager.AppSettings["CPOUrl"];
                }
                // These paths must be set before ResetFileIndexID and the config load below,
                // because both read them.
                App.NSTDataXML = FileHelper.GetNstAppDataPath("2.0.10", "NSTData.xml");
                App.FolderMonitorDataXML = FileHelper.GetNstAppDataPath("2.0.10", "FolderMonitorData.xml");
                NstConfigXML = FileHelper.GetNstAppDataPath("2.0.10", "NstConfig.xml");
                NSTFileFolderIndexXML = FileHelper.GetComposerAppDataPath("5.0", "ComposerWorkAreaFileIndex.xml");
                App.commandLineXML = FileHelper.GetNstAppDataPath("2.0.10", "CommandLine.xml");
                App.NSTAppData = FileHelper.GetNstLocalAppDataPath();                
                CustomSizeRegistrationXML = FileHelper.GetNstAppDataPath("2.0.10", "CustomSizeRegistration.xml");
                RemoteScanSettingsXML = FileHelper.GetNstAppDataPath("2.0.10", "RemoteScanSettings.xml");
                App.OCRAppDataPath = FileHelper.GetLocalRoamingAppDataPath("OCR");


                string NSTModulePath = NSTGetModuleFileName();                
                // The timeout file sits beside the executable, not in the app data folder.
                NSTTimeOutSettingsXML = Path.Combine(NSTModulePath, "NSTTimeOutSettingsXML.xml");
                // Empties the Files list of the file-folder index on every start.
                ResetFileIndexID();
                Converter.LoadPDFiumLib();
                if (ResourceLocale != null)
                {
                  
                    if (!string.IsNullOrEmpty(ResourceLocale.ToString()))
                    {
                        String strCulture = string.Empty;

                        // Only 0x0409 and 0x0411 have their own culture; any other id falls back
                        // to en-US, so for example 0x0407 gives en-US.
                        switch (CurlangId)
                        {
                            case 0x0409:
                                strCulture = "en-US";
                                break;
                            case 0x0411:
                                strCulture = "ja-JP";
                                break;
                            default:
                                strCulture = "en-US";
                                break;

                        }
                        CultureInfo uiCulture = new CultureInfo(strCulture);

                        
                        // Formatting and resource lookup on this thread both switch to the chosen
                        // culture.
                        Thread.CurrentThread.CurrentCulture = uiCulture;
                        Thread.CurrentThread.CurrentUICulture = uiCulture;



                    }
                    else
                    {


                        String strCulture = System.Configuration.ConfigurationManager.AppSettings["Culture"];

                        CultureInfo uiCulture = new CultureInfo(strCulture);

                        Thread.CurrentThread.CurrentCulture = uiCulture;
                        Thread.CurrentThread.CurrentUICulture = uiCulture;
                    }
                }
                else
                {


                    // With no registry locale value, the culture comes from the Culture app
                    // setting; if that setting is missing, the CultureInfo constructor throws and
                    // startup ends.
                    String strCulture = System.Configuration.ConfigurationManager.AppSettings["Culture"];

                    CultureInfo uiCulture = new CultureInfo(strCulture);

                    Thread.CurrentThread.CurrentCulture = uiCulture;
                    Thread.CurrentThread.CurrentUICulture = uiCulture;
                }

                // If setup is still running, the app shuts down at once and nothing after this
                // point runs.
                if (CheckRunWizard())
                {
                    Application.Current.Shutdown();
                    return;
                }

                // The firewall check is skipped for uninstall runs, so an uninstall still works
                // when the app is blocked.
                if ((e.Args.Length <= 0) || (!e.Args[0].Contains("uninstall")))
                {
                    #region IsFWEnabled
                    if(!VerifyFirewallStatus())
                    {
                        Application.Current.Shutdown();
                            return;
                    }
                    #endregion

                }

                Tuple<bool, string, string> tuple = IsNordeBexInstalled();
                bool nordeBexInstalled = tuple.Item1;

                if (File.Exists(NstConfigXML))
                {
                    config = XmlHelper.DeserializeFromFileWithIPSyncObj(NstConfigXML, typeof(NstConfigEntry)) as NstConfigEntry;
                }
                // A missing or unreadable file counts as a first launch: the defaults are written,
                // including a 1024 by 728 window, and IsLaunchWithDeafultprop becomes true.
                if (config == null)
                {
                    /// This is the first time that user launched NST. Default NST Config data is written to XML file.                     
                    isLaunchWithDeafultprop = true;
                    config = new NstConfigEntry();
                    config.CPOCredentialSaveCheck = "false";
                    config.CPOUsername = "";
                    config.CPOPassword = "";
                    config.CpoProxyOption = "2";
                    config.CpoProxyHost = "";
                    config.CpoProxyUserName = "";
                    config.CpoProxyPassword = "";
                    config.ThemeIndex = "2";
                    config.IsCPOEnabled = "false";
                    config.WindowHeight = 728;
                    config.WindowWidth = 1024;
                    config.nstConfig = new NstConfig();
                    ConfigUsers configurationUsers = config.nstConfig.users;
                    ConfigUser user = new ConfigUser();
                    user.Initial = string.Empty;
                    user.Prefix = WindowsIdentityName;
                    user.RunWizard = true;
                    user.DisplayAgain = true;
                    user.PromptDuringLogin = "No";
                    configurationUsers.Add(user);
                    XmlHelper.SerializeToFileWithIPSyncObj(config, NstConfigXML);
                }
                else
                {
                    // If NstConfig.xml has WindowHeight and WindowWidth value assigned as 0, Assigning default ones
                    if (config != null && config.WindowHeight == 0 && config.WindowWidth == 0)
                    {
                        config.WindowHeight = 728;
                        config.WindowWidth = 1024;
                    }
                    if (config.nstConfig == null)
                    {
                        config.nstConfig = new NstConfig();
                    }
                    ConfigUsers configurationUsers = config.nstConfig.users;
                    string currentLoggedInUser = WindowsIdentityName;
                    // Each Windows account gets its own entry, matched on Prefix ignoring case. A
                    // new account gets RunWizard and DisplayAgain set, and the file is saved.
                    if (!configurationUsers.Items.Exists(item => item.Prefix.Equals(currentLoggedInUser,StringComparison.OrdinalIgnoreCase)))
                    {

                        ConfigUser user = new ConfigUser();
                        user.Initial = string.Empty;
                        user.Prefix = WindowsIdentityName;
                        user.RunWizard = true;
                        user.DisplayAgain = true;
                        user.PromptDuringLogin = "No";
                        configurationUsers.Add(user);
                        XmlHelper.SerializeToFileWithIPSyncObj(config, NstConfigXML);

                    }
                }
                // These conversions throw on text that is not a number or a boolean; the catch
                // then logs the error and shuts the app down.
                CpoProxyOption = Convert.ToInt16(config.CpoProxyOption);
                CpoProxyHost = config.CpoProxyHost;
                CpoProxyUserName = config.CpoProxyUserName;
                ThemeIndex = Convert.ToInt16(config.ThemeIndex);
                // Replaces the first merged dictionary, so App resources must already hold at
                // least one. A value of 3 gives the black theme, 2 gives gray, and any other value
                // gives blue.
                Resources.MergedDictionaries[0] = new ResourceDictionary() { Source = new Uri(ThemeIndex == 3 ? "/Color Schemes/BlackTheme.xaml" : ThemeIndex == 2 ? "/Color Schemes/GrayTheme.xaml" : "/Color Schemes/BlueTheme.xaml", UriKind.Relative) };
                IsCPOEnabled = Convert.ToBoolean(config.IsCPOEnabled);
                // The stored proxy password is decrypted with hashing on, while an empty value is
                // copied unchanged.
                if (!string.IsNullOrEmpty(config.CpoProxyPassword)) 
                {
                    CpoProxyPassword = Decrypt(config.CpoProxyPassword,true);
                }                
                else
                {
                    CpoProxyPassword = config.CpoProxyPassword;
                }

                // The uninstall runs last, after the config, theme and proxy settings are in
                // place.
                if ((e.Args.Length > 0) && (e.Args[0].Contains("uninstall")))
                {

                    ApplicationMode = "cmd";
                    string input = Convert.ToString(e.Args[0]);
                    DoUninstall(input);
                }
                if ((e.Args.Length > 0) && (e.Args[0].Contains("Factoryreset")))
                {                   

                   Application.Current.MainWindow.Focus();                   
                }


            }
            catch (Exception ex)
            {
                // Any startup failure is logged and ends the application.
                LogUtility.Logger.WriteLog(ex.Message, "OnStartup()");
                Application.Current.Shutdown();

            }
        }

        /// <summary>
        /// Returns true when the firewall is off for the current profile or already exempts the
        /// app. Otherwise it shows a notice, runs FirewallUnblockUtility.exe from the app folder
        /// elevated, waits for it to exit and checks again. It returns true if the block is gone
        /// and false if not, and on false OnStartup shuts down.
        /// </summary>
        private  bool VerifyFirewallStatus()
        {
            bool firewallReconfigureRequired = false;

            FirewallConfig fwConfig = new FirewallConfig();
            if (fwConfig.IsFirewallEnabledForCurrentProfile() && (!fwConfig.IsNSTExemptedInFW()))                      
            {

                string strFW = NetworkScannerToolNew.Localization.Resources.UnblockNSTText;
                
                MessageWindow mswin = new MessageWindow(strFW, NetworkScannerToolNew.Localization.Resources.DisplayNST, MessageWindowButton.OK, MessageWindowImage.Exclamation, true, "" , "", "", true);
                // The notice is modal, so the utility starts only after the user closes it.
                ShowMessageBox(strFW, NetworkScannerToolNew.Localization.Resources.DisplayNST, MessageWindowButton.OK, MessageWindowImage.Exclamation, true, NetworkScannerToolNew.Localization.Resources.DisplayOK, "", "", WindowStartupLocation.CenterScreen, true, 500);

                //Launch FirewallUnblockUtility to unblock NST and start NST App
                ProcessStartInfo psi = new ProcessStartInfo(AppDomain.CurrentDomain.BaseDirectory + "FirewallUnblockUtility.exe");

                psi.UseShellExecute = true;

                // With shell execution on, "runas" asks Windows to start the utility elevated. If
                // the user declines the prompt, Process.Start throws, and OnStartup's catch turns
                // that into a shutdown.
                psi.Verb = "runas";

                psi.CreateNoWindow = false;

                Process process = Process.Start(psi);
                // Waits with no timeout for the utility to exit before checking the firewall
                // again.
                process.WaitForExit();

                if (fwConfig.IsFirewallEnabledForCurrentProfile() && (!fwConfig.IsNSTExemptedInFW()))
                {
                    firewallReconfigureRequired = false;
                }
                else
                {
                    firewallReconfigureRequired = true;

                }

            }
            else
            {
                firewallReconfigureRequired = true;
            }
            return firewallReconfigureRequired;
        }


        /// <summary>
        /// Encrypts the UTF-8 bytes of the text with TripleDES in ECB mode with PKCS7 padding and
        /// returns Base64. With useHashing, the key is the 16-byte MD5 hash of keyAsHex. Without
        /// it, the raw UTF-8 bytes of keyAsHex are the key; they must then be 16 or 24 bytes long,
        /// or setting Key throws.
        /// </summary>
        public static string Encrypt(string toEncrypt, bool useHashing)
        {

            byte[] keyArray, toEncryptArray;


            toEncryptArray = UTF8Encoding.UTF8.GetBytes(toEncrypt);


            if (useHashing)
            {
                MD5CryptoServiceProvider hashmd5 = new MD5CryptoServiceProvider();

                keyArray = hashmd5.ComputeHash(UTF8Encoding.UTF8.GetBytes(keyAsHex));



                hashmd5.Clear();
            }
            else
                keyArray = UTF8Encoding.UTF8.GetBytes(keyAsHex);


            TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();

            tdes.Key = keyArray;

            tdes.Mode = CipherMode.ECB;

            tdes.Padding = PaddingMode.PKCS7;

            

            ICryptoTransform cTransform = tdes.CreateEncryptor();

            // PKCS7 always pads, so the output grows to the next multiple of 8 bytes: 5 input
            // bytes give 8, and 8 give 16.
            byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);

            tdes.Clear();
            return Convert.ToBase64String(resultArray, 0, resultArray.Length);
        }

        /// <summary>
        /// Reverses Encrypt, so useHashing must match the value used when encrypting. Text that is
        /// not Base64 throws before any decryption.
        /// </summary>
        public static string Decrypt(string cipherString, bool useHashing)
        {

            byte[] keyArray;

            byte[] toEncryptArray = Convert.FromBase64String(cipherString);

            if (useHashing)
            {
                MD5CryptoServiceProvider hashmd5 = new MD5CryptoServiceProvider();
                keyArray = hashmd5.ComputeHash(UTF8Encoding.UTF8.GetBytes(keyAsHex));
                hashmd5.Clear();
            }
            else
                keyArray = UTF8Encoding.UTF8.GetBytes(keyAsHex);


            TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();

            tdes.Key = keyArray;

            tdes.Mode = CipherMode.ECB;

            tdes.Padding = PaddingMode.PKCS7;



            ICryptoTransform cTransform = tdes.CreateDecryptor();

            // The PKCS7 padding is stripped here, so the result has the original length.
            byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);

            tdes.Clear();

            return UTF8Encoding.UTF8.GetString(resultArray);

        }

        /// <summary>
        /// Returns true, which makes OnStartup shut down, when a process named NSTSetup is running
        /// and either a window with the setup title exists or the process does not exit within 5
        /// seconds. The first such process decides. The result is false when none is running, and
        /// also after any exception.
        /// </summary>
        private bool CheckRunWizard()
        {
            bool result = false;
           
            try
            {
                Process[] setupProcesses = Process.GetProcessesByName("NSTSetup");
                foreach (Process viewerProcess in setupProcesses)
                {
                    if (viewerProcess.ProcessName == "NSTSetup")
                    {
                        // With null parents, FindWindowEx searches top-level windows for the
                        // localized setup title, and 0 means none was found.
                        int resultWindow = NativeMethods.FindWindowEx(IntPtr.Zero, IntPtr.Zero, null, NetworkScannerToolNew.Localization.Resources.NSTSetupTitle);
                        if (resultWindow == 0)
                        {
                            if (viewerProcess.WaitForExit(5000)) // waiting 5 secs to know whether NSTSetup is actually closed or about to close.
                            { 
                                result = false;
                            }
                            else
                            {                                
                                Logger.WriteLog("Waited for 5s.NSTSetup is not exited", "CheckRunWizard");
                                result = true;
                            }                               
                            break;
                        }
                        else
                        {                            
                            Logger.WriteLog("NSTSetup is closed", "CheckRunWizard()");
                            result = true;
                            break;
                        }
                    }

                }
                return result;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.Message, "CheckRunWizard()");
                return result;
            }

        }

  

        /// <summary>
        /// Returns the default passed in unless the timeout file exists and deserializes. In that
        /// case the node's value from the file is used as it stands, even zero. For example, FTP
        /// with no file gives 180000.
        /// </summary>
        public static int QueryConfigValue(NSTTimeOutSettingsNode ReqNode, NSTTimeoutSettingsDefault defaultValue)
        {

            int requiredVal = (int)defaultValue;

            if (File.Exists(NSTTimeOutSettingsXML))
            {              

                NSTTimeOutSettings nstTimeOutData = XmlHelper.DeserializeFromFileWithIPSyncObj(NSTTimeOutSettingsXML, typeof(NSTTimeOutSettings)) as NSTTimeOutSettings;

                if (nstTimeOutData != null)
                {
                    
                    // The default case is reached only by a node value outside the enum members,
                    // and it returns 0, not the passed default.
                    switch (ReqNode)
                    {
                        case NSTTimeOutSettingsNode.FTP:
                            requiredVal = nstTimeOutData.Protocols.FTP;
                            break;
                        case NSTTimeOutSettingsNode.Ping:
                            requiredVal = nstTimeOutData.Protocols.Ping;
                            break;
                        case NSTTimeOutSettingsNode.HTTP:
                            requiredVal = nstTimeOutData.Protocols.Http;
                            break;
                        case NSTTimeOutSettingsNode.Discovery:
                            requiredVal = nstTimeOutData.Protocols.DiscoveryWait;
                            break;
                        case NSTTimeOutSettingsNode.SNMP:
                            requiredVal = nstTimeOutData.Protocols.SnmpTimeout.ValqueryTimeout;
                            break;
                        case NSTTimeOutSettingsNode.DNS:
                            requiredVal = nstTimeOutData.Protocols.DNSTimeout;
                            break;
                        case NSTTimeOutSettingsNode.ScanJobNotify:
                            requiredVal = (int)nstTimeOutData.Protocols.ScanJobNotify;
                            break;
                        case NSTTimeOutSettingsNode.MFPNASTimerInterval:
                            requiredVal = nstTimeOutData.Protocols.MFPNASTimerInterval;
                            break;
                        default:
                            requiredVal = 0;
                            break;
                    }

                    

                }


            }

            return requiredVal;

        }
        public App()
        {
           
            Dispatcher.UnhandledException += OnDispatcherUnhandledException;
        }

        void OnDispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            string errorMessage = string.Format("An unhandled exception occurred: {0}", e.Exception.Message);
            // Marking the exception handled lets the application keep running after an exception
            // on the UI thread.
            e.Handled = true;
        }
        /// <summary>
        /// Clears the Files list of the index file and saves it only when the list was non-empty,
        /// so an empty index is never rewritten. Any error is logged.
        /// </summary>
        static void ResetFileIndexID()
        {
            try
            {
                FileFolderIndex NSTFileFolderIndex = XmlHelper.DeserializeFromFile(NSTFileFolderIndexXML, typeof(FileFolderIndex)) as FileFolderIndex;
                if (NSTFileFolderIndex != null && NSTFileFolderIndex.Files.Count > 0)
                {
                    NSTFileFolderIndex.Files.Clear();                    
                    XmlHelper.SerializeToFile(NSTFileFolderIndex, NSTFileFolderIndexXML);
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "ResetFileIndexID-App");
            }
        }
        #endregion
        /// <summary>
        /// Opens the user manual that matches the locale value in HKLM, which is read from a
        /// different registry key than the one OnStartup reads. 0x0411 selects the Japanese manual,
        /// and any other id, or no value, selects the English one. Also overwrites ResourceLocale
        /// and CurlangId.
        /// </summary>
        public static void UserManual_Click()
        {
            RegistryWrapper registry = new RegistryWrapper();
            ResourceLocale = registry.Read(@"SOFTWARE\FenlaBex\Nordebex", "ResourceLocale", RegistryHive.LocalMachine);
            if (ResourceLocale != null)
                CurlangId = Convert.ToInt16(ResourceLocale.ToString());
            else
                CurlangId = 0x0409;
            string strURL = "https://manuals.example/downloads/users_manual_enu.pdf";
            if (ResourceLocale != null)
            {
                if (!String.IsNullOrEmpty(ResourceLocale.ToString()))
                {
                    String strCulture = string.Empty;

                    switch (CurlangId)
                    {
                        case 0x0409:
                            strCulture = "en-US";
                            strURL = "https://manuals.example/downloads/users_manual_enu.pdf";
                            break;
                        case 0x0411:
                            strCulture = "ja-JP";
                            strURL = "https://manuals.example/downloads/users_manual_jpn.pdf";
                            break;
                        default:
                            strCulture = "en-US";
                            strURL = "https://manuals.example/downloads/users_manual_enu.pdf";
                            break;

                    }
                     
                }
            }
            Process.Start(strURL);
        }
        /// <summary>
        /// Shows a modal MessageWindow. A nonzero width sets the window to that width and widens
        /// the text block by the same amount, so a 400-wide window with width 500 gets a text block
        /// 100 wider.
        /// </summary>
        private void ShowMessageBox(string messageBoxText, string caption, MessageWindowButton button, MessageWindowImage icon, 
            bool isCustomButton = false, string customButtonText1 = "", string customButtonText2 = "", 
            string customButtonText3 = "", WindowStartupLocation pos = WindowStartupLocation.CenterOwner, bool IsSetPostionScreen = true, int width = default(int))
        {
            MessageWindow msgWindow = new MessageWindow(messageBoxText, caption, button, icon, isCustomButton, customButtonText1, customButtonText2, customButtonText3, IsSetPostionScreen);
            try
            {
                msgWindow.WindowStartupLocation = pos;
                if (width != 0)
                {
                    msgWindow.MessageTxtBlk.Width = msgWindow.MessageTxtBlk.Width + (width - msgWindow.Width);
                    msgWindow.Width = width;
                }

                // Measures the label text in Btn2's font and size to get its pixel width.
                Typeface typefaceN = new Typeface(msgWindow.Btn2.FontFamily, msgWindow.Btn2.FontStyle, msgWindow.Btn2.FontWeight, msgWindow.Btn2.FontStretch);
                FormattedText formattedTextN = new FormattedText(msgWindow.Btn2.Content.ToString(), System.Globalization.CultureInfo.CurrentCulture, 
                    msgWindow.Btn2.FlowDirection, typefaceN, msgWindow.Btn2.FontSize, msgWindow.Btn2.Foreground);
                Size buttonwidthN = new Size(formattedTextN.Width, formattedTextN.Height);
                // Btn2 grows when its text would leave less than a 10-unit margin, so an 80-wide
                // button with 75-wide text becomes 85 wide.
                if (buttonwidthN.Width >= (msgWindow.Btn2.Width - 10)) //-10 to leave some spare space in the edge
                {
                    msgWindow.Btn2.Width = buttonwidthN.Width + 10;
                }
              
                msgWindow.ShowActivated = true;
                // Blocks until the window closes, and exceptions from building or showing it are
                // only logged.
                msgWindow.ShowDialog();

            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.Message, "In ShowMgs()");
            }

        }
    }
}
