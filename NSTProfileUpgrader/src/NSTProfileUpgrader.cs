/*
 * Converts a legacy binary profile store and its companion configuration file into two XML files,
 * NSTData.xml and NSTConfig.xml. LoadNsToolDatFile parses the XML held in the store's CONTENTS
 * stream and writes an empty NSTData.xml. IsUpgradeRequried then sets rootNode, which every
 * collection method reads. CreateNSTDataXMLFromXmlInfo fills NSTData.xml one section at a time,
 * and each step deserializes the file, replaces one collection and writes it back.
 * CreateNSTConfigXMLFromNSTConfig writes a default NSTConfig.xml, which UpdateNSTConfigData then
 * fills while also patching NSTData.xml.
 */
using System;
using System.Net;
using System.Xml;
using System.IO;
using System.Text;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using SerializeManager;
using LogUtility;
using NSTProfileUpgrader.PInvoke_Native;
using System.Linq;
using System.Security.Principal;

namespace NSTProfileUpgrader
{
    /// <summary>
    /// Holds the parsed legacy documents, the output paths and the values captured from the service
    /// between calls, so one instance has to be driven in sequence. The data steps run
    /// LoadNsToolDatFile, then IsUpgradeRequried, then CreateNSTDataXMLFromXmlInfo. The
    /// configuration steps run CreateNSTConfigXMLFromNSTConfig and then UpdateNSTConfigData. The
    /// conversion methods catch and log exceptions instead of throwing them.
    /// </summary>
    public class NSTProfileUpgrader
    {
        /// <summary>
        /// Legacy document parsed from the CONTENTS stream by LoadNsToolDatFile. IsUpgradeRequried
        /// reads its version, and every collection builder queries it through rootNode.
        /// </summary>
        private XmlDocument xdcDocument;
        /// <summary>
        /// Document element of xdcDocument. It is assigned only in IsUpgradeRequried, so that call
        /// has to come after LoadNsToolDatFile and before any collection method. Otherwise those
        /// methods fail on a null reference and only log it.
        /// </summary>
        private XmlElement rootNode;
        private string NsToolDatXMLFile;
        /// <summary>
        /// Full path of the NSTData.xml being built, set by LoadNsToolDatFile. It is the shared
        /// read-modify-write target of every collection method and of the NSTData edits made in
        /// UpdateNSTConfigData.
        /// </summary>
        private string szNSTDataXML;
        /// <summary>
        /// Legacy configuration document parsed by CreateNSTConfigXMLFromNSTConfig with the
        /// culture-based encoding.
        /// </summary>
        private XmlDocument xdcConfigDocument;
        /// <summary>
        /// Document element of the legacy configuration. UpdateNSTConfigData reads its /nst
        /// element, so CreateNSTConfigXMLFromNSTConfig has to load the file first.
        /// </summary>
        private XmlElement configrootNode;
        /// <summary>
        /// Path of the generated configuration file, always named NSTConfig.xml inside the
        /// directory of the path passed to CreateNSTConfigXMLFromNSTConfig.
        /// </summary>
        private string szNSTConfigXML;
        /// <summary>
        /// Starting value for each Profile's Autoprofileupdate in UpdateProfilesCollection.
        /// UpdateServicesCollection replaces it when the service has a non-empty autoprofileupdate
        /// value, which is one reason services are converted before profiles.
        /// </summary>
        private string _isAutoProfileUpdate = "true";
        /// <summary>
        /// Port copied into each Profile by UpdateProfilesCollection. UpdateServicesCollection
        /// overwrites it with the service port, taken from the value or else from the default
        /// child.
        /// </summary>
        private int _ftpPort = 4687;
        /// <summary>
        /// Previous host IP taken from the service's prevhostip property. It becomes the Host of
        /// each profile found inside a scanner; while it stays empty, Host is not set from it.
        /// </summary>
        private string _hostIPAddress = string.Empty;
        /// <summary>
        /// Previous host domain name taken from prevhostdomainname. It replaces the IP as profile
        /// Host only for scanners whose HostAddressing and HostAddressingMode are both 2.
        /// </summary>
        private string _hostName = string.Empty;

        /// <summary>
        /// Returns 0 (S_OK) when the named file is a structured-storage compound file.
        /// LoadNsToolDatFile proceeds only on exactly 0, so any other result, including S_FALSE for
        /// an ordinary file, skips the load.
        /// </summary>
        [DllImport("ole32.dll")]
        private static extern int StgIsStorageFile([MarshalAs(UnmanagedType.LPWStr)] string pwcsName);

        /// <summary>
        /// Opens the compound file as a root IStorage. A zero return means ppstgOpen holds a live
        /// COM object, which has to be released with Marshal.ReleaseComObject; LoadNsToolDatFile
        /// does this in its finally block.
        /// </summary>
        [DllImport("ole32.dll")]
        private static extern int StgOpenStorage([MarshalAs(UnmanagedType.LPWStr)] string pwcsName, PInvoke_Native.IStorage pstgPriority, PInvoke_Native.STGM grfMode, IntPtr snbExclude, uint reserved, out PInvoke_Native.IStorage ppstgOpen);

        /// <summary>
        /// Returns true only when /nsApp carries a version attribute containing "1.5." anywhere in
        /// its text. For example, "1.5.3" gives true and "2.0.1" gives false. With no loaded
        /// document the result is false. A missing /nsApp or version attribute throws, is logged,
        /// and also yields false.
        /// </summary>
        public bool IsUpgradeRequried()
        {
            bool result = false;
            try
            {
                if (xdcDocument != null)
                {
                    // This is the only assignment of rootNode, and the collection builders depend
                    // on it, so the side effect matters even when the return value is ignored.
                    rootNode = xdcDocument.DocumentElement;
                    XmlNode rootNSdata = rootNode.SelectSingleNode("/nsApp");
                    // GetNamedItem returns null for an absent attribute, so reading Value then
                    // throws and the catch returns false.
                    String versionOfCLE = rootNSdata.Attributes.GetNamedItem("version").Value;
                    if (versionOfCLE.Contains("1.5."))
                    {
                        result = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.Message, "IsUpgradeRequried");
            }
            return result;
        }

        /// <summary>
        /// CultureInfo.ToString returns the culture name, such as "en-US". The invariant culture's
        /// name is the empty string, and it is mapped to "en-US" so GetEncodingName always gets a
        /// name it can match.
        /// </summary>
        public string GetOsLanguage()
        {
            string nstLanguage = System.Globalization.CultureInfo.CurrentCulture.ToString();
            if ((nstLanguage == "") || (nstLanguage == null))
                nstLanguage = "en-US";
            return nstLanguage;
        }

        /// <summary>
        /// Picks the code page used to read the legacy configuration file, keyed on the culture
        /// name from GetOsLanguage. Matching is exact and case-sensitive. Any name not listed, such
        /// as "en-GB" or "ko-KR", reaches the default and gets windows-1252.
        /// </summary>
        public string GetEncodingName()
        {
            string encodingStr = string.Empty;
            string language = GetOsLanguage();
            switch (language)
            {
                //English1252(ANSI - Latin 1)
                case "en-US":
                case "en":
                case "ca-ES":
                case "ca":
                    encodingStr = "windows-1252";
                    break;
                //Japanese
                case "ja-JP":
                case "ja":
                    encodingStr = "Shift-JIS";
                    break;
                //French
                case "fr-FR":
                case "fr":
                //German
                case "de-DE":
                case "de":
                //Italian
                case "it-IT":
                case "it":
                //Spanish
                case "es-ES":
                case "es":
                //Dutch
                case "nl-NL":
                case "nl":
                //Swedish
                case "sv-SE":
                case "sv":
                //Finnish
                case "fi-FI":
                case "fi":
                //Danish
                case "da-DK":
                case "da":
                //Norwegian
                case "nb-NO":
                case "nb":
                //Portugal
                case "pt-PT":
                case "pt":
                    encodingStr = "windows-1252";
                    break;
                //Turkish
                case "tr-TR":
                case "tr":
                    encodingStr = "windows-1254";
                    break;
                //Chinese(Simplified)
                case "zh-HANS":
                case "zh-CHS":
                case "zh-CN":
                    encodingStr = "GB2312";
                    break;
                //Chinese(Traditional)
                case "zh-HANT":
                case "zh-CHT":
                case "zh-MO":
                case "zh-HK":
                case "zh-TW":
                    encodingStr = "Big5";
                    break;
                //Hungarian
                case "hu-HU":
                case "hu":
                //Polish
                case "pl-PL":
                case "pl":
                //Czech
                case "cs-CZ":
                case "cs":
                //Slovak
                case "sk-SK":
                case "sk":
                    encodingStr = "windows-1250";
                    break;
                //Russian
                case "ru-RU":
                case "ru":
                    encodingStr = "windows-1251";
                    break;
                //Greek
                case "el-GR":
                case "el":
                    encodingStr = "windows-1253";
                    break;
                // Unlisted cultures get the same Western code page as English, so the method never
                // returns an empty name.
                default:
                    encodingStr = "windows-1252";
                    break;
            }

            return encodingStr;
        }
        /// <summary>
        /// Loads the legacy configuration at nstConfigPath with the culture-based encoding and
        /// writes a default NSTConfig.xml into the directory of nstConfigXmlPath, for
        /// UpdateNSTConfigData to fill. Returns true only when the source exists and both steps
        /// finish. An empty path or a missing file returns false without touching disk, and any
        /// exception is logged and returns false.
        /// </summary>
        public bool CreateNSTConfigXMLFromNSTConfig(string nstConfigPath, string nstConfigXmlPath)
        {
            bool bretVal = false;
            try
            {
                if (!string.IsNullOrEmpty(nstConfigPath) )
                {
                    // Setting XmlResolver to null stops the loader from fetching external DTDs or
                    // entities that the legacy file references.
                    xdcConfigDocument = new XmlDocument { XmlResolver = null };

                    if (File.Exists(nstConfigPath))
                    {
                        // Encoding.GetEncoding throws for a code page name the runtime cannot
                        // supply; the catch then logs it and the method returns false before
                        // anything is written.
                        Encoding encode = Encoding.GetEncoding(GetEncodingName());

                        using (StreamReader sr = new StreamReader(nstConfigPath, encode))
                        {
                            // Malformed XML throws here, so no output directory or file is created
                            // and the method returns false.
                            xdcConfigDocument.Load(sr);
                            if (xdcConfigDocument != null)
                            {
                                // Kept for UpdateNSTConfigData, which reads the /nst element
                                // through it.
                                configrootNode = xdcConfigDocument.DocumentElement;
                            }

                            // Only the directory part of nstConfigXmlPath is used; the file name
                            // given in that argument is ignored in favour of NSTConfig.xml.
                            string directory = Path.GetDirectoryName(nstConfigXmlPath);

                            if (!Directory.Exists(directory))
                            {
                                // CreateDirectory also creates any missing parent folders along
                                // the path.
                                Directory.CreateDirectory(directory);
                            }

                            szNSTConfigXML = Path.Combine(directory, "NSTConfig.xml");

                            // FileMode.Create creates the file or truncates an existing one, and
                            // the empty using block closes the handle at once so the serializer
                            // can open the path itself.
                            using (FileStream fs = File.Open(szNSTConfigXML, FileMode.Create)){}
                            // Seeds the file with blank credentials, proxy option "2", theme "1"
                            // and the feature disabled. UpdateNSTConfigData later replaces only
                            // the nstConfig section and keeps these entries.
                            NstConfigEntry NstConfig = new NstConfigEntry
                            {
                                CPOCredentialSaveCheck = "false",
                                CPOUsername = "",
                                CPOPassword = "",
                                CpoProxyOption = "2",
                                CpoProxyHost = "",
                                CpoProxyUserName = "",
                                CpoProxyPassword = "",
                                ThemeIndex = "1",
                                IsCPOEnabled = "false",
                            };
                            XmlHelper.SerializeToFileWithIPSyncObj(NstConfig, szNSTConfigXML);

                            bretVal = true;
                        }

                    }
                }                
                
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.Message, "CreateNSTConfigXMLFromNSTConfig");
            }

            return bretVal;
        }

