using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Windows;
using Microsoft.Win32;
using NstWizardNew.Model.NetworkScan;
using SerializeManager;

namespace NstWizardNew
{
    /// <summary>
    /// The wizard's start and the data its steps share. A plain static class rather than the WPF
    /// Application, so that the model code reading it (Validator) also runs where WPF does not.
    /// </summary>
    public static class App
    {
        #region Members
        public enum NSTTimeOutSettingsNode
        {
            FTP,
            Ping,
            HTTP,
            Discovery,
            SNMP,
            DNS,
            ScanJobNotify
        }

        public static string NSTDataXML = FileHelper.GetNstAppDataPath("2.0.10", "NSTData.xml");
        public static string NstConfigXML = FileHelper.GetNstAppDataPath("2.0.10", "NstConfig.xml");
        public static Dictionary<NSTTimeOutSettingsNode, int> NSTTimeoutSettingsMap;
        public static List<Scanner> SelectedScanners = new List<Scanner>();
        public static List<Profile> SelectedProfiles = new List<Profile>();
        public static Profile SelectedProfile = new Profile();
        public static List<DirtyProfile> DirtyProfilesList = new List<DirtyProfile>();
        public static List<DirtySacnner> DirtyScannersList = new List<DirtySacnner>();
        public static string cultureLang;
        #endregion

        #region Main
        [STAThread]
        public static void Main()
        {
            try
            {
                ProfileOperations.GenUtilsInternal.GetNSTConfigData(NstConfigXML);
                Dictionary<ProfileOperations.GenUtilsInternal.NSTTimeOutSettingsNode, int> timeoutSettings;
                ProfileOperations.GenUtilsInternal.PopulateNSTTimeoutSettings(out timeoutSettings);
                NSTTimeoutSettingsMap = new Dictionary<NSTTimeOutSettingsNode, int>();
                foreach (KeyValuePair<ProfileOperations.GenUtilsInternal.NSTTimeOutSettingsNode, int> setting in timeoutSettings)
                {
                    NSTTimeoutSettingsMap[(NSTTimeOutSettingsNode)setting.Key] = setting.Value;
                }

                object resourceLocale = new RegistryWrapper().Read(@"SOFTWARE\FenlaBex\NST", "ResourceLocale", RegistryHive.LocalMachine);
                int lcid = (resourceLocale != null && resourceLocale.ToString() != string.Empty) ? Convert.ToInt32(resourceLocale.ToString()) : 0x0409;
                cultureLang = (lcid == 0x0404) ? "zh-CHT" : new CultureInfo(lcid).Name;
                Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = new CultureInfo(cultureLang);
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "Main()");
            }

            Application application = new Application();
            application.Run(new MainWindow());
        }
        #endregion

        #region Paths
        /// <summary>
        /// The default scan folder: the inbox of the companion software, else My Documents (ProfileOperations reads it).
        /// </summary>
        public static string GetDefaultPath()
        {
            return ProfileOperations.GenUtilsInternal.GetDefaultPath();
        }

        public static string GetMyDocumentsPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        }

        /// <summary>
        /// No scan folder of the pen software is known here: its profiles use the default scan folder.
        /// </summary>
        public static string GetPensoftScanDestPath()
        {
            return GetDefaultPath();
        }
        #endregion
    }
}
