/*
 * Defines the shape of NSTData.xml for XmlSerializer: scanners with the profiles registered on
 * them, profiles and the flows that process their scans, lists of profile names and scanner IDs
 * sorted into mine, available and deleted, and the FTP service settings. CopierStatus loads this
 * file, rewrites each scanner's Blocked and AllowAccessStatus, saves it back, and reads a
 * scanner's fail count and fail times to decide whether it is discarded. Constructors allocate
 * nested objects, so a loaded document has non-null children wherever the constructors create
 * them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace SerializeManager
{
    /// <summary>
    /// NSTData.xml: the scanners, the FTP service, the profiles and their flows.
    /// </summary>
    [XmlRoot("NSTData")]
    public class NSTData
    {
        /// <summary>
        /// Every member except AutoDetectConfig is created here, so AutoDetectConfig stays null
        /// unless the file carries it.
        /// </summary>
        public NSTData()
        {
            ScannerData = new Scanners();
            Service = new Service();
            Profiles = new Profiles();
            Flows = new Flows();
            MyProfiles = new MyProfiles();
            AvailableProfiles = new AvailableProfiles();
            DeletedProfiles = new DeletedProfiles();
            MyScanners = new MyScanners();
            AvailableScanners = new AvailableScanners();
            DeletedScanners = new DeletedScanners();
        }

        public Scanners ScannerData { get; set; }
        public Service Service { get; set; }
        public Profiles Profiles { get; set; }
        public Flows Flows { get; set; }
        public MyProfiles MyProfiles { get; set; }
        public AvailableProfiles AvailableProfiles { get; set; }
        public DeletedProfiles DeletedProfiles { get; set; }
        public MyScanners MyScanners { get; set; }
        public AvailableScanners AvailableScanners { get; set; }
        public DeletedScanners DeletedScanners { get; set; }
        public AutoDetectSettings AutoDetectConfig { get; set; }
    }

    #region Scanners

    /// <summary>
    /// Items exposes ModelCollection's protected list, so Add, Remove, Count and the indexer work
    /// on the same items that are read and written as repeated Scanner elements.
    /// </summary>
    public class Scanners : ModelCollection<Scanner>
    {
        [XmlElement("Scanner")]
        public List<Scanner> Items { get { return items; } set { items = value; } }
    }

    public class Scanner : INotifyPropertyChanged
    {
        /// <summary>
        /// Offline and offline are separate members with different values, as are Blocked and the
        /// other lower-case names, so a comparison must use the exact member.
        /// </summary>
        public enum ScannerStatus { Online, Offline, CommunicationError, Blocked, offline, noproductsupport, ready, disabled, nonsharpscanner }

        /// <summary>
        /// ProfileData starts empty, so a scanner with no registered profiles still has a list to
        /// add to.
        /// </summary>
        public Scanner()
        {
            ProfileData = new ProfilesInScanner();
        }

        public string ID { get; set; }
        public string Name { get; set; }
        public string Alias { get; set; }
        public string IPAddress { get; set; }
        public string HostName { get; set; }
        public string Location { get; set; }
        public string MacID { get; set; }
        public string ProductName { get; set; }
        public string ServiceURL { get; set; }
        public string CodePage { get; set; }
        public string CommunityString { get; set; }
        public string HttpsStatus { get; set; }
        public string OsaHttpPort { get; set; }
        public string OsaHttpsPort { get; set; }
        public string PrimaryDnsName { get; set; }
        public string SecondaryDnsName { get; set; }
        /// <summary>
        /// UpdateBlockedStatusForScanners sets Blocked and AllowAccessStatus as opposites from one
        /// ping: a reachable scanner gets false and true, an unreachable one true and false.
        /// </summary>
        public bool Blocked { get; set; }
        public bool AllowAccessStatus { get; set; }
        public bool AutoDetected { get; set; }
        public bool CheckedScanner { get; set; }
        public bool SelectedScanner { get; set; }
        public bool NetScan { get; set; }
        public bool NovaLMfp { get; set; }
        public bool RemoteScan { get; set; }
        public bool UseHostName { get; set; }
        /// <summary>1: current model (mfpif), 2: legacy model.</summary>
        public int MfpModel { get; set; }
        /// <summary>1: IP address, 2: host name.</summary>
        public int HostAddressing { get; set; }
        /// <summary>0: auto, 1: IP address, 2: host name.</summary>
        public int HostAddressingMode { get; set; }
        /// <summary>
        /// GetDiscardedOrGrayedOutSacnner resets ProfileFailCount to 0 when the scanner answers.
        /// When it does not answer and the count is above zero, it is discarded once
        /// CurrentProfileFailTime minus InitialProfileFailTime reaches a positive configured
        /// timeout in minutes. With failures at 09:00 and 09:45 and a timeout of 30, 45 is at least
        /// 30, so the scanner is discarded.
        /// </summary>
        public int ProfileFailCount { get; set; }
        public DateTime InitialProfileFailTime { get; set; }
        public DateTime CurrentProfileFailTime { get; set; }
        public ProfilesInScanner ProfileData { get; set; }
        private ScannerStatus scannerStatusInfo;
        /// <summary>
        /// XmlIgnore keeps the status out of the file, so after loading it holds its default value
        /// until set. The setter raises PropertyChanged on every assignment, even when the value
        /// does not change.
        /// </summary>
        [XmlIgnore]
        public ScannerStatus ScannerStatusInfo
        {
            get { return scannerStatusInfo; }
            set
            {
                scannerStatusInfo = value;
                // The event carries the property name so data-bound views refresh; the
                // null-conditional call skips it when there are no subscribers.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ScannerStatusInfo)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    public class ProfilesInScanner : ModelCollection<ProfileInfo>
    {
        [XmlElement("ProfileInfo")]
        public List<ProfileInfo> Items { get { return items; } set { items = value; } }
    }

    /// <summary>A profile as registered (or to be registered) on one scanner.</summary>
    public class ProfileInfo
    {
        public string Name { get; set; }
        /// <summary>"Add", "Update", "Delete" or "Noop".</summary>
        public string OpCode { get; set; }
        public string Host { get; set; }
        public string Port { get; set; }
        public string User { get; set; }
        public string flow { get; set; }
        public string directory { get; set; }
        public string hostid { get; set; }
        public bool PostStatus { get; set; }
        public int SaveError { get; set; }
    }

    #endregion

    #region Profiles and flows

    public class Profiles : ModelCollection<Profile>
    {
        [XmlElement("Profile")]
        public List<Profile> Items { get { return items; } set { items = value; } }
    }

    public class Profile
    {
        public string Name { get; set; }
        public string Initial { get; set; }
        public string Description { get; set; }
        /// <summary>The ID of the profile's flow.</summary>
        public string Flow { get; set; }
        public string Type { get; set; }
        public string User { get; set; }
        public string Autoprofileupdate { get; set; }
        public bool CheckedProfile { get; set; }
        public bool SelectedProfile { get; set; }
        public bool DefaultProfile { get; set; }
        public int Port { get; set; }
    }

    public class ProfileItem
    {
        public string Name { get; set; }
    }

    public class CopierItem
    {
        public string ID { get; set; }
    }

    /// <summary>
    /// MyProfiles, AvailableProfiles and DeletedProfiles hold only names as ProfileItem elements,
    /// not full profiles, so a full Profile has to be looked up by its name.
    /// </summary>
    public class MyProfiles : ModelCollection<ProfileItem>
    {
        [XmlElement("ProfileItem")]
        public List<ProfileItem> Items { get { return items; } set { items = value; } }
    }

    public class AvailableProfiles : ModelCollection<ProfileItem>
    {
        [XmlElement("ProfileItem")]
        public List<ProfileItem> Items { get { return items; } set { items = value; } }
    }

    public class DeletedProfiles : ModelCollection<ProfileItem>
    {
        [XmlElement("ProfileItem")]
        public List<ProfileItem> Items { get { return items; } set { items = value; } }
    }

    /// <summary>
    /// The three scanner lists hold only IDs and share the CopierItem element name, so they are
    /// told apart only by their parent element.
    /// </summary>
    public class MyScanners : ModelCollection<CopierItem>
    {
        [XmlElement("CopierItem")]
        public List<CopierItem> Items { get { return items; } set { items = value; } }
    }

    public class AvailableScanners : ModelCollection<CopierItem>
    {
        [XmlElement("CopierItem")]
        public List<CopierItem> Items { get { return items; } set { items = value; } }
    }

    public class DeletedScanners : ModelCollection<CopierItem>
    {
        [XmlElement("CopierItem")]
        public List<CopierItem> Items { get { return items; } set { items = value; } }
    }

    public class Flows : ModelCollection<Flow>
    {
        [XmlElement("Flow")]
        public List<Flow> Items { get { return items; } set { items = value; } }
    }

    /// <summary>What is done with a scan received for a profile.</summary>
    public class Flow
    {
        /// <summary>
        /// All eight step settings are created up front, so every flow has each step object, off
        /// until its Enabled flag is set because bools default to false.
        /// </summary>
        public Flow()
        {
            EnhanceImage = new EnhanceImage();
            LaunchPgm = new LaunchPgm();
            MoveToFolder = new MoveToFolder();
            MoveToCPOFolder = new MoveToCPOFolder();
            Ocr = new Ocr();
            OptimizeWebView = new OptimizeWebView();
            OverrdScanfileName = new OverrdScanfileName();
            SendEmail = new SendEmail();
        }

        public string ID { get; set; }
        public EnhanceImage EnhanceImage { get; set; }
        public LaunchPgm LaunchPgm { get; set; }
        public MoveToFolder MoveToFolder { get; set; }
        public MoveToCPOFolder MoveToCPOFolder { get; set; }
        public Ocr Ocr { get; set; }
        public OptimizeWebView OptimizeWebView { get; set; }
        public OverrdScanfileName OverrdScanfileName { get; set; }
        public SendEmail SendEmail { get; set; }
    }

    public class EnhanceImage
    {
        public bool Enabled { get; set; }
        public bool AutoCrop { get; set; }
        public bool AutoRotate { get; set; }
        public bool Despeckle { get; set; }
        public bool Straighten { get; set; }
        public bool DeleteMetadata { get; set; }
        public bool EmbedMetadata { get; set; }
    }

    public class LaunchPgm
    {
        /// <summary>
        /// CmdArg is created with the launch settings, so a flow always has an argument object even
        /// when no program is set.
        /// </summary>
        public LaunchPgm()
        {
            CmdArg = new CmdArg();
        }

        public bool Enabled { get; set; }
        public string AppPath { get; set; }
        public CmdArg CmdArg { get; set; }
    }

    public class CmdArg
    {
        public int Type { get; set; }
        public string Value { get; set; }
    }

    public class MoveToFolder
    {
        public bool Enabled { get; set; }
        public bool CreateSubFolder { get; set; }
        public string TargetPath { get; set; }
        public string SubFolderRule { get; set; }
    }

    public class MoveToCPOFolder
    {
        public bool Enabled { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string MainUID { get; set; }
    }

    public class Ocr
    {
        public bool Enabled { get; set; }
        public bool DictionaryEnabled { get; set; }
        public bool ShowOcrProgress { get; set; }
        public string Dictionary { get; set; }
        public string FileFormat { get; set; }
        public string Language { get; set; }
        public string Layout { get; set; }
    }

    public class OptimizeWebView
    {
        public bool Enabled { get; set; }
    }

    public class OverrdScanfileName
    {
        /// <summary>
        /// Both file-name parts exist from construction, each with its own Enabled flag, so a part
        /// can be switched on or off separately from the whole override.
        /// </summary>
        public OverrdScanfileName()
        {
            CustomPrefix = new FileNamePart();
            DateFormat = new FileNamePart();
        }

        public bool Enabled { get; set; }
        public FileNamePart CustomPrefix { get; set; }
        public FileNamePart DateFormat { get; set; }
    }

    public class FileNamePart
    {
        public bool Enabled { get; set; }
        public string Value { get; set; }
    }

    public class SendEmail
    {
        public bool Enabled { get; set; }
    }

    #endregion

    #region Service

    /// <summary>The built-in FTP service that scanners send their scans to.</summary>
    public class Service
    {
        /// <summary>
        /// A new service defaults to port 4687 and UserActionOnIPChange "Yes"; values in the file
        /// replace them when it is read.
        /// </summary>
        public Service()
        {
            Port = 4687;
            UserActionOnIPChange = "Yes";
            // Users and ProxyList start as empty collections, so callers can Add to them without a
            // null check.
            Users = new Users();
            ProxyList = new ProxyConfig();
        }

        /// <summary>The ID of the user that scanners log in with.</summary>
        public string ActiveFTPUsers { get; set; }
        public string HostIP { get; set; }
        public string Prefix { get; set; }
        /// <summary>
        /// UpdateBlockedStatusForScanners stores the network id and host IP here after re-pinging
        /// the scanners, so the next change is measured against them; when neither has changed it
        /// returns early and leaves them untouched.
        /// </summary>
        public string PrevHostIP { get; set; }
        public string PrevNetID { get; set; }
        public string UserActionOnIPChange { get; set; }
        public int Port { get; set; }
        public int Suffix { get; set; }
        public bool AllowAnonymousFTP { get; set; }
        public bool UseCustomFTPLogin { get; set; }
        public Users Users { get; set; }
        public ProxyConfig ProxyList { get; set; }
    }

    public class Users : ModelCollection<User>
    {
        [XmlElement("User")]
        public List<User> Items { get { return items; } set { items = value; } }
    }

    public class User
    {
        /// <summary>
        /// The user's ID is written as an id attribute on the User element, not as a child element;
        /// Service.ActiveFTPUsers holds such an ID.
        /// </summary>
        [XmlAttribute("id")]
        public string ID { get; set; }
        public string Name { get; set; }
        public string Password { get; set; }
    }

    public class ProxyConfig : ModelCollection<ProxyServer>
    {
        [XmlElement("ProxyServer")]
        public List<ProxyServer> Items { get { return items; } set { items = value; } }
    }

    public class ProxyServer
    {
        public string LoginName { get; set; }
        public string Address { get; set; }
        public string ProxyUserName { get; set; }
        /// <summary>Encrypted (GenUtilsInternal.passwordEncrypt).</summary>
        public string ProxyPassword { get; set; }
    }

    #endregion
}