        /// <summary>
        /// Copies each recognised child of the legacy /nst element into a fresh NstConfig, stores
        /// it as nstConfig in NSTConfig.xml, and for Prefix, Suffix, UserID and profileUpdate also
        /// rewrites NSTData.xml. It reads service users and profiles from NSTData.xml, so those are
        /// found only after CreateNSTDataXMLFromXmlInfo has run. A failed conversion ends the
        /// method in the catch: NSTData.xml edits already saved remain, but NSTConfig.xml is not
        /// updated.
        /// </summary>
        public void UpdateNSTConfigData()
        {
            try
            {
                // configrootNode is null when the legacy config was never loaded; the resulting
                // exception is caught and logged.
                XmlNode rootNSdata = configrootNode.SelectSingleNode("/nst");

                // Nothing is written when the legacy file has no /nst root or the default
                // NSTConfig.xml does not exist.
                if ((rootNSdata == null) || !File.Exists(szNSTConfigXML))
                {
                    return;
                }
                // Reads back the default entry written earlier, so its credential, proxy and theme
                // fields survive; only nstConfig is replaced at the end.
                NstConfigEntry nstConfigEntry = XmlHelper.DeserializeFromFileWithIPSyncObj(szNSTConfigXML, typeof(NstConfigEntry)) as NstConfigEntry;

                if (nstConfigEntry != null)
                {
                    // Built from scratch, so any setting absent from the legacy file keeps
                    // NstConfig's own default rather than a value already in the output file.
                    NstConfig nsToolConfig = new NstConfig();

                    //Prefix
                    XmlNode prefixNode = rootNSdata.SelectSingleNode("Prefix");
                    if (prefixNode != null)
                    {
                        string value = prefixNode.InnerText;
                        if(!string.IsNullOrEmpty(value))
                        {
                            nsToolConfig.Prefix = value;

                            var users = nsToolConfig.users;
                            var currentUserName = WindowsIdentity.GetCurrent().Name;
                            // The account lookup ignores case, so an existing entry for the same
                            // account with different casing is updated instead of duplicated.
                            var user = users.Items.FirstOrDefault(item => item.Prefix.Equals(currentUserName, StringComparison.OrdinalIgnoreCase));

                            if (user == null)
                            {
                                var newConfigUser = new ConfigUser();
                                newConfigUser.Prefix = currentUserName;
                                newConfigUser.ProfilePrefix = value;
                                users.Add(newConfigUser);
                            }
                            else
                            {
                                user.Prefix = currentUserName;
                                user.ProfilePrefix = value;
                            }

                            // The prefix is also pushed into the Service section of NSTData.xml.
                            // This file round trip happens immediately, independent of the final
                            // NSTConfig save.
                            NSTData NstData = XmlHelper.DeserializeFromFileWithIPSyncObj(szNSTDataXML, typeof(NSTData)) as NSTData;
                            if (NstData != null)
                            {
                                NstData.Service.Prefix = value;
                                XmlHelper.SerializeToFileWithIPSyncObj(NstData, szNSTDataXML);
                            }
                        }                        
                    }
                    //Initial
                    XmlNode initialNode = rootNSdata.SelectSingleNode("Initial");
                    // Initial follows the same per-account upsert as Prefix, but on an existing
                    // entry it sets only the Initial field.
                    if (initialNode != null)
                    {
                        string value = initialNode.InnerText;
                        if(!string.IsNullOrEmpty(value))
                        {
                            nsToolConfig.Initial = value;

                            var users = nsToolConfig.users;
                            var currentUserName = WindowsIdentity.GetCurrent().Name;
                            var user = users.Items.FirstOrDefault(item => item.Prefix.Equals(currentUserName, StringComparison.OrdinalIgnoreCase));

                            if (user != null)
                            {
                                user.Initial = value;
                            }
                            else
                            {
                                var newConfigUser = new ConfigUser();
                                newConfigUser.Prefix = currentUserName;
                                newConfigUser.Initial = value;
                                users.Add(newConfigUser);
                            }
                        }
                    }

                    //Suffix
                    XmlNode suffixNode = rootNSdata.SelectSingleNode("Suffix");
                    if (suffixNode != null)
                    {
                        string value = suffixNode.InnerText;
                        if(!string.IsNullOrEmpty(value))
                        {
                            // Convert.ToInt32 throws on non-numeric text, which abandons the whole
                            // method before NSTConfig.xml is written, although the Prefix change
                            // to NSTData.xml is already saved.
                            nsToolConfig.Suffix = Convert.ToInt32(value);

                            // The numeric suffix goes into NSTData.xml's Service first, and only
                            // then into the current account's user entry.
                            var nsTooldata = XmlHelper.DeserializeFromFileWithIPSyncObj(szNSTDataXML, typeof(NSTData)) as NSTData;
                            if (nsTooldata != null)
                            {
                                nsTooldata.Service.Suffix = Convert.ToInt32(value);
                                XmlHelper.SerializeToFileWithIPSyncObj(nsTooldata, szNSTDataXML);
                            }

                            var users = nsToolConfig.users;
                            var currentUserName = WindowsIdentity.GetCurrent().Name;
                            var user = users.Items.FirstOrDefault(item => item.Prefix.Equals(currentUserName, StringComparison.OrdinalIgnoreCase));

                            if (user != null)
                            {
                                user.Suffix = nsToolConfig.Suffix;
                            }
                            else
                            {
                                var newConfigUser = new ConfigUser();
                                newConfigUser.Prefix = currentUserName;
                                newConfigUser.Suffix = nsToolConfig.Suffix;
                                users.Add(newConfigUser);
                            }
                        }
                    }
                    //UserID
                    XmlNode userIDNode = rootNSdata.SelectSingleNode("UserID");
                    if (userIDNode != null)
                    {
                        string value = userIDNode.InnerText;
                        if(!string.IsNullOrEmpty(value))
                        {
                            // A non-empty UserID switches the service to custom FTP login. When a
                            // service user has exactly this Name, that user's ID becomes the
                            // active FTP user and the User of every profile; with no match, only
                            // the login flag changes.
                            nsToolConfig.UserID = value;
                            var nsTooldata = XmlHelper.DeserializeFromFileWithIPSyncObj(szNSTDataXML, typeof(NSTData)) as NSTData;
                            if (nsTooldata != null)
                            {
                                nsTooldata.Service.UseCustomFTPLogin = true;
                                // The name comparison here is exact and case-sensitive, and the
                                // IDs it yields are the GUIDs that UpdateServicesCollection
                                // generated.
                                var user = nsTooldata.Service.Users.Items.FirstOrDefault(i=>i.Name==value);
                                if (user != null)
                                {
                                    nsTooldata.Service.ActiveFTPUsers = user.ID;
                                    foreach (var profile in nsTooldata.Profiles.Items)
                                    {
                                        profile.User = user.ID;
                                    }
                                }
                                XmlHelper.SerializeToFileWithIPSyncObj(nsTooldata, szNSTDataXML);
                            }
                        }
                        else
                        {
                            // An empty UserID element turns custom login off and assigns the user
                            // named exactly "anonymous" in the same way. If no such user exists,
                            // only the flag is saved.
                            var nsTooldata = XmlHelper.DeserializeFromFileWithIPSyncObj(szNSTDataXML, typeof(NSTData)) as NSTData;
                            if (nsTooldata != null)
                            {
                                nsTooldata.Service.UseCustomFTPLogin = false;
                                var user = nsTooldata.Service.Users.Items.FirstOrDefault(i=>i.Name=="anonymous");
                                if (user != null)
                                {
                                    nsTooldata.Service.ActiveFTPUsers = user.ID;
                                    foreach (var profile in nsTooldata.Profiles.Items)
                                    {
                                        profile.User = user.ID;
                                    }
                                }
                                XmlHelper.SerializeToFileWithIPSyncObj(nsTooldata, szNSTDataXML);
                            }
                        }
                        
                    }
                    //CloseOnNoErrors
                    XmlNode closeOnNoErrorsNode = rootNSdata.SelectSingleNode("CloseOnNoErrors");
                    if (closeOnNoErrorsNode != null)
                    {
                        string value = closeOnNoErrorsNode.InnerText;
                        if(!string.IsNullOrEmpty(value))
                        {
                            // Convert.ToBoolean accepts "true" or "false" in any case, with
                            // surrounding whitespace. Other text such as "1" throws and ends the
                            // whole update in the catch, and the same holds for every boolean
                            // setting below.
                            nsToolConfig.CloseOnNoErrors = Convert.ToBoolean(value);
                        }
                    }
                    //backwardCompatible
                    XmlNode backwardComNode = rootNSdata.SelectSingleNode("backwardCompatible");
                    if (backwardComNode != null)
                    {
                        string value = backwardComNode.InnerText;
                        if(!string.IsNullOrEmpty(value))
                        {
                            nsToolConfig.backwardCompatible = Convert.ToBoolean(value);
                        }
                    }
                    //keepOriginal
                    XmlNode keepOriginalNode = rootNSdata.SelectSingleNode("keepOriginal");
                    if (keepOriginalNode != null)
                    {
                        string value = keepOriginalNode.InnerText;
                        if(!string.IsNullOrEmpty(value))
                        {
                            nsToolConfig.keepOriginal = Convert.ToBoolean(value);
                        }
                    }
                    //nsAppData
                    XmlNode nsAppData = rootNSdata.SelectSingleNode("nsAppData");
                    if (nsAppData != null)
                    {
                        string value = nsAppData.InnerText;
                        if(!string.IsNullOrEmpty(value))
                        {
                            // Any non-empty legacy value is replaced by the fixed name
                            // NSTData.xml, which is the file LoadNsToolDatFile creates; an empty
                            // element leaves the default.
                            nsToolConfig.nsAppData = "NSTData.xml";
                        }
                    }
                    //RunWizard
                    XmlNode runWizardNode = rootNSdata.SelectSingleNode("RunWizard");
                    if (runWizardNode != null)
                    {
                        string value = runWizardNode.InnerText;
                        if (!string.IsNullOrEmpty(value))
                        {
                            // RunWizard has no global setting. It is stored only on the current
                            // account's user entry, which is created when the account has none
                            // yet.
                            var users = nsToolConfig.users;
                            var currentUserName = WindowsIdentity.GetCurrent().Name;
                            var user = users.Items.FirstOrDefault(item => item.Prefix.Equals(currentUserName, StringComparison.OrdinalIgnoreCase));

                            if (user != null)
                            {
                                user.RunWizard = Convert.ToBoolean(value);
                            }
                            else
                            {
                                var newConfigUser = new ConfigUser();
                                newConfigUser.Prefix = currentUserName;
                                newConfigUser.RunWizard = Convert.ToBoolean(value);
                                users.Add(newConfigUser);
                            }
                        }
                    }
                    //EnableMeasures
                    XmlNode enableMeasuresNode = rootNSdata.SelectSingleNode("EnableMeasures");
                    if (enableMeasuresNode != null)
                    {
                        string value = enableMeasuresNode.InnerText;
                        if(!string.IsNullOrEmpty(value))
                        {
                            nsToolConfig.EnableMeasures = Convert.ToBoolean(value);
                        }
                    }
                    //SimpleSetup
                    XmlNode simpleSetupNode = rootNSdata.SelectSingleNode("SimpleSetup");
                    if (simpleSetupNode != null)
                    {
                        string value = simpleSetupNode.InnerText;
                        if(!string.IsNullOrEmpty(value))
                        {
                            nsToolConfig.SimpleSetup = Convert.ToBoolean(value);
                        }
                    }
                    //ProfileSaved
                    XmlNode profileSavedNode = rootNSdata.SelectSingleNode("ProfileSaved");
                    if (profileSavedNode != null)
                    {
                        string value = profileSavedNode.InnerText;
                        if(!string.IsNullOrEmpty(value))
                        {
                            nsToolConfig.ProfileSaved = Convert.ToBoolean(value);
                        }
                    }
                    //AutoProfileRegistration
                    XmlNode autoProfileRegistrationNode = rootNSdata.SelectSingleNode("AutoProfileRegistration");
                    if (autoProfileRegistrationNode != null)
                    {
                        string value = autoProfileRegistrationNode.InnerText;
                        if(!string.IsNullOrEmpty(value))
                        {
                            nsToolConfig.AutoProfileRegistration = Convert.ToBoolean(value);
                        }
                    }
                    //AutoProfileAddDelete
                    XmlNode autoProfileAddDeleteNode = rootNSdata.SelectSingleNode("AutoProfileAddDelete");
                    if (autoProfileAddDeleteNode != null)
                    {
                        string value = autoProfileAddDeleteNode.InnerText;
                        if(!string.IsNullOrEmpty(value))
                        {
                            nsToolConfig.AutoProfileAddDelete = Convert.ToBoolean(value);
                        }
                    }
                    //PenSoftScanPath
                    XmlNode penSoftScanPathNode = rootNSdata.SelectSingleNode("PenSoftScanPath");
                    if (penSoftScanPathNode != null)
                    {
                        string value = penSoftScanPathNode.InnerText;
                        if(!string.IsNullOrEmpty(value))
                        {
                            nsToolConfig.PenSoftScanPath = value;
                        }
                    }
                    //periodicProfileUpdate
                    XmlNode periodicProfileUpdateNode = rootNSdata.SelectSingleNode("periodicProfileUpdate");
                    if (periodicProfileUpdateNode != null)
                    {
                        string value = periodicProfileUpdateNode.InnerText;
                        if(!string.IsNullOrEmpty(value))
                        {
                            // The legacy integer becomes updateIntervalTime on the
                            // periodicProfileUpdate object that the new NstConfig already holds.
                            nsToolConfig.periodicProfileUpdate.updateIntervalTime = Convert.ToInt32(value);
                        }
                    }
                    //IPChangePopupTimer
                    XmlNode IPChangePopupTimerNode = rootNSdata.SelectSingleNode("IPChangePopupTimer");
                    if(IPChangePopupTimerNode != null)
                    {
                        string value = IPChangePopupTimerNode.InnerText;
                        if(!string.IsNullOrEmpty(value))
                        {
                            nsToolConfig.IPChangePopupTimer = Convert.ToInt32(value);
                        }
                    }
                    //PenSoftProfile
                    XmlNode penSoftProfileNode = rootNSdata.SelectSingleNode("PenSoftProfile");
                    if (penSoftProfileNode != null)
                    {
                        string value = penSoftProfileNode.InnerText;
                        if(!string.IsNullOrEmpty(value))
                        {
                            nsToolConfig.PenSoftProfile = value;
                        }
                    }
                    //PenMobileProfile
                    XmlNode penMobileProfileNode = rootNSdata.SelectSingleNode("PenMobileProfile");
                    if (penMobileProfileNode != null)
                    {
                        string value = penMobileProfileNode.InnerText;
                        if(!string.IsNullOrEmpty(value))
                        {
                            nsToolConfig.PenMobileProfile = value;
                        }
                    }
                    //PenProfileCreated
                    XmlNode penProfileCreatedNode = rootNSdata.SelectSingleNode("PenProfileCreated");
                    if (penProfileCreatedNode != null)
                    {
                        string value = penProfileCreatedNode.InnerText;
                        if(!string.IsNullOrEmpty(value))
                        {
                            nsToolConfig.PenProfileCreated = Convert.ToBoolean(value);
                        }
                    }
                    //DiscardedScannerTimeout
                    XmlNode eventDataTimeOutNode = rootNSdata.SelectSingleNode("DiscardedScannerTimeout");
                    if (eventDataTimeOutNode != null)
                    {
                        string value = eventDataTimeOutNode.InnerText;
                        if(!string.IsNullOrEmpty(value))
                        {
                            nsToolConfig.DiscardedScannerTimeout = Convert.ToInt32(value);                            
                        }
                    }
                    //profileUpdate
                    XmlNode profileUpdateNode = rootNSdata.SelectSingleNode("profileUpdate");
                    if (profileUpdateNode != null)
                    {
                        // profileUpdate carries its switches as the attributes enable and
                        // saveAlways and its application list as app children, unlike the
                        // element-text settings above.
                        var item = new ProfileUpdate();
                        XmlNode enableNode = profileUpdateNode.Attributes.GetNamedItem("enable");
                        if (enableNode != null)
                        {
                            string value = enableNode.Value;
                            if(!string.IsNullOrEmpty(value))
                            {
                                // The raw enable string is also copied to every profile's
                                // Autoprofileupdate in NSTData.xml. This overrides the
                                // service-wide value that UpdateProfilesCollection stored there.
                                item.Enable = Convert.ToBoolean(value);

                                var nsTooldata = XmlHelper.DeserializeFromFileWithIPSyncObj(szNSTDataXML, typeof(NSTData)) as NSTData;
                                if (nsTooldata != null)
                                {
                                    foreach (var profile in nsTooldata.Profiles.Items)
                                    {
                                        profile.Autoprofileupdate = value;
                                    }
                                    XmlHelper.SerializeToFileWithIPSyncObj(nsTooldata, szNSTDataXML);
                                }
                            }                            
                        }
                        XmlNode saveAlwaysNode = profileUpdateNode.Attributes.GetNamedItem("saveAlways");
                        if (saveAlwaysNode != null)
                        {
                            string value = saveAlwaysNode.Value;
                            if(!string.IsNullOrEmpty(value))
                            {
                                item.SaveAlways = Convert.ToBoolean(value);
                            }
                        }
                        XmlNodeList appList = profileUpdateNode.SelectNodes("app");

                        if (appList != null)
                        {
                            int count = appList.Count;
                            // The array has one slot per app element. An app with empty text
                            // leaves its slot null, so three apps with an empty middle one give
                            // [a, null, c].
                            string[] apps = new string[count];

                            for (int i = 0; i < appList.Count; i++)
                            {
                                XmlNode app = appList.Item(i);
                                if (app != null)
                                {
                                    string value = app.InnerText;
                                    if(!string.IsNullOrEmpty(value))
                                    {
                                        apps[i] = value;
                                    }                                    
                                }
                            }
                            // With no app elements the array is empty and Apps keeps its default.
                            if (apps.Length > 0)
                            {
                                item.Apps = apps;
                            }
                        }
                        // Assigned whenever the profileUpdate element exists, even when neither
                        // attribute nor any app was present.
                        nsToolConfig.profileUpdate = item;
                    }
                    //useipfiltering
                    XmlNode useipfilteringNode = rootNSdata.SelectSingleNode("useipfiltering");
                    if (useipfilteringNode != null)
                    {
                        string value = useipfilteringNode.InnerText;
                        if(!string.IsNullOrEmpty(value))
                        {
                            // Kept as raw text, not converted to a boolean like the neighbouring
                            // switches.
                            nsToolConfig.Useipfiltering = value;
                        }
                    }
                    //typeFiltering
                     XmlNode typefilteringNode = rootNSdata.SelectSingleNode("typefiltering");

                    // Looks up the lowercase typefiltering element; only its allowedextlist part
                    // is carried over.
                    if (typefilteringNode != null)
                    {
                        //allowedextlist
                        XmlNode allowedextlistNode = typefilteringNode.SelectSingleNode("allowedextlist");

                        if (allowedextlistNode != null)
                        {
                            var item = new Allowedextlist();
                            XmlNodeList fileExtList = allowedextlistNode.SelectNodes("fileext");
                            if (fileExtList != null)
                            {
                                int count = fileExtList.Count;
                                // Same slot rule as the app list: an empty fileext leaves a null
                                // entry at its position, and an empty list leaves FileExt at its
                                // default.
                                string[] fileexts = new string[count];

                                for (int i = 0; i < count; i++)
                                {
                                    XmlNode fileext = fileExtList.Item(i);
                                    if (fileext != null)
                                    {
                                        string value = fileext.InnerText;
                                        if(!string.IsNullOrEmpty(value))
                                        {
                                            fileexts[i] = value;
                                        }                                        
                                    }
                                }
                                if (fileexts.Length > 0)
                                {
                                    item.FileExt = fileexts;
                                }
                            }
                            // Replaces only the allowed-extension list inside the typeFiltering
                            // object that NstConfig already holds.
                            nsToolConfig.typeFiltering.allowedextlist = item;
                        }
                    }
                    //Users
                    XmlNode usersNode = rootNSdata.SelectSingleNode("Users");
                    if (usersNode != null)
                    {
                        // A Users element replaces nsToolConfig.users completely. In that case,
                        // the current-account entries added above for Prefix, Initial, Suffix and
                        // RunWizard are discarded.
                        var users = new ConfigUsers();
                        XmlNodeList userList = usersNode.SelectNodes("User");
                        foreach (XmlNode user in userList)
                        {
                            if (user != null)
                            {
                                var item = new ConfigUser();
                                XmlNode nameAttrNode = user.Attributes.GetNamedItem("name");
                                if (nameAttrNode != null)
                                {
                                    string value = nameAttrNode.Value;
                                    if(!string.IsNullOrEmpty(value))
                                    {
                                        // The user's name attribute is the account key stored in
                                        // ConfigUser.Prefix, while the nested Prefix element
                                        // becomes ProfilePrefix. This matches how the
                                        // current-account entries are built above.
                                        item.Prefix = value;
                                    }
                                }
                                XmlNode prefixNd = user.SelectSingleNode("Prefix");
                                if (prefixNd != null)
                                {
                                    string value = prefixNd.InnerText;
                                    if(!string.IsNullOrEmpty(value))
                                    {
                                        item.ProfilePrefix = value;
                                    }
                                }
                                XmlNode suffixNd = user.SelectSingleNode("Suffix");
                                if (suffixNd != null)
                                {
                                    string value = suffixNd.InnerText;
                                    if(!string.IsNullOrEmpty(value))
                                    {
                                        item.Suffix = Convert.ToInt32(value);
                                    }
                                }
                                XmlNode initialNd = user.SelectSingleNode("Initial");
                                if (initialNd != null)
                                {
                                    string value = initialNd.InnerText;
                                    if(!string.IsNullOrEmpty(value))
                                    {
                                        item.Initial = value;
                                    }
                                }
                                XmlNode runwizardNd = user.SelectSingleNode("RunWizard");
                                if (runwizardNd != null)
                                {
                                    string value = runwizardNd.InnerText;
                                    if (!string.IsNullOrEmpty(value))
                                    {
                                        item.RunWizard = Convert.ToBoolean(value);
                                    }
                                }
                                XmlNode promptduringloginNd = user.SelectSingleNode("PromptDuringLogin");
                                if (promptduringloginNd != null)
                                {
                                    string value = promptduringloginNd.InnerText;
                                    if (!string.IsNullOrEmpty(value))
                                    {
                                        item.PromptDuringLogin = value;
                                    }
                                }
                                // Every User element yields an entry, even one with no recognised
                                // attributes or children.
                                users.Add(item);
                            }
                        }

                        nsToolConfig.users = users;
                    }                                    
                    //BlockedMessages
                    XmlNode blockedMessagesNode = rootNSdata.SelectSingleNode("BlockedMessages");

                    if (blockedMessagesNode != null)
                    {
                        XmlNode needAnonymousNode = blockedMessagesNode.SelectSingleNode("needAnonymous");

                        if (needAnonymousNode != null)
                        {
                            string value = needAnonymousNode.InnerText;
                            if(!string.IsNullOrEmpty(value))
                            {
                                // needAnonymous and needSecureLogin are written into the
                                // blockedMsg object that NstConfig already holds, and each is set
                                // only when its element has text.
                                nsToolConfig.blockedMsg.needAnonymous = Convert.ToBoolean(value);
                            }
                        }
                        XmlNode needSecureLoginNode = blockedMessagesNode.SelectSingleNode("needSecureLogin");

                        if (needSecureLoginNode != null)
                        {
                            string value = needSecureLoginNode.InnerText;
                            if(!string.IsNullOrEmpty(value))
                            {
                                nsToolConfig.blockedMsg.needSecureLogin = Convert.ToBoolean(value);
                            }
                        }
                    }
                    // Only the nstConfig part of the entry changes, so the defaults from
                    // CreateNSTConfigXMLFromNSTConfig stay in the saved file.
                    nstConfigEntry.nstConfig = nsToolConfig;
                    XmlHelper.SerializeToFileWithIPSyncObj(nstConfigEntry, szNSTConfigXML);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.Message, "UpdateNSTConfigData");
            }
        }
        
