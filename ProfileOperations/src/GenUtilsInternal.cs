/*
 * Static helpers for the wizard's host and network checks, configuration files and registry paths.
 * Host address selection lists this machine's DNS addresses and asks WMI, through
 * IsIPBelongsToEternetOrWireless and its two property helpers, which physical adapter owns each
 * one, preferring Ethernet, then wireless, then USB wireless. GetNetWorkId combines that address
 * with the adapter's subnet mask, and the IsIPValid family screens addresses and ids afterwards.
 * Timeout values come from NSTTimeOutSettingsXML.xml beside the executable, which
 * PopulateNSTTimeoutSettings creates with defaults when it is missing, while GetNSTConfigData
 * loads or creates the per-user NstConfig.xml. Registry paths are read through RegistryWrapper in
 * the 32-bit view.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Sockets;
using System.Net;
using System.Data;
using System.ComponentModel;
using System.Linq;
using System.Diagnostics;
using System.Security.Policy;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Security.Cryptography;
using System.Net.NetworkInformation;
using System.Net.Http;
using System.Management;
using System.Windows.Forms;
using System.Windows;
using Microsoft.Win32;
using System.Diagnostics.Eventing.Reader;
using Sys = System.Windows.Controls;

namespace ProfileOperations
{
    public class GenUtilsInternal
    {
        public static string EncryptionKey = "<ENCRYPTION_KEY>";
        /// <summary>
        /// Passed to GetNstAppDataPath with NstConfig.xml; MessageWindow passes its own copy with
        /// the same file name, so the two calls match only while both constants agree.
        /// </summary>
        private const string NSTVERSION = "2.0.10";
        /// <summary>
        /// Treated as "no address" by IsNewIPValid and IsIPValid.
        /// </summary>
        public static string defaultIP = "0.0.0.0";

        /// <summary>
        /// cdecl export of SharpSnmp.dll; with no CharSet given, the strings are marshaled as ANSI.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("SharpSnmp.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint = "ResolveDNSWrapperFunc")]
        public static extern bool ResolveDNSWrapperFunc(string strHostIP, string strDNS, string strHostName);

        /// <summary>
        /// Returns the last non-loopback IPv4 address in the host's DNS list, since each match
        /// overwrites the previous one, or an empty string when there is none. Unlike
        /// GetValidV4HostIP, it ignores adapter types.
        /// </summary>
        public static String GetHostIpAddress()
        {
            string ipAddress = string.Empty;
            foreach (var ip in Dns.GetHostAddresses(Dns.GetHostName()))
            {
                if (!IPAddress.IsLoopback(ip))
                {
                    string ipadd = ip.ToString();
                    IPAddress IpTmp;
                    if (IPAddress.TryParse(ipadd, out IpTmp) && IpTmp.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        ipAddress = ipadd;
                    }
                }
            }
            return ipAddress;
        }

        /// <summary>
        /// Code page 0 percent-encodes through WebUtility.UrlEncode with UTF-8, turning spaces into
        /// '+'. Any other code page only encodes to that code page and decodes back, with no
        /// percent-encoding, so characters the code page cannot hold come back as its fallback
        /// character. An unknown code page or any other exception is logged and leaves the empty
        /// string.
        /// </summary>
        public static string GetUrlEncodedString(string StringToEncode, int codepage)
        {
            string encodedString = string.Empty;
            try
            {
                if (0 == codepage)
                {
                    encodedString = System.Net.WebUtility.UrlEncode(StringToEncode);
                }
                else
                {
                    Encoding encoding = Encoding.GetEncoding(codepage);
                    byte[] bytes = encoding.GetBytes(StringToEncode);
                    encodedString  = encoding.GetString(bytes);
                }
            }
            catch (EncoderFallbackException escapeUA3Char)
            {
                LogUtility.Logger.WriteLog(escapeUA3Char.Message, "GetUrlEncodedString()");
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "GetUrlEncodedString()");
            }
            return encodedString;
        }

        /// <summary>
        /// Resolves this machine's name through DNS and returns the name DNS reports, which can be
        /// fully qualified.
        /// </summary>
        public static String GetHostNameOfPC()
        {
            return Dns.GetHostEntry(Dns.GetHostName()).HostName;
        }

        /// <summary>
        /// 1 maps to Mfpif, 2 to Cprxml and any other number to Invalid, the same numbering
        /// SetHttpClientProperties uses to choose page paths.
        /// </summary>
        internal static ProfileOperations.MfpModel GetModelNameFromNodeVal(int modelNodeVal)
        {
            MfpModel model = MfpModel.Invalid;
            switch (modelNodeVal)
            {
                case 1:
                    model = ProfileOperations.MfpModel.Mfpif;
                    break;
                case 2:
                    model = ProfileOperations.MfpModel.Cprxml;
                    break;
                default:
                    model = ProfileOperations.MfpModel.Invalid;
                    break;
            }
            return model;
        }

        /// <summary>
        /// Matching is exact and case-sensitive; "add", "Validate", null or any unknown text all
        /// yield Validate.
        /// </summary>
        public static ProfileOperations.ProfileOpCode GetOpcodeFromString(string opCodeNodeVal)
        {
            ProfileOpCode operationCode = ProfileOpCode.Validate;
            switch (opCodeNodeVal)
            {
                case "Add":
                    operationCode = ProfileOpCode.Add;
                    break;
                case "Update":
                    operationCode = ProfileOpCode.Update;
                    break;
                case "Delete":
                    operationCode = ProfileOpCode.Delete;
                    break;
                case "Noop":
                    operationCode = ProfileOpCode.Noop;
                    break;
            }
            return operationCode;
        }

        public static string GetNetWorkId()
        {
            string IPAddresss = GetValidHostIP();
            string strNetworkId = string.Empty;
            string OutIPversion = Mfpngbh.CopierStatus.CheckIpAddressVersionOfMFP(IPAddresss);
            try
            {
                // The byte loop below assumes both addresses are four bytes long, which this IPv4
                // check and GetSubnetMask's IPv4 filter provide.
                if (OutIPversion == "Ipv4" && !string.IsNullOrEmpty(IPAddresss) && IPAddresss.Length > 0)
                {
                    IPAddress localIpAddress = IPAddress.Parse(IPAddresss);
                    IPAddress localSubnetMask = GetSubnetMask(localIpAddress);

                    byte[] ip1 = localIpAddress.GetAddressBytes();
                    byte[] ip2 = localSubnetMask.GetAddressBytes();
                    byte[] networkid = new byte[ip1.Length];

                    for (int i = 0; i < ip1.Length; i++)
                    {
                        networkid[i] = (byte)(ip1[i] & ip2[i]); // calculate network id
                    }

                    // Joins the bytes with dots, adding a dot before every byte but the first.
                    for (int i = 0; i < networkid.Length; i++)
                    {
                        if (!string.IsNullOrEmpty(strNetworkId))
                        {
                            strNetworkId = strNetworkId + ".";
                        }
                        strNetworkId = strNetworkId + networkid[i].ToString();
                    }
                }
            }
            catch (Exception eX)
            {
                LogUtility.Logger.WriteLog(eX.Message, "GetNetWorkId");
            }
            return strNetworkId;
        }

        /// <summary>
        /// Scans every adapter's unicast IPv4 addresses and returns the mask of the first one equal
        /// to address; returns null when none matches or enumeration fails.
        /// </summary>
        public static IPAddress GetSubnetMask(IPAddress address)
        {
            IPAddress netmask = null;
            try
            {
                foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
                {
                    foreach (UnicastIPAddressInformation unicastIPAddressInformation in adapter.GetIPProperties().UnicastAddresses)
                    {
                        if (unicastIPAddressInformation.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                        {
                            if (address.Equals(unicastIPAddressInformation.Address))
                            {
                                netmask = unicastIPAddressInformation.IPv4Mask;
                                return netmask;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "GetSubnetMask");
            }
            return netmask;
        }

        /// <summary>
        /// Delegates to the IPv4 selection, so callers such as GetNetWorkId and
        /// ScannersList.AutoDiscovery receive an IPv4 string or an empty one.
        /// </summary>
        public static string GetValidHostIP()
        {
            return GetValidV4HostIP();
        }

        public static String GetValidV4HostIP()
        {
            String strIPAddress = string.Empty;
            String strWirelessAdapterAssociatedIP = "0.0.0.0";    // used only if ethernet adapter not found
            String strUsbProbeAssociatedIP = "0.0.0.0";    // used only if ethernet adapter not found
            bool adapterFound = false;
            bool ProbeAdapterFound = false;
            foreach (var ip in Dns.GetHostAddresses(Dns.GetHostName()))
            {
                if (!IPAddress.IsLoopback(ip) && System.Net.Sockets.AddressFamily.InterNetworkV6 != ip.AddressFamily)
                {
                    // Remembers the first usable address as the last resort.
                    if (string.IsNullOrEmpty(strIPAddress))
                    {
                        strIPAddress = ip.ToString();
                    }
                    string osAdapterType;    // The adapter type
                    if (System.Net.Sockets.AddressFamily.InterNetwork == ip.AddressFamily && IsIPBelongsToEternetOrWireless(ip.ToString(), out osAdapterType))
                    {
                        
                        if (osAdapterType == "Ethernet")
                        {
                            return ip.ToString();
                        }
                        else if (osAdapterType == "Wireless")
                        {
                            adapterFound = true;
                            strWirelessAdapterAssociatedIP = ip.ToString();
                        }
                        else if (osAdapterType == "USB Wireless")
                        {
                            ProbeAdapterFound = true;
                            strUsbProbeAssociatedIP = ip.ToString();
                        }
                        else if (osAdapterType == "Microsoft Hyper-V")
                        {
                            // A Hyper-V address replaces that fallback, so the last one found wins
                            // over the first plain address.
                            strIPAddress = ip.ToString();
                        }
                    }
                }
            }
            if (adapterFound)
            {
                return strWirelessAdapterAssociatedIP;
            }
            if (ProbeAdapterFound)
            {
                return strUsbProbeAssociatedIP;
            }
            return strIPAddress;
        }

        public static String GetValidV6HostIP()
        {
            String strWirelessAdapterAssociatedIP = "0.0.0.0";
            String strUsbProbeAssociatedIP = "0.0.0.0";
            bool adapterFound = false;
            bool UsbProbeAdapterFound = false;
            foreach (var ip in Dns.GetHostAddresses(Dns.GetHostName()))
            {
                if (!IPAddress.IsLoopback(ip) && !ip.IsIPv6LinkLocal && System.Net.Sockets.AddressFamily.InterNetwork != ip.AddressFamily && System.Net.Sockets.AddressFamily.InterNetworkV6 == ip.AddressFamily)
                {
                    string currentIp = ip.ToString();
                    string localIp = currentIp;
                    // Drops a zone index before matching against WMI's address list:
                    // "2001:db8::5%12" becomes "2001:db8::5".
                    if (currentIp.Contains("%"))    // IPv6 Used
                    {
                        char zoneIDSplitter = '%';
                        int nIndex = currentIp.IndexOf(zoneIDSplitter);
                        localIp = currentIp.Substring(0, nIndex);
                    }
                    string osAdapterType;    // The adapter type
                    if (IsIPBelongsToEternetOrWireless(localIp, out osAdapterType))
                    {
                        if (osAdapterType == "Ethernet")
                        {
                            return localIp;
                        }
                        else if (osAdapterType == "Wireless")
                        {
                            adapterFound = true;
                            strWirelessAdapterAssociatedIP = localIp;
                        }
                        else if(osAdapterType == "USB Wireless")
                        {
                            UsbProbeAdapterFound = true;
                            strUsbProbeAssociatedIP = localIp;
                        }
                    }
                }
            }
            if (adapterFound)
            {
                return strWirelessAdapterAssociatedIP;
            }
            if (UsbProbeAdapterFound)
            {
                return strUsbProbeAssociatedIP;
            }
            return "0.0.0.0";
        }

        public static bool IsNewIPValid(string PrevHostIP, string CurrHostIP)
        {
            if (!string.IsNullOrEmpty(PrevHostIP) && !string.IsNullOrEmpty(CurrHostIP) && PrevHostIP != CurrHostIP
                && !CurrHostIP.Equals(defaultIP) && !CurrHostIP.Equals("127.0.0.1") && !CurrHostIP.StartsWith("169.254"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same screen as IsNewIPValid without the change check.
        /// </summary>
        public static bool IsIPValid(string CurrHostIP)
        {
            if (!string.IsNullOrEmpty(CurrHostIP) && !CurrHostIP.Equals(defaultIP) && !CurrHostIP.Equals("127.0.0.1") && !CurrHostIP.StartsWith("169.254"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only checks for a non-empty string, which is what GetNetWorkId returns on failure.
        /// </summary>
        public static bool IsIDValid(string CurrNetID)
        {
            if (!string.IsNullOrEmpty(CurrNetID))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Finds the physical adapter that owns inputIP in two WMI steps. First it lists 802.3 or
        /// 802.5 adapters with a MAC address and a PnP id, keeping those whose PnP id contains PCI
        /// or whose description names Wireless, WiFi, Wi-Fi or Microsoft Hyper-V. Then it looks up
        /// each one's configuration by MAC and tests its IPAddress list. The first adapter holding
        /// the address returns true; adapterType stays empty when no classification fits, for
        /// example a Microsoft Hyper-V description without a VMBUS id. All substring tests are
        /// case-sensitive, and no match or any exception returns false.
        /// </summary>
        public static bool IsIPBelongsToEternetOrWireless(string inputIP, out string adapterType)
        {
            adapterType = string.Empty;
            try
            {
                //This Query will list down all the valid eternet adapter and wireleess adapter on machine
                ManagementObjectSearcher searcher =
                    new ManagementObjectSearcher("Select MACAddress,PNPDeviceID, Description FROM Win32_NetworkAdapter" +
                    " WHERE MACAddress IS NOT NULL AND PNPDeviceID IS NOT NULL AND ((AdapterType LIKE '%802.3' OR AdapterType LIKE '%802.5') )");

                foreach (ManagementObject networkAdapter in searcher.Get())
                {
                    PropertyDataCollection networkAdapterProperties = networkAdapter.Properties;
                    string pnpDeviceId = GetadapterpropetyValue(networkAdapterProperties, "PNPDeviceID");
                    // A null Description, or a missing PNPDeviceID or MACAddress, leaves null
                    // here; the Contains calls below then throw, so the search ends in the catch
                    // with false.
                    string description = GetadapterpropetyValue(networkAdapterProperties, "Description");
                    string macAddress = GetadapterpropetyValue(networkAdapterProperties, "MACAddress");

                    if (pnpDeviceId.Contains("PCI") || description.Contains("Wireless") || description.Contains("WiFi") || description.Contains("Wi-Fi")
                        || description.Contains("Microsoft Hyper-V"))
                    {
                        // Backslashes and double quotes are escaped so the MAC address stays
                        // inside the WQL string literal.
                        string escapedMacAddress = macAddress.Replace("\\", "\\\\").Replace("\"", "\\\"");
                        ManagementObjectSearcher searchnic =
                            new ManagementObjectSearcher("SELECT MACAddress,IPAddress,Description FROM Win32_NetworkAdapterConfiguration WHERE MACAddress = " + "\"" + escapedMacAddress + "\"");

                        foreach (ManagementObject networkAdapteritem in searchnic.Get())
                        {
                            PropertyDataCollection networkAdapterConfiguration = networkAdapteritem.Properties;

                            if (GetAdapterAssociatedToIP(networkAdapterConfiguration, inputIP) != null)
                            {
                                // Checked in order: PCI without a wireless word is Ethernet, PCI
                                // with one is Wireless, USB with one is USB Wireless, and VMBUS
                                // with a Hyper-V description is Hyper-V.
                                if (pnpDeviceId.Contains("PCI") && !description.Contains("Wireless") && !description.Contains("WiFi") && !description.Contains("Wi-Fi"))
                                {
                                    adapterType = "Ethernet";
                                }
                                else if (pnpDeviceId.Contains("PCI") && (description.Contains("Wireless") || description.Contains("WiFi") || description.Contains("Wi-Fi")))
                                {
                                    adapterType = "Wireless";
                                }
                                else if (pnpDeviceId.Contains("USB") && (description.Contains("Wireless") || description.Contains("WiFi") || description.Contains("Wi-Fi")))
                                {
                                    adapterType = "USB Wireless";
                                }
                                else if (pnpDeviceId.Contains("VMBUS") && description.Contains("Microsoft Hyper-V"))
                                {
                                    adapterType = "Microsoft Hyper-V";
                                }
                                return true; //get valid adapter
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "IsIPBelongsToEternetOrWireless");
                return false;
            }
            return false;
        }

        /// <summary>
        /// Returns inputIp when the adapter configuration's IPAddress array holds exactly that
        /// string, else null. The array can mix IPv4 and IPv6 entries, and matching is plain string
        /// equality, so an IPv6 address must be written in the same form WMI reports.
        /// </summary>
        public static string GetAdapterAssociatedToIP(PropertyDataCollection networkAdapterProperties,
                                                                string inputIp)
        {
            string ipAddressKey = "IPAddress";
            foreach (var networkAdapterProperty in networkAdapterProperties)
            {
                if (networkAdapterProperty.Value != null)
                {
                    if (ipAddressKey == networkAdapterProperty.Name)
                    {
                        foreach (var networkAdaptherIp in (string[])networkAdapterProperty.Value)
                        {
                            if (networkAdaptherIp == inputIp)
                            {
                                return networkAdaptherIp;
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the named property as text, or null when the collection is null, the property is
        /// absent or its value is null. IPAddress is refused because its value is an array, whose
        /// ToString would give the type name instead of addresses.
        /// </summary>
        public static string GetadapterpropetyValue(PropertyDataCollection NetworkAdapterProperties, string reqpropertyname)
        {
            if (null == NetworkAdapterProperties)
            {
                return null;
            }
            else if ("IPAddress" == reqpropertyname)
            {
                return null;
            }
            else
            {
                foreach (var networkAdapterProperty in NetworkAdapterProperties)
                {
                    if (networkAdapterProperty.Value != null && reqpropertyname == networkAdapterProperty.Name)
                    {
                        return networkAdapterProperty.Value.ToString();
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Encodes the text as UTF-16, encrypts it with AES under the default CBC mode and PKCS7
        /// padding, and returns Base64. Key and IV are the first 32 and next 16 bytes of one
        /// Rfc2898DeriveBytes stream, an order passwordDecrypt must repeat. "abc" is 6 bytes,
        /// padded to one 16-byte block, giving 24 Base64 characters. Any failure is logged and the
        /// input text is returned unchanged.
        /// </summary>
        public static string passwordEncrypt(string inText, string key = "<ENCRYPTION_KEY>")
        {
            try
            {
                byte[] IVKeyBytes = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
                byte[] PlainText = System.Text.Encoding.Unicode.GetBytes(inText);
                using (Aes aes = Aes.Create())
                {
                    var keybytes = new Rfc2898DeriveBytes(key, IVKeyBytes);
                    aes.Key = keybytes.GetBytes(32);
                    aes.IV = keybytes.GetBytes(16);
                    using (var memoryStream = new MemoryStream())
                    {
                        using (var cryptoStream = new CryptoStream(memoryStream, aes.CreateEncryptor(), CryptoStreamMode.Write))
                        {
                            cryptoStream.Write(PlainText, 0, PlainText.Length);
                            // Closing the CryptoStream writes the final padded block; reading
                            // memoryStream before that would miss it. MemoryStream.ToArray still
                            // works after the stream is closed.
                            cryptoStream.Close();
                        }
                        inText = Convert.ToBase64String(memoryStream.ToArray());
                    }
                }
                return inText;
            }
            catch (Exception Ex)
            {
                LogUtility.Logger.WriteLog(Ex.Message, "passwordEncrypt");
            }
            return inText;
        }

        /// <summary>
        /// Shows ProxyAuthenticationDlg modally over Parent, or unowned when Parent is null, and
        /// returns the entered user name, the password and whether Cancel was clicked. A wait
        /// cursor is switched back to the arrow first, so the pointer does not look busy while the
        /// user types.
        /// </summary>
        public static Tuple<string, string, bool> GetProxyCredentialsFromUser(System.Windows.Window Parent = null)
        {
            string strProxyUserName = string.Empty;
            string strProxyPassword = string.Empty;
            bool isCancelClicked = false;
            ProxyAuthenticationDlg ProxyCredentialUI = new ProxyAuthenticationDlg();
            if (null != ProxyCredentialUI)
            {
                ProxyCredentialUI.Owner = Parent;
                if (System.Windows.Input.Mouse.OverrideCursor == System.Windows.Input.Cursors.Wait)
                {
                    System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
                }
                ProxyCredentialUI.ShowDialog();
                Tuple<string, string> userNamePassword = ProxyCredentialUI.GetProxyUserNamePassword();
                strProxyUserName = userNamePassword.Item1;
                strProxyPassword = userNamePassword.Item2;
                isCancelClicked = ProxyCredentialUI.IsCancelClicked;
            }
            return new Tuple<string, string, bool>( strProxyUserName,  strProxyPassword, isCancelClicked);
        }

        /// <summary>
        /// Reverses passwordEncrypt. Spaces are turned back into '+', which a Base64 string can
        /// contain, then the same key and IV derivation and UTF-16 decoding are applied. Invalid
        /// Base64 or a wrong key throws, is logged, and the input is returned with only the space
        /// replacement applied.
        /// </summary>
        public static string passwordDecrypt(string cryptTxt,
                              string key = "<ENCRYPTION_KEY>")
        {
            try
            {
                cryptTxt = cryptTxt.Replace(" ", "+");
                byte[] IVKeyBytes = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
                byte[] cypheredText = System.Convert.FromBase64String(cryptTxt);
                using (Aes aes = Aes.Create())
                {
                    var keybytes = new Rfc2898DeriveBytes(key, IVKeyBytes);
                    aes.Key = keybytes.GetBytes(32);
                    aes.IV = keybytes.GetBytes(16);
                    using (var memoryStream = new MemoryStream())
                    {
                        using (var cryptoStream = new CryptoStream(memoryStream, aes.CreateDecryptor(), CryptoStreamMode.Write))
                        {
                            cryptoStream.Write(cypheredText, 0, cypheredText.Length);
                            cryptoStream.Close();
                        }
                        cryptTxt = System.Text.Encoding.Unicode.GetString(memoryStream.ToArray());
                    }
                }
                return cryptTxt;
            }
            catch (Exception Ex)
            {
                LogUtility.Logger.WriteLog(Ex.Message, "passwordDecrypt");
            }
            return cryptTxt;
        }

        /// <summary>
        /// Reads InstalledLocation from HKLM in the 32-bit view. The executable name is appended
        /// with no separator, so the stored folder must end in a backslash for File.Exists to
        /// succeed. Item1 is true only when that file exists; Item2 and Item3 both carry the stored
        /// folder, and both are empty when the value is missing.
        /// </summary>
        public static Tuple<bool, string, string> IsSharpDeskInstalled()
        {
            object objRes = null;
            string strInboxPath = string.Empty;
            string strSharpDeskInstallPath = string.Empty;
            bool IsSharpDeskInstalled = false;
            RegistryWrapper objReg = new RegistryWrapper();
            objRes = objReg.Read(@"SOFTWARE\FenlaBex\Sharpdesk", "InstalledLocation", RegistryHive.LocalMachine);
            if (objRes != null)
            {
                string sharpDeskExePath = objRes.ToString() + @"Sharpdesk.exe";
                strInboxPath = objRes.ToString();
                if (File.Exists(sharpDeskExePath))
                {
                    IsSharpDeskInstalled = true;
                }

                strSharpDeskInstallPath = objRes.ToString();
            }
            return new Tuple<bool, string, string>(IsSharpDeskInstalled, strInboxPath, strSharpDeskInstallPath);
        }

        /// <summary>
        /// Keys of the timeout map; FTP is 0 and the rest follow in order up to ScanJobNotify at 6.
        /// </summary>
        public enum NSTTimeOutSettingsNode
        {
            FTP = 0,
            Ping,
            HTTP,
            Discovery,
            SNMP,
            DNS,
            ScanJobNotify
        }

        /// <summary>
        /// Fallback timeouts used when no settings file exists. HTTPVal equals the 60000 fallback
        /// in HttpWebRequestInitializer, which is applied to HttpWebRequest.Timeout in
        /// milliseconds.
        /// </summary>
        public enum NSTTimeoutSettingsDefault
        {
            FTPVal = 180000,
            PingVal = 2000,
            HTTPVal = 60000,
            Discovery = 1000,
            SNMPValQuery = 5000,
            DNS = 2000,
            ScanJobNotify = 30000
        }
        /// <summary>
        /// Reads the settings file on every call and returns the value for ReqNode, or defaultValue
        /// when the file is missing or does not deserialize. An enum value outside the listed nodes
        /// gives 0. Unlike PopulateNSTTimeoutSettings, it reads Protocols without a null check, so
        /// a file lacking that element throws out of this method.
        /// </summary>
        public static int QueryConfigValue(NSTTimeOutSettingsNode ReqNode, NSTTimeoutSettingsDefault defaultValue)
        {
            int nTimeOutValue = (int)defaultValue;
            string xmlFile = Path.Combine(NSTGetModuleFileName(), "NSTTimeOutSettingsXML.xml");
            if (File.Exists(xmlFile))
            {
                var timeOutSettings = (SerializeManager.XmlHelper.DeserializeFromFileWithIPSyncObj(xmlFile, typeof(SerializeManager.NSTTimeOutSettings)) as SerializeManager.NSTTimeOutSettings);
                if (timeOutSettings != null)
                {
                    switch (ReqNode)
                    {
                        case NSTTimeOutSettingsNode.FTP:
                            {
                                nTimeOutValue = timeOutSettings.Protocols.FTP;
                            }
                            break;
                        case NSTTimeOutSettingsNode.Ping:
                            {
                                nTimeOutValue = timeOutSettings.Protocols.Ping;
                            }
                            break;
                        case NSTTimeOutSettingsNode.HTTP:
                            {
                                nTimeOutValue = timeOutSettings.Protocols.Http;
                            }
                            break;
                        case NSTTimeOutSettingsNode.Discovery:
                            {
                                nTimeOutValue = timeOutSettings.Protocols.DiscoveryWait;
                            }
                            break;
                        case NSTTimeOutSettingsNode.SNMP:
                            {
                                nTimeOutValue = timeOutSettings.Protocols.SnmpTimeout.ValqueryTimeout;
                            }
                            break;
                        case NSTTimeOutSettingsNode.DNS:
                            {
                                nTimeOutValue = timeOutSettings.Protocols.DNSTimeout;
                            }
                            break;
                        case NSTTimeOutSettingsNode.ScanJobNotify:
                            {
                                nTimeOutValue = (int)timeOutSettings.Protocols.ScanJobNotify;
                            }
                            break;
                        default:
                            {
                                nTimeOutValue = 0;
                            }
                            break;
                    }
                }
            }
            return nTimeOutValue;
        }

        /// <summary>
        /// Process.GetCurrentProcess never returns null, so this returns the AppDomain base
        /// directory, the folder the settings XML is combined with.
        /// </summary>
        public static string NSTGetModuleFileName()
        {
            string strMyAssemblyPath = string.Empty;
            Process currentprocess = Process.GetCurrentProcess();
            if (null != currentprocess)
            {
                strMyAssemblyPath = AppDomain.CurrentDomain.BaseDirectory;
            }
            return strMyAssemblyPath;
        }

        /// <summary>
        /// Makes sure NSTTimeOutSettingsXML.xml exists, writing a default-constructed
        /// NSTTimeOutSettings into it if not, then fills a new map with seven entries from the
        /// file. If the file deserializes to null or has no Protocols, the map is returned empty
        /// rather than filled with defaults, so callers must handle missing keys.
        /// </summary>
        public static void PopulateNSTTimeoutSettings(out Dictionary<NSTTimeOutSettingsNode, int> NSTTimeoutSettingsMap)
        {
            string xmlFile = Path.Combine(NSTGetModuleFileName(), "NSTTimeOutSettingsXML.xml");
            if (!System.IO.File.Exists(xmlFile))
            {
                // The empty file is created and its handle released by the using block before the
                // serializer writes to the same path.
                using (System.IO.File.Open(xmlFile, System.IO.FileMode.Create)) { }
                SerializeManager.XmlHelper.SerializeToFileWithIPSyncObj(new SerializeManager.NSTTimeOutSettings(), xmlFile);
            }
            NSTTimeoutSettingsMap = new Dictionary<NSTTimeOutSettingsNode, int>();
            if (File.Exists(xmlFile))
            {
                var timeOutSettings = SerializeManager.XmlHelper.DeserializeFromFileWithIPSyncObj(xmlFile, typeof(SerializeManager.NSTTimeOutSettings)) as SerializeManager.NSTTimeOutSettings;
                if (null != timeOutSettings && null != timeOutSettings.Protocols)
                {
                    NSTTimeoutSettingsMap.Add(NSTTimeOutSettingsNode.Ping, timeOutSettings.Protocols.Ping);
                    NSTTimeoutSettingsMap.Add(NSTTimeOutSettingsNode.HTTP, timeOutSettings.Protocols.Http);
                    NSTTimeoutSettingsMap.Add(NSTTimeOutSettingsNode.FTP, timeOutSettings.Protocols.FTP);
                    NSTTimeoutSettingsMap.Add(NSTTimeOutSettingsNode.Discovery, timeOutSettings.Protocols.DiscoveryWait);
                    NSTTimeoutSettingsMap.Add(NSTTimeOutSettingsNode.SNMP, timeOutSettings.Protocols.SnmpTimeout.ValqueryTimeout);
                    NSTTimeoutSettingsMap.Add(NSTTimeOutSettingsNode.DNS, timeOutSettings.Protocols.DNSTimeout);
                    NSTTimeoutSettingsMap.Add(NSTTimeOutSettingsNode.ScanJobNotify, (int)timeOutSettings.Protocols.ScanJobNotify);
                    return;
                }
            }
            else
            {
                NSTTimeoutSettingsMap.Add(NSTTimeOutSettingsNode.Ping, (int)NSTTimeoutSettingsDefault.PingVal);
                NSTTimeoutSettingsMap.Add(NSTTimeOutSettingsNode.HTTP, (int)NSTTimeoutSettingsDefault.HTTPVal);
                NSTTimeoutSettingsMap.Add(NSTTimeOutSettingsNode.FTP, (int)NSTTimeoutSettingsDefault.FTPVal);
                NSTTimeoutSettingsMap.Add(NSTTimeOutSettingsNode.Discovery, (int)NSTTimeoutSettingsDefault.Discovery);
                NSTTimeoutSettingsMap.Add(NSTTimeOutSettingsNode.SNMP, (int)NSTTimeoutSettingsDefault.SNMPValQuery);
                NSTTimeoutSettingsMap.Add(NSTTimeOutSettingsNode.DNS, (int)NSTTimeoutSettingsDefault.DNS);
                NSTTimeoutSettingsMap.Add(NSTTimeOutSettingsNode.ScanJobNotify, (int)NSTTimeoutSettingsDefault.ScanJobNotify);
            }
        }
        /// <summary>
        /// Returns InboxPath from HKLM, or an empty string when the value is missing or the read
        /// throws.
        /// </summary>
        private static String GetInboxPathFromHKLM()
        {
            try
            {
                object objRes = null;
                RegistryWrapper objReg = new RegistryWrapper();
                objRes = objReg.Read(@"SOFTWARE\FenlaBex\Sharpdesk", "InboxPath", RegistryHive.LocalMachine);
                if (objRes != null)
                {
                    return objRes.ToString();
                }
            }
            catch (Exception Ex)
            {
                LogUtility.Logger.WriteLog(Ex.Message, "GetInboxPathFromHKLM()");
            }
            return string.Empty;
        }

        /// <summary>
        /// Lookup order: when HKLM CommonInboxPath equals "Y" in any case, the HKLM InboxPath;
        /// otherwise the current user's InboxPath; if that is missing, the user's Shell Folders
        /// "Personal" entry; otherwise an empty string. A CommonInboxPath of "y" with no HKLM
        /// InboxPath returns empty without trying the user's values. All reads use the 32-bit view.
        /// </summary>
        public static String GetDefaultPath()
        {
            string strdefaultPath = string.Empty;
            try
            {
                RegistryWrapper objReg = new RegistryWrapper();
                object objRes = null;

                objRes = objReg.Read(@"SOFTWARE\FenlaBex\Sharpdesk", "CommonInboxPath", RegistryHive.LocalMachine);
                if (objRes != null && objRes.ToString().Equals("Y", StringComparison.OrdinalIgnoreCase))
                {
                    strdefaultPath = GetInboxPathFromHKLM();
                    return strdefaultPath;
                }
                object objCurrUserRes = null;
                objCurrUserRes = objReg.Read(@"SOFTWARE\FenlaBex\SharpDesk", "InboxPath", RegistryHive.CurrentUser);
                if (objCurrUserRes == null)
                {
                    objCurrUserRes = objReg.Read(@"Software\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Personal", RegistryHive.CurrentUser);
                    if (objCurrUserRes != null)
                    {
                        strdefaultPath = objCurrUserRes.ToString();
                        return strdefaultPath;
                    }
                }
                else
                {
                    strdefaultPath = objCurrUserRes.ToString();
                }
            }
            catch (Exception Ex)
            {
                LogUtility.Logger.WriteLog(Ex.Message, "GetDefaultPath()");
            }
            return strdefaultPath;
        }

        /// <summary>
        /// Loads NstConfig.xml from path, or from the default app-data location when path is null
        /// or empty. A missing file, or one that deserializes to null, is replaced by a default
        /// entry written back to the same path. Its single user has the current Windows account
        /// name as Prefix, and its ThemeIndex "2" selects the gray theme in MessageWindow. An
        /// exception is logged and the method returns whatever was built so far, possibly null.
        /// </summary>
        public static SerializeManager.NstConfigEntry GetNSTConfigData(string path = null)
        {
            SerializeManager.NstConfigEntry nstConfigEntry = null;
            try
            {
                string nstconfig = path;
                if (string.IsNullOrEmpty(nstconfig))
                {
                    nstconfig = SerializeManager.FileHelper.GetNstAppDataPath(NSTVERSION, "NstConfig.xml", true);
                }

                var curuser = System.Security.Principal.WindowsIdentity.GetCurrent().Name;
                if (System.IO.File.Exists(nstconfig))
                {
                    nstConfigEntry = SerializeManager.XmlHelper.DeserializeFromFileWithIPSyncObj(nstconfig, typeof(SerializeManager.NstConfigEntry)) as SerializeManager.NstConfigEntry;
                }

                if (nstConfigEntry == null)
                {
                    nstConfigEntry = new SerializeManager.NstConfigEntry();
                    nstConfigEntry.CPOCredentialSaveCheck = "false";
                    nstConfigEntry.CPOUsername = ""; nstConfigEntry.CPOPassword = "";
                    nstConfigEntry.CpoProxyOption = "2";
                    nstConfigEntry.CpoProxyHost = ""; nstConfigEntry.CpoProxyUserName = "";
                    nstConfigEntry.CpoProxyPassword = "";
                    nstConfigEntry.ThemeIndex = "2";
                    nstConfigEntry.IsCPOEnabled = "false";
                    nstConfigEntry.nstConfig = new SerializeManager.NstConfig();

                    var users = nstConfigEntry.nstConfig.users;
                    var defaultUser = new SerializeManager.ConfigUser();
                    defaultUser.Initial = string.Empty;
                    defaultUser.Prefix = curuser;
                    defaultUser.RunWizard = true;
                    defaultUser.DisplayAgain = true;
                    defaultUser.PromptDuringLogin = "No";
                    users.Add(defaultUser);
                    // Overwrites the path, so a file that existed but deserialized to null is
                    // replaced by these defaults.
                    SerializeManager.XmlHelper.SerializeToFileWithIPSyncObj(nstConfigEntry, nstconfig);
                }
            }
            catch (Exception exMsg)
            {
                LogUtility.Logger.WriteLog(exMsg.Message, "GetNSTConfigData");
            }
            return nstConfigEntry;
        }
    }
}
