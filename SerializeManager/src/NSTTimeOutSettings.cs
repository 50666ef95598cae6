/*
 * Holds the network timeout settings as a tree that XmlSerializer reads and writes.
 * NSTTimeOutSettings wraps one Protocols object, and Protocols holds an SnmpTimeout. Each
 * constructor creates its child and sets its defaults, so a new root already carries every
 * default. XmlSerializer runs these constructors, so an element the file leaves out keeps its
 * default.
 */
using System.Xml.Serialization;

namespace SerializeManager
{
    /// <summary>
    /// NSTTimeOutSettingsXML.xml (beside the program): the network timeouts, in milliseconds.
    /// A new object holds the defaults.
    /// </summary>
    [XmlRoot("NSTTimeOutSettings")]
    public class NSTTimeOutSettings
    {
        public NSTTimeOutSettings()
        {
            Protocols = new Protocols();
        }

        public Protocols Protocols { get; set; }
    }

    public class Protocols
    {
        public Protocols()
        {
            FTP = 180000;
            Ping = 2000;
            Http = 60000;
            DiscoveryWait = 1000;
            DNSTimeout = 2000;
            MFPNASTimerInterval = 180000;
            ScanJobNotify = 30000;
            SnmpTimeout = new SnmpTimeout();
        }

        public int FTP { get; set; }
        public int Ping { get; set; }
        public int Http { get; set; }
        public int DiscoveryWait { get; set; }
        public int DNSTimeout { get; set; }
        public int MFPNASTimerInterval { get; set; }
        /// <summary>
        /// Unlike its sibling timeouts, this is a double, so the file may give it a fractional
        /// value.
        /// </summary>
        public double ScanJobNotify { get; set; }
        public SnmpTimeout SnmpTimeout { get; set; }
    }

    public class SnmpTimeout
    {
        public SnmpTimeout()
        {
            ValqueryTimeout = 5000;
        }

        public int ValqueryTimeout { get; set; }
    }
}
