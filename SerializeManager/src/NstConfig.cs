/*
 * Describes for XmlSerializer the XML tree of the per-user program settings. NstConfigEntry is the
 * root: it holds account, proxy, theme and window fields beside one NstConfig. NstConfig groups
 * the feature flags, the naming parts and several nested option classes. Constructors create every
 * nested option object and set the few non-zero defaults, so a new tree has no null branches apart
 * from its strings and arrays. Because XmlSerializer runs those constructors, a loaded tree keeps
 * the defaults wherever the file leaves an element out. The Items properties expose the list that
 * the ModelCollection base holds in its items field, under XML element names.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SerializeManager
{
    /// <summary>
    /// NstConfig.xml: the program's settings, with one entry for each Windows user.
    /// </summary>
    [XmlRoot("NstConfigEntry")]
    public class NstConfigEntry
    {
        public NstConfigEntry()
        {
            nstConfig = new NstConfig();
        }

        public string CPOCredentialSaveCheck { get; set; }
        public string CPOUsername { get; set; }
        public string CPOPassword { get; set; }
        public string CpoProxyOption { get; set; }
        public string CpoProxyHost { get; set; }
        public string CpoProxyUserName { get; set; }
        public string CpoProxyPassword { get; set; }
        /// <summary>
        /// The flags in this group are strings, not bools, so any text in the file loads; a bool
        /// element holding anything but true, false, 1 or 0 would make XmlSerializer fail.
        /// </summary>
        public string IsCPOEnabled { get; set; }
        public string ThemeIndex { get; set; }
        /// <summary>
        /// Starts at 0 on a new entry, because the constructor sets no window size.
        /// </summary>
        public int WindowHeight { get; set; }
        public int WindowWidth { get; set; }
        /// <summary>
        /// The property name is lower-case, but the element is written and read as NstConfig.
        /// Without this attribute, the NstConfig element of an existing file would no longer match,
        /// and the constructor's empty NstConfig would be kept.
        /// </summary>
        [XmlElement("NstConfig")]
        public NstConfig nstConfig { get; set; }
    }

    public class NstConfig
    {
        public NstConfig()
        {
            users = new ConfigUsers();
            periodicProfileUpdate = new PeriodicProfileUpdate();
            // This is the only NstConfig flag that starts true, so a file without this element
            // leaves the popup enabled.
            EnableIPChangePopup = true;
            ScanNotifier = new ScanNotifier();
            blockedMsg = new BlockedMsg();
            profileUpdate = new ProfileUpdate();
            typeFiltering = new TypeFiltering();
        }

        public bool XSCProfileHeader { get; set; }
        public bool AutoProfileAddDelete { get; set; }
        public bool AutoProfileRegistration { get; set; }
        public bool CloseOnNoErrors { get; set; }
        public bool EnableMeasures { get; set; }
        public bool PenProfileCreated { get; set; }
        public bool ProfileSaved { get; set; }
        public bool SimpleSetup { get; set; }
        public bool backwardCompatible { get; set; }
        public bool keepOriginal { get; set; }
        public bool WizardCancelledOrNotLaunched { get; set; }
        public int DiscardedScannerTimeout { get; set; }
        public int IPChangePopupTimer { get; set; }
        public int Suffix { get; set; }
        public int RemoteScanFTPPort { get; set; }
        public string Initial { get; set; }
        public string Prefix { get; set; }
        public string UserID { get; set; }
        public string nsAppData { get; set; }
        public string PenMobileProfile { get; set; }
        public string PenSoftProfile { get; set; }
        public string PenSoftScanPath { get; set; }
        public string Useipfiltering { get; set; }
        public string CustomFTPUserID { get; set; }
        public BlockedMsg blockedMsg { get; set; }
        public PeriodicProfileUpdate periodicProfileUpdate { get; set; }
        public bool EnableIPChangePopup { get; set; }
        public ProfileUpdate profileUpdate { get; set; }
        public TypeFiltering typeFiltering { get; set; }
        public ConfigUsers users { get; set; }
        public ScanNotifier ScanNotifier { get; set; }
    }

    public class BlockedMsg
    {
        public bool needAnonymous { get; set; }
        public bool needSecureLogin { get; set; }
    }

    public class PeriodicProfileUpdate
    {
        /// <summary>
        /// No constructor sets these, so a new tree has periodic updates off and an interval of 0.
        /// </summary>
        public bool enable { get; set; }
        /// <summary>Milliseconds.</summary>
        public int updateIntervalTime { get; set; }
    }

    public class ProfileUpdate
    {
        /// <summary>
        /// No constructor creates this array, so it stays null, not empty, until the file or a
        /// caller fills it.
        /// </summary>
        public string[] Apps { get; set; }
        public bool Enable { get; set; }
        public bool SaveAlways { get; set; }
    }

    public class TypeFiltering
    {
        public TypeFiltering()
        {
            allowedextlist = new Allowedextlist();
        }

        public Allowedextlist allowedextlist { get; set; }
    }

    public class Allowedextlist
    {
        /// <summary>
        /// Like ProfileUpdate.Apps, this stays null when the file has no FileExt elements.
        /// </summary>
        public string[] FileExt { get; set; }
    }

    public class ScanNotifier
    {
        public ScanNotifier()
        {
            // A new ScanNotifier shows the popup and keeps a 7-day limit; the XmlIgnore alias
            // reads and writes this same value.
            DisplayLimitInDays = 7;
            ScanNotifyPopUpWindow = true;
        }

        public int DisplayLimitInDays { get; set; }
        /// <summary>The same setting as DisplayLimitInDays, under the name the preferences use.</summary>
        [XmlIgnore]
        public int DisplayNotifierLimitInDays { get { return DisplayLimitInDays; } set { DisplayLimitInDays = value; } }
        public bool ScanNotifyPopUpWindow { get; set; }
    }

    /// <summary>
    /// Setting Items replaces the base class's list object, so the list read from the file becomes
    /// the one the base class works on.
    /// </summary>
    public class ConfigUsers : ModelCollection<ConfigUser>
    {
        [XmlElement("ConfigUser")]
        public List<ConfigUser> Items { get { return items; } set { items = value; } }
    }

    public class ConfigUser
    {
        /// <summary>The Windows identity this entry belongs to.</summary>
        public string Prefix { get; set; }
        public string Initial { get; set; }
        public string ProfilePrefix { get; set; }
        public string PromptDuringLogin { get; set; }
        public bool RunWizard { get; set; }
        public bool DisplayAgain { get; set; }
        /// <summary>
        /// No default is set here, so a user read without a Suffix element gets 0.
        /// </summary>
        public int Suffix { get; set; }
    }
}
