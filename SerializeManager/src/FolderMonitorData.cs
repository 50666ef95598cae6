/*
 * Defines the XML layout of the folder-monitoring data for XmlSerializer: a root holding the list
 * of monitored-folder profiles and a config with the monitoring users. Constructors create every
 * nested object, so a new document, or one read without those elements, has non-null children.
 * Each collection derives from ModelCollection and exposes its list as Items under a repeated
 * element name.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SerializeManager
{
    /// <summary>
    /// FolderMonitorData.xml: the monitored folders and the users they belong to.
    /// </summary>
    [XmlRoot("FolderMonitorData")]
    public class FolderMonitorData
    {
        public FolderMonitorData()
        {
            Profiles = new MonitoringProfiles();
            MonitoringProfileConfig = new MonitoringProfileConfig();
        }

        public MonitoringProfiles Profiles { get; set; }
        public MonitoringProfileConfig MonitoringProfileConfig { get; set; }
    }

    /// <summary>
    /// The XmlElement attribute on Items writes each profile as a MonitoringProfile element
    /// directly under Profiles, with no extra wrapper element.
    /// </summary>
    public class MonitoringProfiles : ModelCollection<MonitoringProfile>
    {
        [XmlElement("MonitoringProfile")]
        public List<MonitoringProfile> Items { get { return items; } set { items = value; } }
    }

    public class MonitoringProfile
    {
        /// <summary>
        /// NasAccount starts as an empty account, so a profile read without that element still has
        /// a non-null NasAccount.
        /// </summary>
        public MonitoringProfile()
        {
            NasAccount = new NasUserAccount();
        }

        public string Name { get; set; }
        public string Description { get; set; }
        public string MonitorFolderPath { get; set; }
        public bool CheckedProfile { get; set; }
        public bool SelectedProfile { get; set; }
        public bool RecentReceived { get; set; }
        public NasUserAccount NasAccount { get; set; }
    }

    public class NasUserAccount
    {
        public string UserName { get; set; }
        public string Password { get; set; }
    }

    public class MonitoringProfileConfig
    {
        public MonitoringProfileConfig()
        {
            FolderMonitoringUsers = new FolderMonitoringUsers();
        }

        public FolderMonitoringUsers FolderMonitoringUsers { get; set; }
    }

    public class FolderMonitoringUsers : ModelCollection<FolderMonitoringUser>
    {
        [XmlElement("FolderMonitoringUser")]
        public List<FolderMonitoringUser> Items { get { return items; } set { items = value; } }
    }

    public class FolderMonitoringUser
    {
        public string Prefix { get; set; }
        public int Suffix { get; set; }
    }
}
