/*
 * Describes for XmlSerializer two XML trees of received scans. ScanFileDetails nests users, and
 * each user holds a Files collection of ScannedFile records. DefProfileScanFileDetails nests
 * users, then profiles, then destinations. Each destination keeps a list of those same Files
 * collections, each with its own subFolder attribute. Constructors create every nested container
 * property, so a new user, profile or destination starts with its child container already in
 * place.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SerializeManager
{
    /// <summary>
    /// ScanFileDetails.xml: the scans received for each Windows user (read by the scan notifier).
    /// </summary>
    [XmlRoot("ScanFileDetails")]
    public class ScanFileDetails
    {
        public ScanFileDetails()
        {
            Users = new ScanUsers();
        }

        public ScanUsers Users { get; set; }
    }

    public class ScanUsers : ModelCollection<ScanUser>
    {
        [XmlElement("User")]
        public List<ScanUser> Items { get { return items; } set { items = value; } }
    }

    public class ScanUser
    {
        public ScanUser()
        {
            Files = new Files();
        }

        /// <summary>
        /// Matched only by this text; nothing here stops two User elements from having the same
        /// name.
        /// </summary>
        public string Name { get; set; }
        /// <summary>"M/dd/yyyy HH:mm:ss".</summary>
        public string LastUpdatedOn { get; set; }
        public Files Files { get; set; }
    }

    public class Files : ModelCollection<ScannedFile>
    {
        /// <summary>
        /// Written as an attribute of the Files element, so it sits beside the File children rather
        /// than among them.
        /// </summary>
        [XmlAttribute]
        public string subFolder { get; set; }
        /// <summary>
        /// Each ScannedFile becomes one File element, with Name and DateandTime as attributes.
        /// </summary>
        [XmlElement("File")]
        public List<ScannedFile> Items { get { return items; } set { items = value; } }
    }

    public class ScannedFile
    {
        /// <summary>The scan's full path.</summary>
        [XmlAttribute]
        public string Name { get; set; }
        /// <summary>"M/dd/yyyy HH:mm:ss".</summary>
        [XmlAttribute]
        public string DateandTime { get; set; }
    }

    /// <summary>
    /// DefProfileScanFileDetails.xml: the scans received for each user, profile and destination folder.
    /// </summary>
    [XmlRoot("DefProfileScanFileDetails")]
    public class DefProfileScanFileDetails
    {
        public DefProfileScanFileDetails()
        {
            LoggedOnUsers = new LoggedOnUserAccounts();
        }

        public LoggedOnUserAccounts LoggedOnUsers { get; set; }
    }

    public class LoggedOnUserAccounts : ModelCollection<LoggedOnUser>
    {
        [XmlElement("LoggedOnUser")]
        public List<LoggedOnUser> Items { get { return items; } set { items = value; } }
    }

    public class LoggedOnUser
    {
        public LoggedOnUser()
        {
            scanprofiles = new DefaultScanProfiles();
        }

        public string Name { get; set; }
        public string LastUpdatedOn { get; set; }
        public DefaultScanProfiles scanprofiles { get; set; }
    }

    public class DefaultScanProfiles : ModelCollection<ScanProfile>
    {
        [XmlElement("ScanProfile")]
        public List<ScanProfile> Items { get { return items; } set { items = value; } }
    }

    public class ScanProfile
    {
        public ScanProfile()
        {
            scandestinations = new ScanDestinations();
        }

        public string Name { get; set; }
        public ScanDestinations scandestinations { get; set; }
    }

    public class ScanDestinations : ModelCollection<ScanDestination>
    {
        [XmlElement("ScanDestination")]
        public List<ScanDestination> Items { get { return items; } set { items = value; } }
    }

    public class ScanDestination
    {
        public ScanDestination()
        {
            // Starts as an empty list, so a destination read without any Files element still has a
            // list rather than null.
            scannedfiles = new List<Files>();
        }

        public string Path { get; set; }
        /// <summary>
        /// On a list, XmlElement writes each Files object as a sibling Files element directly under
        /// ScanDestination, with no wrapping element. On reading, every such sibling is collected
        /// back into this list.
        /// </summary>
        [XmlElement("Files")]
        public List<Files> scannedfiles { get; set; }
    }
}