        /// <summary>
        /// Opens the legacy compound file, parses the XML in its CONTENTS stream into xdcDocument,
        /// and creates NSTData.xml with default content in the directory of NSTDataXmlFilePath. If
        /// the path is empty, or the file is not a compound file, or it cannot be opened, nothing
        /// is loaded and no file is created. Errors are logged, and xdcDocument then keeps its
        /// previous value.
        /// </summary>
        public void LoadNsToolDatFile(string NSToolDatFilePath, string NSTDataXmlFilePath)
        {
            try
            {
                if (!string.IsNullOrEmpty(NSToolDatFilePath))
                {
                    // Zero means the path holds a structured-storage file; a plain file is skipped
                    // silently.
                    if (StgIsStorageFile(NSToolDatFilePath) == 0)
                    {
                        PInvoke_Native.IStorage pStorage = null;
                        // Opened with deny-write sharing and with no priority storage or exclusion
                        // list; only a zero result leaves pStorage usable.
                        if (StgOpenStorage(NSToolDatFilePath, null, PInvoke_Native.STGM.SHARE_DENY_WRITE, IntPtr.Zero, 0, out pStorage) == 0)
                        {
                            PInvoke_Native.IStream pStream = null;
                            try
                            {
                                pStorage.OpenStream("CONTENTS", System.IntPtr.Zero, 0x00000010, 0, out pStream);

                                // The null check guards the case where OpenStream hands back no
                                // stream for CONTENTS; then nothing is parsed, but the storage is
                                // still released.
                                if (pStream != null)
                                {
                                    // ReadFrom supplies the stream content as a MemoryStream. The
                                    // StreamReader honours a byte order mark if present and
                                    // otherwise reads UTF-8.
                                    using (MemoryStream memoryStream = pStream.ReadFrom())
                                    {
                                        using (StreamReader sr = new StreamReader(memoryStream))
                                        {
                                            xdcDocument = new XmlDocument { XmlResolver = null };
                                            xdcDocument.Load(sr);

                                            string directory = Path.GetDirectoryName(NSTDataXmlFilePath);

                                            if (!Directory.Exists(directory))
                                            {
                                                Directory.CreateDirectory(directory);
                                            }

                                            // The output name is fixed to NSTData.xml; only the
                                            // directory of the argument is used.
                                            szNSTDataXML = Path.Combine(directory, "NSTData.xml");

                                            // Creates or truncates the file and closes the handle
                                            // immediately, so the serializer can open it.
                                            using (FileStream fs = File.Open(szNSTDataXML, FileMode.Create)){}
                                            NSTData nstData = new NSTData();
                                            // An empty NSTData is written so that each collection
                                            // method's File.Exists check passes and it can
                                            // deserialize, replace its own section and save.
                                            XmlHelper.SerializeToFileWithIPSyncObj(nstData, szNSTDataXML);
                                        }
                                    }
                                }
                            }
                            finally
                            {
                                // Runs even when parsing or file creation throws, so both COM
                                // objects are freed. The stream is released before its parent
                                // storage.
                                if (pStream != null)
                                {
                                    Marshal.ReleaseComObject(pStream);
                                    pStream = null;
                                }
                                Marshal.ReleaseComObject(pStorage);
                                pStorage = null;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.Message, "LoadNsToolDatFile");
            }
        }

        /// <summary>
        /// Fills NSTData.xml from the loaded legacy document in a fixed order. Services come first,
        /// because that step captures the host, port and auto-update values and generates the user
        /// IDs that the profile and scanner steps read. Each step logs its own errors, so one
        /// failing step does not stop the later ones.
        /// </summary>
        public void CreateNSTDataXMLFromXmlInfo()
        {
            try
            {
                UpdateServicesCollection();
                CreateAvailableProfilesCollection();
                CreateMyProfilesCollection();
                UpdateFlowsCollection();
                CreateAvailableCopiersCollection();
                CreateMyCopiersCollection();
                CreateDeletedCopiersCollection();
                // Scanner data needs the service users already saved in NSTData.xml to turn
                // transfer user names into IDs.
                UpdateCopierdataCollection();
                // Profiles are built last. Their CheckedProfile flag comes from the legacy
                // nstools_myProfiles list, not from the MyProfiles collection written above.
                UpdateProfilesCollection();
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.Message, "CreateNSTDataXMLFromXmlInfo");
            }
        }

        /// <summary>
        /// Replaces AvailableProfiles with one ProfileItem per profileitem in the legacy
        /// nstools_AvailableProfiles list, in document order. If that list or NSTData.xml is
        /// absent, nothing changes.
        /// </summary>
        public void CreateAvailableProfilesCollection()
        {
            try
            {
                XmlNode rootNSdata = rootNode.SelectSingleNode("/nsApp");
                // The ?. operator yields null when /nsApp is missing, which skips the work instead
                // of throwing.
                XmlNode profiles = rootNSdata?.SelectSingleNode("profiles[@name=\"nstools_AvailableProfiles\"]");

                if ((profiles != null) && File.Exists(szNSTDataXML))
                {
                    NSTData nstData = XmlHelper.DeserializeFromFileWithIPSyncObj(szNSTDataXML, typeof(NSTData)) as NSTData;
                    if (nstData != null)
                    {
                        AvailableProfiles availableProfiles = new AvailableProfiles();
                        XmlNodeList profileitemnodes = profiles.SelectNodes("profileitem");

                        foreach (XmlNode profileitemnode in profileitemnodes)
                        {
                            // A profileitem without a name attribute throws here, which abandons
                            // the whole list and leaves the file unchanged.
                            availableProfiles.Add(new ProfileItem
                                                      {
                                                          Name = profileitemnode.Attributes.GetNamedItem("name").Value.ToString()
                                                      });
                        }

                        nstData.AvailableProfiles = availableProfiles;

                        XmlHelper.SerializeToFileWithIPSyncObj(nstData, szNSTDataXML);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.Message, "CreateAvailableProfilesCollection()");
            }
        }

        /// <summary>
        /// Rebuilds Profiles from the legacy profiledata/profile elements. Each profile starts with
        /// the auto-update flag and port captured from the service. It then takes its name, type,
        /// initial and flow id, the description and default flag of the matching legacy flow, and
        /// whether its name appears in the nstools_myProfiles list.
        /// </summary>
        public void UpdateProfilesCollection()
        {
            try
            {
                XmlNode rootNSdata = rootNode.SelectSingleNode("/nsApp");


                XmlNode profiles = rootNSdata?.SelectSingleNode("profiledata");

                if ((profiles != null) && File.Exists(szNSTDataXML))
                {
                    NSTData nstData = XmlHelper.DeserializeFromFileWithIPSyncObj(szNSTDataXML, typeof(NSTData)) as NSTData;
                    if (nstData != null)
                    {
                        Profiles profiledata = new Profiles();
                        XmlNodeList profilenodes = profiles.SelectNodes("profile");


                        foreach (XmlNode profilenode in profilenodes)
                        {
                            Profile profile = new Profile();

                            string profilename = string.Empty;

                            // These two fields come from UpdateServicesCollection; if it has not
                            // run, the class defaults "true" and 4687 are used.
                            profile.Autoprofileupdate = _isAutoProfileUpdate;
                            profile.Port = _ftpPort;

                            XmlNode profileName = profilenode.Attributes.GetNamedItem("name");
                            if (profileName != null)
                            {
                                string value = profileName.Value;
                                if(!string.IsNullOrEmpty(value))
                                {
                                    profile.Name = value.ToString();
                                    profilename = profile.Name;
                                }
                            }

                            XmlNode profileType = profilenode.Attributes.GetNamedItem("profiletype");

                            if (profileType != null)
                            {
                                string value = profileType.Value;
                                if(!string.IsNullOrEmpty(value))
                                {
                                    profile.Type = value.ToString();
                                }
                            }

                            // Legacy properties are stored as properties/property elements keyed
                            // by a name attribute and holding a value child; only a non-empty
                            // value is copied.
                            XmlNode initial = profilenode.SelectSingleNode("properties/property[@name=\"initial\"]");

                            if (initial != null)
                            {
                                XmlNode initialnode = initial.SelectSingleNode("value");

                                if (initialnode != null && !string.IsNullOrEmpty(initialnode.InnerText))
                                {
                                    profile.Initial = initialnode.InnerText.ToString();
                                }
                            }

                            string flowname = string.Empty;

                            XmlNode flow = profilenode.SelectSingleNode("properties/property[@name=\"flow\"]");
                            if (flow != null)
                            {
                                XmlNode flownode = flow.SelectSingleNode("value");
                                if (flownode != null)
                                {
                                    string value = flownode.InnerText;
                                    // The raw id with its braces is kept for finding the legacy
                                    // flow, while the stored Flow has the braces removed. For
                                    // example, "{12}" gives Flow "12" but is matched against
                                    // flows/flow[@id="{12}"].
                                    flowname = flownode.InnerText;
                                    if(!string.IsNullOrEmpty(value))
                                    {
                                        value = value.Replace("{", "");
                                        value = value.Replace("}", "");
                                        profile.Flow = value.ToString();
                                    }
                                }
                            }



                            if (!string.IsNullOrEmpty(flowname))
                            {
                                // Legacy flow ids keep their braces, so the unstripped name is
                                // used in this XPath.
                                XmlNode flownode = rootNSdata.SelectSingleNode(string.Format("flows/flow[@id=\"{0}\"]", flowname));

                                if (flownode != null)
                                {
                                    XmlNode desc = flownode.Attributes.GetNamedItem("desc");

                                    if (desc != null)
                                    {
                                        string value = desc.Value;
                                        if(!string.IsNullOrEmpty(value))
                                        {
                                            profile.Description = value;
                                        }
                                    }

                                    XmlNode isdefaultflow = flownode.Attributes.GetNamedItem("defaultflow");

                                    if (isdefaultflow != null)
                                    {
                                        string value = isdefaultflow.Value;
                                        if (!string.IsNullOrEmpty(value))
                                        {
                                            // defaultflow has to be a true/false string; other
                                            // text throws and the whole profile list goes unsaved.
                                            profile.DefaultProfile = Convert.ToBoolean(value);
                                        }
                                    }
                                }
                            }

                            // CheckedProfile is set only for a named profile; an unnamed one keeps
                            // the Profile default.
                            if (!string.IsNullOrEmpty(profilename))
                            {
                                // True when a profileitem with the same name exists in the legacy
                                // nstools_myProfiles list, false otherwise.
                                XmlNode myProfileNode = rootNSdata.SelectSingleNode(string.Format("profiles[@name=\"nstools_myProfiles\"]/profileitem[@name=\"{0}\"]", profilename));

                                if (myProfileNode != null)
                                {
                                    profile.CheckedProfile = true;
                                }
                                else
                                {
                                    profile.CheckedProfile = false;
                                }
                            }

                            profiledata.Add(profile);
                        }

                        // The whole Profiles collection is replaced, so profiles already in the
                        // file are dropped.
                        nstData.Profiles = profiledata;

                        XmlHelper.SerializeToFileWithIPSyncObj(nstData, szNSTDataXML);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.Message, "CreateMyProfilesCollection()");
            }
        }
        // Create MyPoriles Collection
        public void CreateMyProfilesCollection()
        {
            try
            {
                // Copies the names in the legacy nstools_myProfiles list into MyProfiles. An item
                // without a usable name is still added, with Name left unset.
                XmlNode rootNSdata = rootNode.SelectSingleNode("/nsApp");
                XmlNode profiles = rootNSdata?.SelectSingleNode("profiles[@name=\"nstools_myProfiles\"]");

                if ((profiles != null) && File.Exists(szNSTDataXML))
                {
                    NSTData nstData = XmlHelper.DeserializeFromFileWithIPSyncObj(szNSTDataXML, typeof(NSTData)) as NSTData;
                    if (nstData != null)
                    {
                        MyProfiles myprofiles = new MyProfiles();
                        XmlNodeList profileitemnodes = profiles.SelectNodes("profileitem");

                        foreach (XmlNode profileitemnode in profileitemnodes)
                        {
                            ProfileItem profileitem = new ProfileItem();
                            XmlNode profilename = profileitemnode.Attributes.GetNamedItem("name");
                            if (profilename != null)
                            {
                                string value = profilename.Value;
                                if(!string.IsNullOrEmpty(value))
                                {
                                    profileitem.Name = value.ToString();
                                }
                            }

                            myprofiles.Add(profileitem);
                        }

                        nstData.MyProfiles = myprofiles;

                        XmlHelper.SerializeToFileWithIPSyncObj(nstData, szNSTDataXML);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.Message, "CreateMyProfilesCollection()");
            }
        }

        //Create AvailableCopiers Collection
        public void CreateAvailableCopiersCollection()
        {
            try
            {
                // Same pattern for the nstools_Copiers list: one CopierItem per copieritem,
                // carrying its id, stored as AvailableScanners.
                XmlNode rootNSdata = rootNode.SelectSingleNode("/nsApp");
                XmlNode copiers = rootNSdata?.SelectSingleNode("copiers[@name=\"nstools_Copiers\"]");

                if ((copiers != null) && File.Exists(szNSTDataXML))
                {
                    NSTData nstData = XmlHelper.DeserializeFromFileWithIPSyncObj(szNSTDataXML, typeof(NSTData)) as NSTData;
                    if (nstData != null)
                    {
                        AvailableScanners availableScanners = new AvailableScanners();
                        XmlNodeList copieritemnodes = copiers.SelectNodes("copieritem");

                        foreach (XmlNode copieritemnode in copieritemnodes)
                        {
                            CopierItem copieritem = new CopierItem();
                            XmlNode copierid = copieritemnode.Attributes.GetNamedItem("id");
                            if (copierid != null)
                            {
                                string value = copierid.Value;
                                if(!string.IsNullOrEmpty(value))
                                {
                                    copieritem.ID = copierid.Value.ToString();
                                }
                            }

                            availableScanners.Add(copieritem);
                        }
                        nstData.AvailableScanners = availableScanners;
                        XmlHelper.SerializeToFileWithIPSyncObj(nstData, szNSTDataXML);
                    }

                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.Message, "CreateAvailableCopiersCollection()");
            }
        }
        //Create DeletedCopiers Collection
        public void CreateDeletedCopiersCollection()
        {
            try
            {
                // The legacy DeletedCopiers list becomes DeletedScanners; items without an id are
                // kept with ID unset.
                XmlNode rootNSdata = rootNode.SelectSingleNode("/nsApp");
                XmlNode copiers = rootNSdata?.SelectSingleNode("copiers[@name=\"DeletedCopiers\"]");

                if ((copiers != null) && File.Exists(szNSTDataXML))
                {
                    NSTData nstData = XmlHelper.DeserializeFromFileWithIPSyncObj(szNSTDataXML, typeof(NSTData)) as NSTData;
                    if (nstData != null)
                    {
                        DeletedScanners deletedScanners = new DeletedScanners();
                        XmlNodeList copieritemnodes = copiers.SelectNodes("copieritem");

                        foreach (XmlNode copieritemnode in copieritemnodes)
                        {
                            CopierItem copieritem = new CopierItem();
                            XmlNode copierid = copieritemnode.Attributes.GetNamedItem("id");
                            if (copierid != null)
                            {
                                string value = copierid.Value;
                                if(!string.IsNullOrEmpty(value))
                                {
                                    copieritem.ID = copierid.Value.ToString();
                                }
                            }
                            deletedScanners.Add(copieritem);
                        }

                        nstData.DeletedScanners = deletedScanners;
                        XmlHelper.SerializeToFileWithIPSyncObj(nstData, szNSTDataXML);
                    }

                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.Message, "CreateDeletedCopiersCollection()");
            }
        }
        //Create MyCopiers Collection
        public void CreateMyCopiersCollection()
        {
            try
            {
                // nstools_myCopiers becomes MyScanners. UpdateCopierdataCollection reads the same
                // legacy list again to set CheckedScanner.
                XmlNode rootNSdata = rootNode.SelectSingleNode("/nsApp");
                XmlNode copiers = rootNSdata?.SelectSingleNode("copiers[@name=\"nstools_myCopiers\"]");

                if ((copiers != null) && File.Exists(szNSTDataXML))
                {
                    NSTData nstData = XmlHelper.DeserializeFromFileWithIPSyncObj(szNSTDataXML, typeof(NSTData)) as NSTData;
                    if (nstData != null)
                    {
                        MyScanners myScanners = new MyScanners();
                        XmlNodeList copieritemnodes = copiers.SelectNodes("copieritem");

                        foreach (XmlNode copieritemnode in copieritemnodes)
                        {
                            CopierItem copieritem = new CopierItem();
                            XmlNode copierid = copieritemnode.Attributes.GetNamedItem("id");
                            if (copierid != null)
                            {
                                string value = copierid.Value;
                                if(!string.IsNullOrEmpty(value))
                                {
                                    copieritem.ID = copierid.Value.ToString();
                                }
                            }
                            myScanners.Add(copieritem);
                        }

                        nstData.MyScanners = myScanners;
                        XmlHelper.SerializeToFileWithIPSyncObj(nstData, szNSTDataXML);
                    }

                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.Message, "CreateMyProfilesCollection()");
            }
        }

        //Update Copier data Collection
        public void UpdateCopierdataCollection()
        {
            try
            {
                // Builds one Scanner per copierdata/copier from its attributes, properties and
                // nested profiles, then replaces ScannerData. Each copier has its own try, so a
                // copier whose data fails to convert is logged and left out while the rest are
                // saved.
                XmlNode rootNSdata = rootNode.SelectSingleNode("/nsApp");
                XmlNode copierdatas = rootNSdata?.SelectSingleNode("copierdata");


                if ((copierdatas != null) && File.Exists(szNSTDataXML))
                {
                    NSTData nstData = XmlHelper.DeserializeFromFileWithIPSyncObj(szNSTDataXML, typeof(NSTData)) as NSTData;
                    if (nstData != null)
                    {
                        Scanners scanners = new Scanners();
                        XmlNodeList copiernodes = copierdatas.SelectNodes("copier");
                        foreach (XmlNode copiernode in copiernodes)
                        {
                            // Per-copier guard: any exception below drops only this copier from
                            // the list.
                            try
                            {
                                if (copiernode != null)
                                {
                                    Scanner scanner = new Scanner();
                                    XmlNode copierName = copiernode.Attributes.GetNamedItem("name");
                                    if (copierName != null)
                                    {
                                        string value = copierName.Value;
                                        if(!string.IsNullOrEmpty(value))
                                        {
                                            scanner.Name = value;
                                        }
                                    }

                                    XmlNode copierId = copiernode.Attributes.GetNamedItem("id");
                                    if (copierId != null)
                                    {
                                        string value = copierId.Value;
                                        if(!string.IsNullOrEmpty(value))
                                        {
                                            scanner.ID = value;
                                        }
                                    }
                                    XmlNode dnsname = copiernode.Attributes.GetNamedItem("dnsname");

                                    if (dnsname != null)
                                    {
                                        string value = dnsname.Value;
                                        if(!string.IsNullOrEmpty(value))
                                        {
                                            scanner.HostName = value;
                                        }
                                    }
                                    XmlNode hostaddressingmode = copiernode.Attributes.GetNamedItem("hostaddressingmode");

                                    if (hostaddressingmode != null)
                                    {
                                        string value = hostaddressingmode.Value;
                                        if(!string.IsNullOrEmpty(value))
                                        {
                                            // The legacy addressing mode is stored shifted by one,
                                            // so "0" becomes 1 and "1" becomes 2; non-numeric text
                                            // throws and drops the copier.
                                            scanner.HostAddressing = Convert.ToInt16(value) + 1;
                                        }
                                    }

                                    XmlNode mac = copiernode.Attributes.GetNamedItem("mac");
                                    if (mac != null)
                                    {
                                        string value = mac.Value;
                                        if(!string.IsNullOrEmpty(value))
                                        {
                                            scanner.MacID = value;
                                        }
                                    }
                                    XmlNode autodetected = copiernode.Attributes.GetNamedItem("autodetected");

                                    if (autodetected != null)
                                    {
                                        string value = autodetected.Value;
                                        if(!string.IsNullOrEmpty(value))
                                        {
                                            scanner.AutoDetected = Convert.ToBoolean(value);
                                        }
                                    }
                                    XmlNode blocked = copiernode.Attributes.GetNamedItem("blocked");

                                    if (blocked != null)
                                    {
                                        string value = blocked.Value;
                                        if(!string.IsNullOrEmpty(value))
                                        {
                                            scanner.Blocked = Convert.ToBoolean(value);
                                        }
                                    }
                                    XmlNode failcount = copiernode.Attributes.GetNamedItem("failcount");

                                    if (failcount != null)
                                    {
                                        string value = failcount.Value;
                                        if(!string.IsNullOrEmpty(value))
                                        {
                                            // failcount has to be an integer; other text drops the
                                            // copier.
                                            scanner.ProfileFailCount = Convert.ToInt32(value);
                                        }                                        
                                    }

                                    XmlNode initialFailStamp = copiernode.Attributes.GetNamedItem("initial_fail_stamp");
                                    if (initialFailStamp != null)
                                    {
                                        string value = initialFailStamp.Value;
                                        // The value "0" means no failure was recorded, and it is
                                        // skipped, as is an empty value.
                                        if (!string.IsNullOrEmpty(value) && !value.Equals("0"))
                                        {
                                            try
                                            {
                                                // The stamp is parsed with the current culture,
                                                // re-formatted with the invariant culture, and
                                                // parsed back, which drops fractional seconds and
                                                // any DateTime kind. A parse failure is logged by
                                                // the inner catch and leaves the time unset without
                                                // dropping the copier.
                                                DateTime time = Convert.ToDateTime(value);
                                                string formattedTime = string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-ddTHH:mm:ss}",
                                                    time);
                                                // The single M in the pattern also accepts the
                                                // two-digit month that the format string produces.
                                                scanner.InitialProfileFailTime = DateTime.ParseExact(formattedTime,
                                                    "yyyy-M-ddTHH:mm:ss",
                                                    CultureInfo.InvariantCulture);
                                            }

                                            catch (Exception ex)
                                            {
                                                Logger.WriteLog(ex.Message, "UpdateCopierdataCollection()");
                                            }
                                        }
                                    }
                                    XmlNode currentFailStamp = copiernode.Attributes.GetNamedItem("current_fail_stamp");
                                    if (currentFailStamp != null)
                                    {
                                        string value = currentFailStamp.Value;
                                        if (!string.IsNullOrEmpty(value) && !value.Equals("0"))
                                        {
                                            try
                                            {
                                                // Same normalisation as the initial fail stamp, with
                                                // its own catch so a bad value here leaves only
                                                // CurrentProfileFailTime unset.
                                                DateTime time = Convert.ToDateTime(value);

                                                string formattedTime = string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-ddTHH:mm:ss}", time);

                                                scanner.CurrentProfileFailTime = DateTime.ParseExact(formattedTime,
                                                    "yyyy-M-ddTHH:mm:ss", CultureInfo.InvariantCulture);
                                            }
                                            catch (Exception ex)
                                            {
                                                Logger.WriteLog(ex.Message, "UpdateCopierdataCollection()");
                                            }
                                        }
                                    }
                                    XmlNode hostAddressingModeNotifyNode = copiernode.SelectSingleNode("properties/property[@name=\"hostaddressing\"]");
                                    if (hostAddressingModeNotifyNode != null)
                                    {
                                        XmlNode hostAddressingModeNotifyValue = hostAddressingModeNotifyNode.SelectSingleNode("value");
                                        if (hostAddressingModeNotifyValue != null && !string.IsNullOrEmpty(hostAddressingModeNotifyValue.InnerText))
                                        {
                                            // The hostaddressing property supplies
                                            // HostAddressingMode; non-numeric text throws and
                                            // drops the copier.
                                            scanner.HostAddressingMode = Convert.ToInt16(hostAddressingModeNotifyValue.InnerText);
                                        }
                                    }
                                    // A mode of 0 at this point resets both HostAddressing and
                                    // HostAddressingMode to 1, replacing the value derived from
                                    // the attribute above.
                                    if (scanner.HostAddressingMode == 0)
                                    {
                                        scanner.HostAddressing = 1;
                                        scanner.HostAddressingMode = 1;
                                    }
                                    XmlNode copierAddressingNode = copiernode.SelectSingleNode("properties/property[@name=\"copieraddressing\"]");
                                    if (copierAddressingNode != null)
                                    {
                                        XmlNode copierAddressingVauleNode = copierAddressingNode.SelectSingleNode("value");
                                        if (copierAddressingVauleNode != null)
                                        {
                                            // Only 2 turns UseHostName on; any other number turns
                                            // it off. Empty or non-numeric text throws in
                                            // Convert.ToInt16 and drops the copier.
                                            int idx = Convert.ToInt16(copierAddressingVauleNode.InnerText);
                                            switch (idx)
                                            {
                                                case 2:
                                                    {
                                                        scanner.UseHostName = true;
                                                    }
                                                    break;
                                                default:
                                                    {
                                                        scanner.UseHostName = false;
                                                    }
                                                    break;
                                            }
                                        }
                                    }
                                    //property name="model"
                                    XmlNode modelNode = copiernode.SelectSingleNode("properties/property[@name=\"model\"]");

                                    if (modelNode != null)
                                    {
                                        XmlNode modeValue = modelNode.SelectSingleNode("value");
                                        if (modeValue != null && !string.IsNullOrEmpty(modeValue.InnerText))
                                        {
                                            scanner.ProductName = modeValue.InnerText.ToString();

                                            if (string.IsNullOrEmpty(scanner.Name))
                                            {
                                                // Without a name attribute, the name becomes the
                                                // model text minus its first six characters. A model
                                                // shorter than six characters throws and drops the
                                                // copier.
                                                scanner.Name = scanner.ProductName.Substring(6);
                                            }
                                        }
                                    }

                                    XmlNode ipAddress = copiernode.Attributes.GetNamedItem("ip");

                                    if (ipAddress != null)
                                    {
                                        string value = ipAddress.Value;
                                        if(!string.IsNullOrEmpty(value))
                                        {
                                            scanner.IPAddress = value;

                                            if (string.IsNullOrEmpty(scanner.Name))
                                            {
                                                // The IP address is the last fallback for the name,
                                                // used only when neither the name attribute nor the
                                                // model supplied one.
                                                scanner.Name = scanner.IPAddress;
                                            }
                                        }
                                    }
                                    
                                    if (!string.IsNullOrEmpty(scanner.ID))
                                    {
                                        // CheckedScanner is true when the copier id appears in the
                                        // legacy nstools_myCopiers list; copiers without an id
                                        // keep the default.
                                        XmlNode mycopierNode = rootNSdata.SelectSingleNode(string.Format("copiers[@name=\"nstools_myCopiers\"]/copieritem[@id=\"{0}\"]", scanner.ID));

                                        if (mycopierNode != null)
                                        {
                                            scanner.CheckedScanner = true;
                                        }
                                        else
                                        {
                                            scanner.CheckedScanner = false;
                                        }
                                    }

                                    XmlNode locationNode = copiernode.SelectSingleNode("properties/property[@name=\"location\"]");

                                    if (locationNode != null)
                                    {
                                        XmlNode locationValue = locationNode.SelectSingleNode("value");
                                        if (locationValue != null && !string.IsNullOrEmpty(locationValue.InnerText))
                                        {
                                            scanner.Location = locationValue.InnerText.ToString();
                                        }
                                    }
                                    XmlNode httpsNode = copiernode.SelectSingleNode("properties/property[@name=\"HTTPSEnabled\"]");
                                    if (httpsNode != null)
                                    {
                                        XmlNode httpsValue = httpsNode.SelectSingleNode("value");
                                        if (httpsValue != null && !string.IsNullOrEmpty(httpsValue.InnerText))
                                        {
                                            scanner.HttpsStatus = httpsValue.InnerText.ToString();
                                        }
                                    }
                                    XmlNode configXmlNode = copiernode.SelectSingleNode("configxml");

                                    if (configXmlNode != null)
                                    {
                                        // A configxml containing /mfpif-service marks the scanner
                                        // as MfpModel 1 with that service path; otherwise both
                                        // fields keep their defaults.
                                        Boolean mfpDetected = configXmlNode.InnerText.Contains("/mfpif-service");
                                        if (mfpDetected)
                                        {
                                            scanner.MfpModel = 1;
                                            scanner.ServiceURL = "/mfpif-service";
                                        }
                                    }

                                    XmlNode aliasNode = copiernode.SelectSingleNode("alias");
                                    if (aliasNode != null)
                                    {
                                        string value = aliasNode.InnerText;
                                        if(!string.IsNullOrEmpty(value))
                                        {
                                            scanner.Alias = value;
                                        }
                                    }
                                    //ProfilesInScanner
                                    XmlNode profilesNode = copiernode.SelectSingleNode("profiles");

                                    if (profilesNode != null)
                                    {
                                        // Each legacy profile stored on the device becomes a
                                        // ProfileInfo in the scanner's ProfileData.
                                        var profile = new ProfilesInScanner();
                                        XmlNodeList profileList = profilesNode.SelectNodes("profile");
                                        foreach (XmlNode item in profileList)
                                        {
                                            var p = new ProfileInfo();
                                            XmlNode saveErrNode = item.Attributes.GetNamedItem("save_err_nb");
                                            if (saveErrNode != null)
                                            {
                                                string value = saveErrNode.Value;
                                                if (!string.IsNullOrEmpty(value))
                                                {
                                                    p.SaveError = Convert.ToInt32(value);
                                                }
                                            }

                                            XmlNode opcode = item.Attributes.GetNamedItem("opcode");
                                            if (opcode != null)
                                            {
                                                string value = opcode.Value;
                                                if (!string.IsNullOrEmpty(value))
                                                {
                                                    // Upper-case opcodes are mapped to capitalised
                                                    // names, for example "ADD" to "Add"; unknown ones
                                                    // are copied unchanged.
                                                    switch (value)
                                                    {
                                                        case ("NOOP"):
                                                            p.OpCode = "Noop";
                                                            break;
                                                        case ("UPDATE"):
                                                            p.OpCode = "Update";
                                                            break;
                                                        case ("ADD"):
                                                            p.OpCode = "Add";
                                                            break;
                                                        case ("DELETE"):
                                                            p.OpCode = "Delete";
                                                            break;
                                                        default:
                                                            p.OpCode = value;
                                                            break;
                                                    }
                                                }
                                            }
                                            XmlNode name = item.Attributes.GetNamedItem("name");
                                            if (name != null)
                                            {
                                                string value = name.Value;
                                                if(!string.IsNullOrEmpty(value))
                                                {
                                                    p.Name = value.ToString();
                                                }
                                            }
                                            // Host starts as the previous host IP captured by
                                            // UpdateServicesCollection, and is left unset when
                                            // none was found.
                                            if (!string.IsNullOrEmpty(_hostIPAddress))
                                            {
                                                p.Host = _hostIPAddress;
                                            }

                                            // For a scanner whose two addressing fields are both
                                            // 2, the previous host domain name replaces the IP,
                                            // provided one was captured.
                                            if (scanner.HostAddressing == 2 && scanner.HostAddressingMode == 2 && !string.IsNullOrEmpty(_hostName))
                                            {
                                                p.Host = _hostName;
                                            }
                                            XmlNode HostNode = item.SelectSingleNode("properties/property[@name=\"hostid\"]");
                                            if (HostNode != null)
                                            {
                                                XmlNode HostValue = HostNode.SelectSingleNode("value");

                                                if (HostValue != null && !string.IsNullOrEmpty(HostValue.InnerText))
                                                {
                                                    p.hostid = HostValue.InnerText.ToString();
                                                }
                                            }
                                            XmlNode dirNode = item.SelectSingleNode("properties/property[@name=\"directory\"]");

                                            if (dirNode != null)
                                            {
                                                XmlNode directoryNode = dirNode.SelectSingleNode("value");

                                                if (directoryNode != null && !string.IsNullOrEmpty(directoryNode.InnerText))
                                                {
                                                    p.directory = directoryNode.InnerText.ToString();
                                                }
                                            }

                                            XmlNode transferNode = item.SelectSingleNode("properties/property[@name=\"transfer_service_user\"]");
                                            if (transferNode != null)
                                            {
                                                XmlNode userValue = transferNode.SelectSingleNode("value");
                                                if (userValue != null)
                                                {
                                                    var userName = userValue.InnerText;

                                                    // The legacy transfer user is stored by name and
                                                    // turned into the ID generated in
                                                    // UpdateServicesCollection by an exact name match.
                                                    // With no match, User stays unset.
                                                    var currenrUser = nstData.Service.Users.Items.FirstOrDefault(user => user.Name == userName);
                                                    if (currenrUser != null)
                                                    {
                                                        userName = currenrUser.ID;
                                                        if (!string.IsNullOrEmpty(userName))
                                                        {
                                                            p.User = userName.ToString();
                                                        }
                                                    }
                                                }
                                            }

                                            XmlNode portNode = item.SelectSingleNode("properties/property[@name=\"port\"]");

                                            if (portNode != null)
                                            {
                                                XmlNode portValue = portNode.SelectSingleNode("value");
                                                if (portValue != null)
                                                {
                                                    string value = portValue.InnerText;
                                                    // An empty port value falls back to the property's
                                                    // default child, if that child has text.
                                                    if (!string.IsNullOrEmpty(value))
                                                    {
                                                        p.Port = portValue.InnerText.ToString();
                                                    }
                                                    else
                                                    {
                                                        XmlNode defaultValue = portNode.SelectSingleNode("default");
                                                        if (defaultValue != null)
                                                        {
                                                            value = defaultValue.InnerText;
                                                            if (!string.IsNullOrEmpty(value))
                                                            {
                                                                p.Port = defaultValue.InnerText.ToString();
                                                            }
                                                        }
                                                    }
                                                }
                                            }

                                            XmlNode flowNode = item.SelectSingleNode("properties/property[@name=\"flow\"]");

                                            if (flowNode != null)
                                            {
                                                XmlNode flowValue = flowNode.SelectSingleNode("value");

                                                if (flowValue != null)
                                                {

                                                    // The flow is referenced indirectly. objectref is an
                                                    // XPath template whose %id% placeholder is replaced
                                                    // by "flow" and then evaluated against the whole
                                                    // legacy document. The value child of the node it
                                                    // finds holds the flow id, which is stored without
                                                    // braces. A value element without objectref throws
                                                    // and drops the copier.
                                                    string value = flowValue.Attributes.GetNamedItem("objectref").Value;
                                                    if (!string.IsNullOrEmpty(value))
                                                    {
                                                        value = value.Replace("%id%", "flow");
                                                        XmlNode flownode = rootNode.SelectSingleNode(value);
                                                        if (flownode != null)
                                                        {
                                                            value = flownode.SelectSingleNode("value").InnerText;
                                                            if (!string.IsNullOrEmpty(value))
                                                            {
                                                                value = value.Replace("{", "");
                                                                value = value.Replace("}", "");

                                                                p.flow = value.ToString();
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            profile.Add(p);
                                        }
                                        scanner.ProfileData = profile;
                                    }
                                    scanners.Add(scanner);
                                }
                            }

                            catch (Exception ex)
                            {
                                Logger.WriteLog(ex.Message,"UpdateCopierdataCollection() exception for copier");
                            }
                        }
                        // ScannerData is replaced wholesale with the copiers that converted.
                        nstData.ScannerData = scanners;
                        XmlHelper.SerializeToFileWithIPSyncObj(nstData, szNSTDataXML);
                    }

                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.Message, "UpdateCopierdataCollection()");
            }
        }

        //Update Service property collections
        public void UpdateServicesCollection()
        {
            try
            {
                // Builds a new Service from the first services/service element and replaces
                // Service in NSTData.xml. It also captures host IP, host name, auto-update flag
                // and port in fields for later steps. Users get fresh GUID IDs each time this
                // runs, so IDs saved by an earlier run do not carry over.
                XmlNode rootNSdata = rootNode.SelectSingleNode("/nsApp");
                if (rootNSdata != null)
                {
                    XmlNode servicesNd = rootNSdata.SelectSingleNode("services/service");

                    if ((servicesNd != null) && File.Exists(szNSTDataXML))
                    {
                        NSTData nstData = XmlHelper.DeserializeFromFileWithIPSyncObj(szNSTDataXML, typeof(NSTData)) as NSTData;
                        if (nstData != null)
                        {
                            Service service = new Service();

                            service.Prefix = WindowsIdentity.GetCurrent().Name;

                            var username = WindowsIdentity.GetCurrent().Name;

                            service.ProxyList.Add(new ProxyServer
                            {
                                LoginName = username,
                                Address = "",
                                ProxyUserName = "",
                                ProxyPassword = ""
                            });

                            XmlNode IPChangedStatusNd = servicesNd.SelectSingleNode("properties/property[@name=\"useractiononIPChange\"]");

                            if (IPChangedStatusNd != null)
                            {
                                XmlNode value = IPChangedStatusNd.SelectSingleNode("value");
                                if (value != null)
                                {
                                    string val = value.InnerText;
                                    if(!string.IsNullOrEmpty(val))
                                    {
                                        // An empty value falls back to the property's default
                                        // child, and only non-empty text is used.
                                        service.UserActionOnIPChange = value.InnerText.ToString();
                                    }
                                    else
                                    {
                                        XmlNode newValue = IPChangedStatusNd.SelectSingleNode("default");
                                        if(newValue != null)
                                        {
                                            val = newValue.InnerText;
                                            if(!string.IsNullOrEmpty(val))
                                            {
                                                service.UserActionOnIPChange = newValue.InnerText.ToString();
                                            }
                                        }
                                    }
                                }
                            }

                            XmlNode hostipNd = servicesNd.SelectSingleNode("properties/property[@name=\"hostip\"]");

                            if (hostipNd != null)
                            {
                                XmlNode value = hostipNd.SelectSingleNode("value");
                                if (value != null)
                                {
                                    string val = value.InnerText;
                                    if(!string.IsNullOrEmpty(val))
                                    {
                                        service.HostIP = value.InnerText.ToString();
                                    }
                                }
                            }

                            XmlNode prevhostipNd = servicesNd.SelectSingleNode("properties/property[@name=\"prevhostip\"]");

                            if (prevhostipNd != null)
                            {
                                XmlNode value = prevhostipNd.SelectSingleNode("value");
                                if (value != null)
                                {
                                    string val = value.InnerText;
                                    if(!string.IsNullOrEmpty(val))
                                    {
                                        service.PrevHostIP = value.InnerText.ToString();
                                        // prevhostip is stored on the service and also becomes the
                                        // Host of scanner profiles.
                                        _hostIPAddress = service.PrevHostIP;
                                    }
                                }
                            }

                            //property name="prevhostdomainname"

                            XmlNode prevhostNameNd = servicesNd.SelectSingleNode("properties/property[@name=\"prevhostdomainname\"]");

                            if (prevhostNameNd != null)
                            {
                                XmlNode value = prevhostNameNd.SelectSingleNode("value");
                                if (value != null)
                                {
                                    string val = value.InnerText;

                                    if(!string.IsNullOrEmpty(val))
                                    {
                                        // The domain name is not stored on the service; it is kept
                                        // only for choosing the Host of scanner profiles.
                                        _hostName = val.ToString();
                                    }
                                }
                            }

                            //property name="prevnetworkid"

                            XmlNode prevNetIDNd = servicesNd.SelectSingleNode("properties/property[@name=\"prevnetworkid\"]");

                            if (prevNetIDNd != null)
                            {
                                XmlNode value = prevNetIDNd.SelectSingleNode("value");
                                if (value != null)
                                {
                                    string val = value.InnerText;

                                    if(!string.IsNullOrEmpty(val))
                                    {
                                        service.PrevNetID = value.InnerText.ToString();
                                    }
                                }
                            }

                            XmlNode autoProfileUpdateNd = servicesNd.SelectSingleNode("properties/property[@name=\"autoprofileupdate\"]");

                            if (autoProfileUpdateNd != null)
                            {
                                XmlNode value = autoProfileUpdateNd.SelectSingleNode("value");
                                if (value != null)
                                {
                                    string val = value.InnerText;

                                    if(!string.IsNullOrEmpty(val))
                                    {
                                        // Captured only as the profile default; this step sets no
                                        // auto-update field on the service itself.
                                        _isAutoProfileUpdate = value.InnerText.ToString();
                                    }
                                }
                            }

                            XmlNode portNode = servicesNd.SelectSingleNode("properties/property[@name=\"port\"]");

                            if (portNode != null)
                            {
                                XmlNode portValueNode = portNode.SelectSingleNode("value");
                                if (portValueNode != null)
                                {
                                    string value = portValueNode.InnerText;
                                    if(!string.IsNullOrEmpty(value))
                                    {
                                        // A non-numeric port throws and leaves NSTData.xml
                                        // unchanged, since the save comes at the end.
                                        service.Port = Convert.ToInt32(value);
                                        _ftpPort = service.Port;
                                    }
                                    else
                                    {
                                        XmlNode portDefaultNode = portNode.SelectSingleNode("default");
                                        if(portDefaultNode != null)
                                        {
                                            value = portDefaultNode.InnerText;
                                            if(!string.IsNullOrEmpty(value))
                                            {
                                                service.Port = Convert.ToInt32(value);
                                                _ftpPort = service.Port;
                                            }
                                        }
                                    }
                                    
                                }
                            }

                            

                            //Users
                            XmlNode usersNode = servicesNd.SelectSingleNode("users");

                            if (usersNode != null)
                            {
                                Users users = new Users();
                                XmlNodeList userNodeList = usersNode.SelectNodes("user");
                                foreach (XmlNode userNode in userNodeList)
                                {
                                    if (userNode != null)
                                    {
                                        User user = new User();
                                        // Each user gets a new GUID; the active FTP user and
                                        // profile User fields refer to users through this ID.
                                        user.ID = Guid.NewGuid().ToString();

                                        XmlNode userName = userNode.Attributes.GetNamedItem("name");

                                        if (userName != null)
                                        {
                                            string value = userName.Value;
                                            if(!string.IsNullOrEmpty(value))
                                            {
                                                user.Name = value;
                                            }
                                        }
                                        XmlNode userPassword = userNode.Attributes.GetNamedItem("password");
                                        if (userPassword != null)
                                        {
                                            string value = userPassword.Value;
                                            if(!string.IsNullOrEmpty(value))
                                            {
                                                user.Password = value;
                                            }
                                        }
                                        users.Add(user);
                                    }
                                }
                                service.Users = users;

                                // AllowAnonymousFTP is true when any user is named anonymous,
                                // ignoring case. Without a users element, the flag keeps the
                                // Service default.
                                var anonUser = service.Users.Items.FirstOrDefault(i => i.Name.Equals("anonymous", StringComparison.OrdinalIgnoreCase));
                                if (anonUser == null)
                                {
                                    service.AllowAnonymousFTP = false;
                                }
                                else
                                {
                                    service.AllowAnonymousFTP = true;
                                }                                
                            }

                            // The whole Service object is replaced, including the proxy list built
                            // above.
                            nstData.Service = service;

                            XmlHelper.SerializeToFileWithIPSyncObj(nstData, szNSTDataXML);
                        }

                    }
                }
            }
            catch (Exception ex)
            {

                Logger.WriteLog(ex.Message, "UpdateFlowsCollection()");
            }
        }

        //Update all standard flows
        public void UpdateFlowsCollection()
        {
            try
            {
                // Rebuilds Flows from the legacy flows/flow elements. Each flow's id loses its
                // braces, and its flowdata props and categories fill the EnhanceImage, LaunchPgm,
                // OptimizeWebView, MoveToFolder, Ocr, OverrdScanfileName and SendEmail settings.
                XmlNode rootNSdata = rootNode.SelectSingleNode("/nsApp");

                XmlNode flowsNd = rootNSdata?.SelectSingleNode("flows");

                if ((flowsNd != null) && File.Exists(szNSTDataXML))
                {
                    NSTData nstData = XmlHelper.DeserializeFromFileWithIPSyncObj(szNSTDataXML, typeof(NSTData)) as NSTData;
                    if (nstData != null)
                    {
                        Flows flow = new Flows();

                        XmlNodeList flowNodeList = flowsNd.SelectNodes("flow");

                        foreach (XmlNode flowNode in flowNodeList)
                        {
                            var flowItem = new Flow();
                            XmlNode flowNodeID = flowNode.Attributes.GetNamedItem("id");
                            if (flowNodeID != null)
                            {
                                string value = flowNodeID.Value;
                                if(!string.IsNullOrEmpty(value))
                                {
                                    value = value.Replace("{", "");
                                    value = value.Replace("}", "");
                                    flowItem.ID = value.ToString();
                                }
                            }

                           

                            // Each feature has a flowdata/prop holding its on/off switch and, for
                            // most, a flowdata/category of the same name holding its settings.
                            var EnableImageNode = flowNode.SelectSingleNode("flowdata/prop[@name=\"Image\"]");
                            if (EnableImageNode != null)
                            {
                                string value = EnableImageNode.InnerText;
                                if(!string.IsNullOrEmpty(value))
                                {
                                    flowItem.EnhanceImage.Enabled = Convert.ToBoolean(value);
                                }
                            };

                            var imageSettingsNode = flowNode.SelectSingleNode("flowdata/category[@name=\"Image\"]");

                            if (imageSettingsNode != null)
                            {
                                var autoCropNode = imageSettingsNode.SelectSingleNode("prop[@name=\"AutoCrop\"]");
                                if (autoCropNode != null)
                                {
                                    string value = autoCropNode.InnerText;
                                    if(!string.IsNullOrEmpty(value))
                                    {
                                        flowItem.EnhanceImage.AutoCrop = Convert.ToBoolean(value);
                                    }
                                }
                                var autoRotateNode = imageSettingsNode.SelectSingleNode("prop[@name=\"AutoRotate\"]");
                                if (autoRotateNode != null)
                                {
                                    string value = autoRotateNode.InnerText;
                                    if(!string.IsNullOrEmpty(value))
                                    {
                                        flowItem.EnhanceImage.AutoRotate = Convert.ToBoolean(value);
                                    }
                                }
                                var despeckleNode = imageSettingsNode.SelectSingleNode("prop[@name=\"Despeckle\"]");
                                if (despeckleNode != null)
                                {
                                    string value = despeckleNode.InnerText;
                                    if(!string.IsNullOrEmpty(value))
                                    {
                                        flowItem.EnhanceImage.Despeckle = Convert.ToBoolean(value);
                                    }
                                }

                                var straightenNode = imageSettingsNode.SelectSingleNode("prop[@name=\"Straighten\"]");
                                if (straightenNode != null)
                                {
                                    string value = straightenNode.InnerText;
                                    if(!string.IsNullOrEmpty(value))
                                    {
                                        flowItem.EnhanceImage.Straighten = Convert.ToBoolean(value);
                                    }
                                }

                                //<category name="Metadata">
                                var deleteMetadataNode = imageSettingsNode.SelectSingleNode("category[@name=\"Metadata\"]/prop[@name=\"DeleteMetadata\"]");

                                // The metadata switches sit in a Metadata category nested inside
                                // the Image category.
                                if (deleteMetadataNode != null)
                                {
                                    string value = deleteMetadataNode.InnerText;
                                    if(!string.IsNullOrEmpty(value))
                                    {
                                        flowItem.EnhanceImage.DeleteMetadata = Convert.ToBoolean(value);
                                    }
                                }

                                var embedMetadataNode = imageSettingsNode.SelectSingleNode("category[@name=\"Metadata\"]/prop[@name=\"EmbedMetadata\"]");

                                if (embedMetadataNode != null)
                                {
                                    string value = embedMetadataNode.InnerText;
                                    if(!string.IsNullOrEmpty(value))
                                    {
                                        flowItem.EnhanceImage.EmbedMetadata = Convert.ToBoolean(value);
                                    }
                                }
                            };


                            var launchPgmNode = flowNode.SelectSingleNode("flowdata/prop[@name=\"LaunchPgm\"]");
                            if (launchPgmNode != null)
                            {
                                string value = launchPgmNode.InnerText;
                                if(!string.IsNullOrEmpty(value))
                                {
                                    flowItem.LaunchPgm.Enabled = Convert.ToBoolean(value);
                                }
                            };
                            var launchPgmSettingsNode = flowNode.SelectSingleNode("flowdata/category[@name=\"LaunchPgm\"]");

                            if (launchPgmSettingsNode != null)
                            {
                                // A present LaunchPgm category has to contain AppPath, CmdArg and
                                // CmdArgType props. Otherwise the exception ends the method and no
                                // flows are saved.
                                var appPath = launchPgmSettingsNode.SelectSingleNode("prop[@name=\"AppPath\"]").InnerText;
                                if (!string.IsNullOrEmpty(appPath))
                                {
                                    flowItem.LaunchPgm.AppPath = appPath.ToString();
                                }
                                appPath = launchPgmSettingsNode.SelectSingleNode("prop[@name=\"CmdArg\"]").InnerText;
                                if (!string.IsNullOrEmpty(appPath))
                                {
                                    flowItem.LaunchPgm.CmdArg.Value = appPath;
                                }
                                appPath = launchPgmSettingsNode.SelectSingleNode("prop[@name=\"CmdArgType\"]").InnerText;
                                if(!string.IsNullOrEmpty(appPath))
                                {
                                    int item = Convert.ToInt16(appPath);
                                    // Argument type 4 is stored as 3; every other value is kept as
                                    // read.
                                    if (item == 4)
                                    {
                                        flowItem.LaunchPgm.CmdArg.Type = 3;
                                    }
                                    else
                                    {
                                        flowItem.LaunchPgm.CmdArg.Type = item;
                                    }
                                }                                
                            }

                            var optimizationWVNode = flowNode.SelectSingleNode("flowdata/prop[@name=\"LinearizedPDF\"]");
                            if (optimizationWVNode != null)
                            {
                                string value = optimizationWVNode.InnerText;
                                if(!string.IsNullOrEmpty(value))
                                {
                                    flowItem.OptimizeWebView.Enabled = Convert.ToBoolean(value);
                                }
                            };

                            var moveToFolderNode = flowNode.SelectSingleNode("flowdata/prop[@name=\"MoveToFolder\"]");
                            if (moveToFolderNode != null)
                            {
                                string value = moveToFolderNode.InnerText;
                                if(!string.IsNullOrEmpty(value))
                                {
                                    flowItem.MoveToFolder.Enabled = Convert.ToBoolean(value);
                                }
                            };
                            var moveToFolderSettingsNode = flowNode.SelectSingleNode("flowdata/category[@name=\"MoveToFolder\"]");

                            if (moveToFolderSettingsNode != null)
                            {
                                // A present MoveToFolder category has to contain a TargetPath
                                // prop, under the same rule as the LaunchPgm settings.
                                var folderPath = moveToFolderSettingsNode.SelectSingleNode("prop[@name=\"TargetPath\"]").InnerText;
                                if (!string.IsNullOrEmpty(folderPath))
                                {
                                    flowItem.MoveToFolder.TargetPath = folderPath;
                                }
                            }


                            var ocrNode = flowNode.SelectSingleNode("flowdata/prop[@name=\"Ocr\"]");
                            if (ocrNode != null)
                            {
                                string value = ocrNode.InnerText;
                                if(!string.IsNullOrEmpty(value))
                                {
                                    flowItem.Ocr.Enabled = Convert.ToBoolean(value);
                                }
                            };

                            var showOcrProgress = flowNode.SelectSingleNode("flowdata/prop[@name=\"ShowOcrProgress\"]");
                            if (showOcrProgress != null)
                            {
                                string value = showOcrProgress.InnerText;
                                if(!string.IsNullOrEmpty(value))
                                {                                    
                                    flowItem.Ocr.ShowOcrProgress = Convert.ToBoolean(value);
                                }
                            };

                            var ocrSettingsNode = flowNode.SelectSingleNode("flowdata/category[@name=\"Ocr\"]");

                            if (ocrSettingsNode != null)
                            {
                                var ocrDictionary = ocrSettingsNode.SelectSingleNode("prop[@name=\"Dictionary\"]").InnerText;
                                if (!string.IsNullOrEmpty(ocrDictionary))
                                {
                                    // A non-empty dictionary both switches dictionary use on and
                                    // stores its value.
                                    flowItem.Ocr.DictionaryEnabled = true;
                                    flowItem.Ocr.Dictionary = ocrDictionary;
                                }
                                ocrDictionary = ocrSettingsNode.SelectSingleNode("prop[@name=\"FileFormat\"]").InnerText;
                                if (!string.IsNullOrEmpty(ocrDictionary))
                                {
                                    flowItem.Ocr.FileFormat = ocrDictionary;
                                }
                                ocrDictionary = ocrSettingsNode.SelectSingleNode("prop[@name=\"Language\"]").InnerText;
                                if(!string.IsNullOrEmpty(ocrDictionary))
                                {
                                    // Every "1;" substring is removed before conversion, so
                                    // "1;abc" becomes "abc".
                                    ocrDictionary = ocrDictionary.Replace("1;", "");
                                    flowItem.Ocr.Language = OCRLanguageConversion.GetResLangNames(ocrDictionary);
                                }
                                ocrDictionary = ocrSettingsNode.SelectSingleNode("prop[@name=\"Layout\"]").InnerText;
                                if(!string.IsNullOrEmpty(ocrDictionary))
                                {
                                    flowItem.Ocr.Layout = ocrDictionary;
                                }
                                
                            }

                            var fileNameOverrideNode = flowNode.SelectSingleNode("flowdata/prop[@name=\"OverrdScanfileName\"]");
                            if (fileNameOverrideNode != null)
                            {
                                string value = fileNameOverrideNode.InnerText;
                                if(!string.IsNullOrEmpty(value))
                                {
                                    flowItem.OverrdScanfileName.Enabled = Convert.ToBoolean(value);
                                }
                            };
                            var fileNameOverrideSettingsNode = flowNode.SelectSingleNode("flowdata/category[@name=\"OverrdScanfileName\"]");

                            if (fileNameOverrideSettingsNode != null)
                            {
                                var prefix = fileNameOverrideSettingsNode.SelectSingleNode("prop[@name=\"Fileformat_CustomPrefix\"]").InnerText;
                                if (!string.IsNullOrEmpty(prefix))
                                {
                                    flowItem.OverrdScanfileName.CustomPrefix.Value = prefix;
                                }
                                prefix = fileNameOverrideSettingsNode.SelectSingleNode("prop[@name=\"Fileformat_DateFormat\"]").InnerText;
                                if (!string.IsNullOrEmpty(prefix))
                                {
                                    flowItem.OverrdScanfileName.DateFormat.Value = ScanFileDateFormatConversion.ConvertDateFormattoNST50(prefix);
                                }
                                prefix = fileNameOverrideSettingsNode.SelectSingleNode("prop[@name=\"Fileformat\"]").InnerText;
                                if(!string.IsNullOrEmpty(prefix))
                                {
                                    // Fileformat chooses between the two naming modes. True
                                    // enables the date format and disables the custom prefix, and
                                    // false does the reverse, so exactly one mode is enabled.
                                    if (Convert.ToBoolean(prefix))
                                    {
                                        flowItem.OverrdScanfileName.DateFormat.Enabled = true;
                                        flowItem.OverrdScanfileName.CustomPrefix.Enabled = false;
                                    }
                                    else
                                    {
                                        flowItem.OverrdScanfileName.CustomPrefix.Enabled = true;
                                        flowItem.OverrdScanfileName.DateFormat.Enabled = false;
                                    }
                                }
                                
                            }

                            var sendEmailNode = flowNode.SelectSingleNode("flowdata/prop[@name=\"SendEmail\"]");
                            if (sendEmailNode != null)
                            {
                                string value = sendEmailNode.InnerText;
                                if(!string.IsNullOrEmpty(value))
                                {
                                    flowItem.SendEmail.Enabled = Convert.ToBoolean(value);
                                }
                            };

                            flow.Add(flowItem);
                        }
                        // Flows is replaced as a whole with the flows read above.
                        nstData.Flows = flow;
                        XmlHelper.SerializeToFileWithIPSyncObj(nstData, szNSTDataXML);
                    }

                }
            }
            catch (Exception ex)
            {

                Logger.WriteLog(ex.Message, "UpdateFlowsCollection()");
            }
        }

        /// <summary>
        /// Adds an EnableIPChangePopup element with text "true" to an NstConfig.xml that lacks one,
        /// placing it after periodicProfileUpdate, and saves the file in place. The path test is a
        /// case-sensitive substring match on "NstConfig.xml". Other files, and files that already
        /// have the element, are left untouched.
        /// </summary>
        public void UpdateXmlWithNewEntry(string xmlFile)
        {
            try
            {
                if(File.Exists(xmlFile))
                {
                    XmlDocument xDoc = new XmlDocument { XmlResolver = null };

                    xDoc.Load(xmlFile);

                    if(xmlFile.Contains("NstConfig.xml"))
                    {
                        // First NstConfig element anywhere in the document; periodicProfileUpdate
                        // has to be its direct child, or InsertAfter throws and the error is
                        // logged.
                        XmlNode nodeToCheck = xDoc.SelectSingleNode("//NstConfig");
                        // If periodicProfileUpdate is missing, InsertAfter with a null reference
                        // node puts the new element first among NstConfig's children.
                        XmlNode previousNode = xDoc.SelectSingleNode("//periodicProfileUpdate");
                        XmlNode newNode = xDoc.SelectSingleNode("//EnableIPChangePopup");
                        if(newNode == null)
                        {
                            newNode = xDoc.CreateNode(XmlNodeType.Element, "EnableIPChangePopup", null);
                            if(newNode != null)
                            {
                                newNode.InnerText = "true";
                                nodeToCheck.InsertAfter(newNode, previousNode);
                                // The file is saved only when the element was actually added.
                                xDoc.Save(xmlFile);
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                Logger.WriteLog(ex.Message, "UpdateXmlWithNewEntry()");
            }
        }
    }
}
