/*
 * Holds discovery settings as plain values: each public property reads and writes one private
 * field with no validation or conversion, so any string, including null, is stored as given. The
 * class is public, with read-write properties and only the implicit parameterless constructor,
 * which is the shape XmlSerializer can write out and rebuild.
 */
using System.Xml.Serialization;

namespace SerializeManager
{
    public class AutoDetectSettings
    {
        /// <summary>
        /// Until set, the bool fields are false and the string fields are null, so a new instance
        /// reports every flag as off.
        /// </summary>
        private bool _snmpv1Status;
        private bool _snmpv3Status;
        private string _userName;
        private string _authProtocol;
        private string _authKey;
        private string _privateProtocol;
        private string _privateKey;
        /// <summary>
        /// Range addresses are kept as raw strings; nothing here checks their format or that the
        /// start comes before the end.
        /// </summary>
        private string _fromRangeAddress;
        private string _toRangeAddress;

        private bool _isAdvancedSettingsEnabled;
        private bool _isAllSubsetsEnabled;
        private bool _isRangeBasedDiscoveryEnabled;

        public bool SNMPV1Status { get => _snmpv1Status; set => _snmpv1Status = value; }
        public bool SNMPV3Status { get => _snmpv3Status; set => _snmpv3Status = value; }

        public string UserName { get => _userName; set => _userName = value; }
        public string AuthProtocol { get => _authProtocol; set => _authProtocol = value; }
        public string AuthKey { get => _authKey; set => _authKey = value; }
        public string PrivateProtocol { get => _privateProtocol; set => _privateProtocol = value; }
        public string PrivateKey { get => _privateKey; set => _privateKey = value; }
        /// <summary>
        /// The flags are independent: setting one does not change the others or clear the range or
        /// credential values.
        /// </summary>
        public bool IsAdvancedSettingsEnabled { get => _isAdvancedSettingsEnabled; set => _isAdvancedSettingsEnabled = value; }
        public bool IsAllSubsetsEnabled { get => _isAllSubsetsEnabled; set => _isAllSubsetsEnabled = value; }
        public bool IsRangeBasedDiscoveryEnabled { get => _isRangeBasedDiscoveryEnabled; set => _isRangeBasedDiscoveryEnabled = value; }
        public string FromRangeAddress { get => _fromRangeAddress; set => _fromRangeAddress = value; }
        public string ToRangeAddress { get => _toRangeAddress; set => _toRangeAddress = value; }

    }
}
