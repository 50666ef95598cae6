/*
 * Builds the form-style POST bodies that add, update or delete a profile on a copier, and also
 * probes the copier's HTTP and HTTPS settings. The constructor loads the response XML saved for
 * that copier's address, registers every namespace prefix in it, and picks a code page from its
 * XML declaration or from the keyboard locale. GetPostData reads the profile and the active FTP
 * user from NSTData.xml and encodes each value according to the MfpModel. It then asks one of the
 * two template builders to take field names from the response XML, and falls back to fixed field
 * names when the template yields nothing. The remaining public methods work on their own: they
 * query port numbers over SOAP, pick a local IP address and test whether HTTPS answers.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.XPath;
using LogUtility;
using SerializeManager;

namespace ProfileOperations
{
    public class ProfileData
    {
        #region DLL Imports
        /// <summary>
        /// GetCodePageFromKeyBoardLayout calls this with LOCALE_RETURN_NUMBER, so the locale value
        /// arrives as a number in lpLCData rather than as text; the int return value is discarded
        /// there and only lpLCData is checked.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern int GetLocaleInfo(Int32 locale, Int32 lcType, out UInt32 lpLCData, Int32 cchData);

        /// <summary>
        /// Passing thread id 0 returns the layout handle of the calling thread; only its low word,
        /// the language identifier, is used.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern IntPtr GetKeyboardLayout(uint idThread);

        /// <summary>
        /// Keeps the low 16 bits of the handle, e.g. 0x04090409 gives 0x0409.
        /// </summary>
        private static int LOWORD(IntPtr val)
        {
            return (int)val.ToInt64() & 0xFFFF;
        }

        /// <summary>
        /// Packs a 16-bit language id and a 4-bit sort id into a locale id, masking away higher
        /// bits of either input: languageID 0x0409 with sortID 0 gives 0x00000409.
        /// </summary>
        private static int MAKELCID(int languageID, int sortID)
        {
            return (0xFFFF & languageID) | ((0xF & sortID) << 16);
        }

        /// <summary>
        /// Places the sub-language from bit 10 upward and the primary language in the low bits,
        /// e.g. primary 0x09 with sub 0x01 gives 0x0409.
        /// </summary>
        private static int MAKELANGID(int primaryLang, int subLang)
        {
            return ((ushort)subLang << 10) | (ushort)primaryLang;
        }
        #endregion

        #region Constant Declarations
        /// <summary>
        /// Win32 locale query codes: the first asks for the default ANSI code page and the second
        /// for the default OEM code page; LOCALE_RETURN_NUMBER is OR-ed in so that the answer comes
        /// back numeric.
        /// </summary>
        private const int LOCALE_IDEFAULTANSICODEPAGE = 0x00001004;
        private const int LOCALE_IDEFAULTCODEPAGE = 0x0000000B;
        private const int LOCALE_RETURN_NUMBER = unchecked((int)0x20000000);
        private const int SORT_DEFAULT = 0x0;              // sorting default
        /// <summary>
        /// Version string handed to FileHelper.GetNstAppDataPath when the constructor builds both
        /// the response-file folder and the NSTData.xml path.
        /// </summary>
        private const string NSTVERSION = "2.0.10";
        #endregion

        #region private members
        /// <summary>
        /// Response XML loaded by the constructor; both POST builders read their field-name
        /// templates from it. After a failed load it holds an empty document rather than null, and
        /// it is null only after the parameterless constructor.
        /// </summary>
        private XmlDocument _soapXmlContent;
        /// <summary>
        /// Prefix map built from every namespace declaration in the response file; the legacy
        /// builder needs its ftp prefix for the ftp:USER and ftp:PASSWORD lookups.
        /// </summary>
        private XmlNamespaceManager _soapXmlContentNS;
        private string _ipAddress;
        private bool _isHttpsenabled;
        private string _UpdateHttpData;
        /// <summary>
        /// Code page that CodeConvert targets; 0 makes CodeConvert fail, which the encoders treat
        /// as "use the text unconverted". It is set from the response file and forced to 65001
        /// (UTF-8) by the OptraDvcr branch of GetUrlEncodedString.
        /// </summary>
        private uint _MFPCodePage;
        private string _AddHttpData;
        private string _DelHttpData;
        private string _ReponseFile;
        /// <summary>
        /// Path of NSTData.xml, which holds the profiles, the service port and the users. It stays
        /// empty after the parameterless constructor, so GetInfoFromProfileNode then finds no file
        /// and changes nothing.
        /// </summary>
        private string _nstDataXML = string.Empty;
        private static string UserNode = string.Empty;
        #endregion

        #region properties        

        public static string userNode { get => UserNode; set => UserNode = value; }
        public string UpdateHttpData { get => _UpdateHttpData; set => _UpdateHttpData = value; }
        public string AddHttpData { get => _AddHttpData; set => _AddHttpData = value; }
        public string DelHttpData { get => _DelHttpData; set => _DelHttpData = value; }        

        #endregion

        /// <summary>
        /// Derives the response file path from the copier address and loads that file at once, so
        /// every later builder call works on the state captured here; a missing or invalid file is
        /// only logged.
        /// </summary>
        public ProfileData(string copierIP)
        {
            _ipAddress = copierIP;
            // Colons become dots so that an IPv6 address fits in a file name, e.g. fe80::1 becomes
            // fe80..1; addresses without colons are unchanged. The altered value is used only for
            // the file name.
            _ipAddress = _ipAddress.Replace(":", ".");
            string nstFolderPath = FileHelper.GetNstAppDataPath(NSTVERSION, "", false);
            string responseFileName = $"{nstFolderPath}\\{_ipAddress}_SoapResponse.xml";
            _ReponseFile = responseFileName;
            // Reset before loading so that a failed load leaves the code page at 0 and CodeConvert
            // then reports failure.
            _MFPCodePage = 0;

            LoadMFPResponseFile(_ReponseFile);
            _nstDataXML = FileHelper.GetNstAppDataPath(NSTVERSION, "NSTData.xml", true);
        }
        /// <summary>
        /// Loads the response file, registers its namespaces and sets _MFPCodePage. Returns true on
        /// success; on any exception it logs and returns false, leaving the fields as far as the
        /// steps got.
        /// </summary>
        private bool LoadMFPResponseFile(string ReponseFile)
        {
            try
            {
                // The document object is created before Load, so if Load throws the field holds an
                // empty document; the builders then find no template nodes and return empty
                // strings.
                _soapXmlContent = new XmlDocument();
                _soapXmlContent.Load(ReponseFile);

                _soapXmlContentNS = new XmlNamespaceManager(_soapXmlContent.NameTable);
                XPathNavigator navigator = _soapXmlContent.CreateNavigator();

                // Visits every element in document order and adds the namespaces declared on that
                // element itself, not inherited ones, so prefixes declared deep in the response
                // can be used in later XPath queries.
                while (navigator.MoveToFollowing(XPathNodeType.Element))
                {
                    foreach (var namespaceInScope in navigator.GetNamespacesInScope(XmlNamespaceScope.Local))
                    {
                        string prefix = namespaceInScope.Key;

                        // XPath cannot address a default namespace without a prefix, so the empty
                        // prefix is registered as DEFAULT.
                        if (string.IsNullOrEmpty(prefix))
                        {
                            prefix = "DEFAULT";
                        }
                        _soapXmlContentNS.AddNamespace(prefix, namespaceInScope.Value);
                    }
                }

                // GetCodepage returns 0 when neither the XML declaration nor the keyboard locale
                // yields a code page; UTF-8 (65001) is used in that case.
                _MFPCodePage = GetCodepage();
                if (0 == _MFPCodePage)
                {
                    _MFPCodePage = 65001;
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.Message, nameof(LoadMFPResponseFile));
            }

            return false;
        }

        /// <summary>
        /// Leaves the response document null, the code page at 0 and the NSTData path empty; the
        /// template builders then return empty strings and GetPostData uses its fixed field names.
        /// </summary>
        public ProfileData() { }
       
        #region code conversion

        // Codeconvert from UTF-8 to Japanese language c-code
        private bool CodeConvert(out string pszResult, string pszOriginal, uint uiCodePage)
        {
            // Converts the UTF-8 bytes of pszOriginal to uiCodePage bytes and decodes them again
            // with that code page. The result is a string holding only characters that code page
            // can represent; the rest become the encoding's replacement. Example: "é" with 28591
            // goes C3 A9 → E9 → "é". Returns false with an empty result for code page 0, for null
            // or empty input, or after any exception.
            pszResult = string.Empty;

            try
            {
                if (0 != uiCodePage && false == string.IsNullOrEmpty(pszOriginal))
                {
                    Encoding enc = Encoding.GetEncoding((int)uiCodePage);
                    Encoding bin = Encoding.UTF8;

                    if (null != bin && null != enc)
                    {
                        byte[] bytes = bin.GetBytes(pszOriginal);
                        byte[] output = Encoding.Convert(bin, enc, bytes);

                        pszResult = enc.GetString(output);
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.Message, nameof(CodeConvert));
            }

            return false;
        }

        // Codeconvert from language c-code to utf-8
        private string ConvertToUTF8(string original, int currentCodepage)
        {
            // GetEncoding runs first, so a code page the runtime cannot resolve throws to the
            // caller's catch; the text returned is original after a UTF-8 encode and decode.
            Encoding enc = Encoding.GetEncoding(currentCodepage);
            Encoding utf8 = Encoding.UTF8;
            string pszResult = string.Empty;

            if (null != enc && null != utf8)
            {
                byte[] bytes = utf8.GetBytes(original);
                pszResult = utf8.GetString(bytes);
                return pszResult;
            }
            return string.Empty;
        }

        private string GetUriFromSoapResponse(string ipAddress, ProfileOpCode opcode)
        {
            // Returns the text of the url child of the first profile-add, profile-update or
            // profile-del element for the opcode. Any other opcode, or an element without
            // children, gives an empty string; only XmlException is caught here.
            string uri = string.Empty;
            try
            {
                XmlNodeList nodes;
                switch (opcode)
                {
                    case ProfileOpCode.Add:
                        nodes = _soapXmlContent.GetElementsByTagName("profile-add");
                        break;
                    case ProfileOpCode.Update:
                        nodes = _soapXmlContent.GetElementsByTagName("profile-update");
                        break;
                    case ProfileOpCode.Delete:
                        nodes = _soapXmlContent.GetElementsByTagName("profile-del");
                        break;
                    default:
                        return uri;
                }
                if (nodes.Item(0).HasChildNodes)
                {
                    uri = nodes.Item(0).SelectSingleNode("url").InnerText.ToString();
                }
            }
            catch (XmlException xmlEx)
            {
                Logger.WriteLog(xmlEx.Message, nameof(GetUriFromSoapResponse));
            }
            return uri;
        }

        /// <summary>
        /// Converts the text with CodeConvert, then applies WebUtility.UrlEncode, which turns a
        /// space into + and other reserved or non-ASCII characters into UTF-8 %XX, e.g. "Scan
        /// 1&amp;2" gives "Scan+1%262". OptraDvcr forces code page 65001; other models use
        /// _MFPCodePage and encode the original text when conversion fails. Exceptions are logged
        /// and give an empty string.
        /// </summary>
        private string GetUrlEncodedString(string StringToEncode, MfpModel mfpType, bool bConvertToUTF8 = false)
        {
            string resultString = string.Empty;
            try
            {
                if (mfpType == MfpModel.OptraDvcr)
                {
                    string ST_A_Language = String.Empty;
                    // The assignment stays on the instance, so any later call on the same object
                    // for another model also converts with 65001.
                    _MFPCodePage = 65001;//For widestring(unicode =1200) lot
                    bool bRsult = CodeConvert(out ST_A_Language, StringToEncode, _MFPCodePage);
                    // When conversion fails, ST_A_Language is empty, so OptraDvcr values that
                    // cannot be converted, empty input included, encode to an empty string.
                    if (bConvertToUTF8 && bRsult)
                    {
                        StringToEncode = ConvertToUTF8(ST_A_Language, (int)_MFPCodePage);
                        resultString = WebUtility.UrlEncode(StringToEncode);
                    }
                    else
                    {
                        resultString = WebUtility.UrlEncode(ST_A_Language);
                    }
                }
                else
                {
                    string ST_A_Language = String.Empty;
                    // With _MFPCodePage at 0, or with empty input, CodeConvert fails and the
                    // original text is encoded unchanged.
                    if (false == CodeConvert(out ST_A_Language, StringToEncode, _MFPCodePage))
                    {
                        resultString = WebUtility.UrlEncode(StringToEncode);
                    }
                    else
                    {
                        resultString = WebUtility.UrlEncode(ST_A_Language);
                    }
                }
            }
            catch (EncoderFallbackException encoderEx)
            {
                Logger.WriteLog(encoderEx.Message, nameof(GetUrlEncodedString));
            }
            catch (Exception exception)
            {
                Logger.WriteLog(exception.Message, nameof(GetUrlEncodedString));
            }
            return resultString;
        }

        //when we select legacy mfp the current profile name and profile initial are always in unicode.format.So below func
        //is an exception for legacy mfp which gets triggered only when we try to edit profile.
        private string GetUrlEncodedString_LegacyMFP(string StringToEncode, MfpModel mfpType, bool bConvertToUTF8 = false)
        {
            // Produces the value form used by the Cprxml templates: percent signs escaped,
            // Regex.Escape applied, then backslashes dropped and plus signs escaped; any other
            // model gets an empty string. Example with a nonzero code page: "A+B 50%" → "A+B
            // 50%25" → escaped "A\+B\ 50%25" → "A+B 50%25" → "A%2B 50%25"; spaces stay literal.
            string resultString = string.Empty;
            try
            {
                if (mfpType == MfpModel.Cprxml)
                {
                    string ST_A_Language = String.Empty;
                    // Runs before the + replacement below so that the %2B it inserts is not
                    // escaped again into %252B.
                    StringToEncode = StringToEncode.Replace("%", "%25");
                    if (false == CodeConvert(out ST_A_Language, StringToEncode, _MFPCodePage))
                    {
                        // Without a conversion the escaped text is returned with its backslashes
                        // and with plus signs left as they are, unlike the branch below.
                        resultString = System.Text.RegularExpressions.Regex.Escape(StringToEncode);
                    }
                    else
                    {
                        resultString = System.Text.RegularExpressions.Regex.Escape(ST_A_Language);
                        // Removing every backslash undoes Regex.Escape and leaves metacharacters
                        // as literal characters; backslashes that were already in the input are
                        // removed as well.
                        if (resultString.Contains(@"\"))
                        {
                            resultString = resultString.Replace(@"\", "");
                        }
                        if (resultString.Contains("+"))
                        {
                            resultString = resultString.Replace("+", "%2B");
                        }
                    }
                }
            }
            catch (EncoderFallbackException eEx)
            {
                Logger.WriteLog(eEx.Message, nameof(GetUrlEncodedString_LegacyMFP));
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.Message, nameof(GetUrlEncodedString_LegacyMFP));
            }
            return resultString;
        }
        #endregion

        #region post data for legacy and latest mfp

        /// <summary>
        /// Builds the POST body for adding, updating or deleting a profile on the copier.
        /// Operations other than delete first read the initial, process dir, port and FTP
        /// credentials from NSTData.xml. Each value is encoded for the model, then the model's
        /// template builder is tried before the fixed field layout; models other than OptraDvcr and
        /// Cprxml get an empty string. Operation.ToString() must stay "Add", "Update" or "Delete",
        /// because the builders switch on those strings.
        /// </summary>
        public string GetPostData(ProfileOpCode Operation, string sProfileName, string sCopierIP, MfpModel model, string hostAddress)
        {
            string sReturnPostData = string.Empty;
            string EncodedProfileName = string.Empty;
            string EncodedInitial = string.Empty;
            string initial = string.Empty;
            string processDir = string.Empty;
            string portNumber = string.Empty;
            string username = string.Empty;
            string password = string.Empty;
            string EncodedProcessDir = string.Empty;
            string EncodedPortNumber = string.Empty;
            string EncodedUsername = string.Empty;
            string EncodedPassword = string.Empty;
            // Delete needs only the profile name, so the other values stay empty.
            if (ProfileOpCode.Delete != Operation)
            {
                GetInfoFromProfileNode(sProfileName, ref initial, ref processDir, ref portNumber, ref username, ref password);
            }

            // All OptraDvcr values go through GetUrlEncodedString; only the name and the initial
            // skip the extra UTF-8 step.
            if (model == MfpModel.OptraDvcr)
            {
                EncodedProfileName = GetUrlEncodedString(sProfileName, model);
                EncodedInitial = GetUrlEncodedString(initial, model);
                EncodedProcessDir = GetUrlEncodedString(processDir, model, bConvertToUTF8: true);
                EncodedPortNumber = GetUrlEncodedString(portNumber, model, bConvertToUTF8: true);
                EncodedUsername = GetUrlEncodedString(username, model, bConvertToUTF8: true);
                EncodedPassword = GetUrlEncodedString(password, model, bConvertToUTF8: true);
            }
            else
            {
                // The name, initial and credentials use the Cprxml escaping, while the process dir
                // and the port are URL-encoded with the response file's code page.
                EncodedProfileName = GetUrlEncodedString_LegacyMFP(sProfileName, model);
                EncodedInitial = GetUrlEncodedString_LegacyMFP(initial, model);
                EncodedProcessDir = GetUrlEncodedString(processDir, model);
                EncodedPortNumber = GetUrlEncodedString(portNumber, model);
                EncodedUsername = GetUrlEncodedString_LegacyMFP(username, model);
                EncodedPassword = GetUrlEncodedString_LegacyMFP(password, model);
            }

            // WebUtility.UrlEncode already turns & into %26, so this step mainly affects the raw
            // username used by the OptraDvcr fallback and the Cprxml-escaped values, which keep &
            // literal; an unescaped & would split the form field.
            if (username.Contains("&") || EncodedUsername.Contains("&"))
            {
                username = username.Replace("&", "%26");
                EncodedUsername = EncodedUsername.Replace("&", "%26");
            }
            if (password.Contains("&") || EncodedPassword.Contains("&"))
            {
                password = password.Replace("&", "%26");
                EncodedPassword = EncodedPassword.Replace("&", "%26");
            }
            if (model == MfpModel.OptraDvcr)
            {
                sReturnPostData = GetPostURlForLatestMFP(Operation.ToString(), EncodedProfileName, EncodedInitial, EncodedProcessDir, EncodedPortNumber, EncodedUsername, EncodedPassword, hostAddress, sCopierIP);
                // An empty result means the response file gave no usable template (no document or
                // node, more than one node, or an exception), so the fixed field names below are
                // used.
                if (String.IsNullOrEmpty(sReturnPostData))
                {
                    switch (Operation)
                    {
                        case ProfileOpCode.Add:
                            // This fallback puts the raw processDir, portNumber and username (with
                            // & already replaced) next to the encoded name, initial and password.
                            sReturnPostData = "ggt_textbox(4)=" + EncodedProfileName + "&" + "ggt_textbox(5)=" + EncodedInitial + "&" +
                            "ggt_textbox(11)=" + processDir + "&" + "ggt_textbox(9)=" + hostAddress + "&" +
                            "ggt_textbox(10)=" + portNumber + "&" + "ggt_textbox(16)=" + username + "&" + "ggt_textbox(17)=" + EncodedPassword + "&" + "action=desksubmitbtn";
                            break;

                        case ProfileOpCode.Update:
                            sReturnPostData = "ggt_textbox(4)=" + EncodedProfileName + "&" + "ggt_textbox(5)=" + EncodedInitial + "&" +
                            "ggt_textbox(11)=" + processDir + "&" + "ggt_textbox(9)=" + hostAddress + "&" +
                            "ggt_textbox(10)=" + portNumber + "&" + "ggt_textbox(16)=" + username + "&" + "ggt_textbox(17)=" + EncodedPassword + "&" + "action=desksubmitbtn";
                            break;

                        case ProfileOpCode.Delete:
                            // Example: profile "Scan 1" encodes to Scan+1, which gives
                            // ggt_textbox(1)=Scan+1&action=deletebtn.
                            sReturnPostData = "ggt_textbox(1)=" + EncodedProfileName + "&" + "action=deletebtn";
                            break;
                    }
                }
            }
            else if (model == MfpModel.Cprxml)
            {
                // Same pattern for Cprxml: the HTTPPROFILE template is tried first, and the fixed
                // names are used when it yields nothing.
                sReturnPostData = GetPostURlForLegacyMFP(Operation.ToString(), EncodedProfileName, EncodedInitial, EncodedProcessDir, EncodedPortNumber, EncodedUsername, EncodedPassword, hostAddress, sCopierIP);
                if (String.IsNullOrEmpty(sReturnPostData))
                {
                    switch (Operation)
                    {
                        case ProfileOpCode.Add:
                            sReturnPostData = "deskprofilename=" + EncodedProfileName + "&" + "initial=" + EncodedInitial +
                            "&" + "processdir=" + processDir + "&" + "deskaddress=" + hostAddress +
                            "&" + "deskportnum=" + portNumber + "&" + "deskuser=" + EncodedUsername + "&" + "deskpass=" + EncodedPassword;
                            break;

                        case ProfileOpCode.Update:
                            // Update differs from Add only in the name of the profile-name field.
                            sReturnPostData = "deskprofilename2=" + EncodedProfileName + "&" + "initial=" + EncodedInitial +
                            "&" + "processdir=" + processDir + "&" + "deskaddress=" + hostAddress +
                            "&" + "deskportnum=" + portNumber + "&" + "deskuser=" + EncodedUsername + "&" + "deskpass=" + EncodedPassword;
                            break;

                        case ProfileOpCode.Delete:
                            sReturnPostData = "profname=" + EncodedProfileName + "&" + "B1=Yes";
                            break;
                    }
                }
            }
            return sReturnPostData;
        }

        /// <summary>
        /// Fills the ref values from the first Profile in NSTData.xml whose Name equals ProfileName
        /// exactly, with case counting. It expects NSTData/Profiles, NSTData/Service/Port,
        /// ActiveFTPUsers and Users to exist. If the file is missing or no profile matches, the ref
        /// values stay as they were passed in.
        /// </summary>
        public void GetInfoFromProfileNode(string ProfileName, ref string initial, ref string processdir, ref string port, ref string username, ref string password)
        {
            // To get initial value from node
            XmlDocument nstXMLDoc = new XmlDocument();
            if (File.Exists(_nstDataXML))
            {
                nstXMLDoc.Load(_nstDataXML);
                XmlElement root = nstXMLDoc.DocumentElement;
                var nameNodes = root.SelectSingleNode("/NSTData/Profiles").SelectNodes("Profile");
                foreach (XmlNode node in nameNodes)
                {
                    if (node.SelectSingleNode("Name").InnerText.ToString() == ProfileName)
                    {
                        initial = node.SelectSingleNode("Initial").InnerText.ToString();
                        string configuredPort = root.SelectSingleNode("/NSTData/Service/Port").InnerText.ToString();
                        // An empty Port element falls back to 4687.
                        if (String.IsNullOrEmpty(configuredPort))
                        {
                            port = "4687";
                        }
                        else
                        {
                            port = configuredPort;
                        }

                        string flow = node.SelectSingleNode("Flow").InnerText.ToString();
                        // The flow value is upper-cased and placed inside braces between a fixed
                        // prefix and a fixed suffix, e.g. flow ab12 gives f={AB12}.
                        processdir = "uri:scan/nst@@f={" + flow.ToUpper() + "}@h=001372883cba";
                        string activeFTPUser = root.SelectSingleNode("/NSTData/Service/ActiveFTPUsers").InnerText.ToString();
                        var usernameNodes = root.SelectSingleNode("/NSTData/Service/Users").SelectNodes("User");
                        // The loop does not stop at a match, so if several User ids equal
                        // ActiveFTPUsers the last one supplies the name and password; with no
                        // match both stay as they were passed in.
                        foreach (XmlNode unode in usernameNodes)
                        {
                            if (unode.Attributes.GetNamedItem("id").Value.ToString() == activeFTPUser)
                            {
                                username = unode.SelectSingleNode("Name").InnerText.ToString();
                                password = unode.SelectSingleNode("Password").InnerText.ToString();
                            }
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Posts a get_information SOAP request to /mfpif-service and returns the raw response
        /// text. On any failure (bad address, network or HTTP error) it logs and returns an empty
        /// string. protocol is the URL scheme, e.g. http or https.
        /// </summary>
        public string GethtppsPortNumbersUsingSoap(string ipAddress, string protocol)
        {
            string soapResponseContent = string.Empty;
            string urlAddress = string.Empty;
            try
            {
                if (ipAddress.Contains("."))  // for ipv4 address
                {
                    urlAddress = protocol + "://" + ipAddress + "/mfpif-service";
                }
                else
                {
                    urlAddress = protocol + "://" + "[" + ipAddress + "]" + "/mfpif-service";
                }
                // The four request paths ask for the HTTPS enable flag and port and the HTTP
                // enable flag and port; GetPortNumberFromSoapResponse reads only the two ports.
                string soapXmlContent = "<soap:Envelope " +
                "xmlns:soap='http://schemas.xmlsoap.org/soap/envelope/'>" +
                    "<soap:Body><get_information " +
                    "xmlns='urn:schemas-sharp-jp:service:mfp-1-1'>" +
                    "<requests>" +
                    "<request>" + "/system-setting/network/security/service-control/httpsd" + "</request>" +
                    "<request>" + "/system-setting/network/security/service-control/httpsd-port" + "</request>" +
                    "<request>" + "/system-setting/network/security/service-control/httpd" + "</request>" +
                    "<request>" + "/system-setting/network/security/service-control/httpd-port" + "</request>" +
                    "</requests>" +
                    "</get_information>" +
                    "</soap:Body>" +
                    "</soap:Envelope>";
                var utfEncode = new UTF8Encoding();
                byte[] postBytes = utfEncode.GetBytes(soapXmlContent);
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(urlAddress);
                request.Method = "POST";
                request.Accept = "text/html, application/xhtml+xml, */*";
                request.ContentType = "application/x-www-form-urlencoded";
                request.Headers["Accept-Language"] = "en-US";
                request.Headers["SOAPAction"] = "POST";
                // The request stream is closed before GetResponse so that the whole body has been
                // written when the response is requested.
                using (Stream requestStream = request.GetRequestStream())
                {
                    requestStream.Write(postBytes, 0, postBytes.Length);
                }
                using (var webResponse = request.GetResponse())
                {
                    using (StreamReader readerResponse = new StreamReader(webResponse.GetResponseStream(), Encoding.UTF8))
                    {
                        soapResponseContent = readerResponse.ReadToEnd();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.Message, "GetOsaPortNumbersUsingSoap");
            }
            return soapResponseContent;
        }

        /// <summary>
        /// Extracts (http port, https port) from a get_information response. For each request
        /// element whose text is the httpd-port or httpsd-port path, the port is the text of
        /// value/httpd-port or value/httpsd-port under the same parent. A missing entry leaves that
        /// item empty, and so does XML that fails to parse, including the empty string from a
        /// failed query.
        /// </summary>
        public Tuple<string, string> GetPortNumberFromSoapResponse(string soapResponseContent)
        {
            string httpPort = "";
            string httpsPort = "";
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(soapResponseContent);
                var requestNodeList = xmlDoc.GetElementsByTagName("request");
                if (requestNodeList.Count > 0)
                {
                    foreach (XmlNode requestNode in requestNodeList)
                    {
                        if (requestNode.InnerText.Equals("/system-setting/network/security/service-control/httpd-port"))
                        {
                            // ".." steps up to the request's parent, so a parent holding
                            // <request>…/httpd-port</request> and
                            // <value><httpd-port>80</httpd-port></value> yields 80.
                            var httpPortNode = requestNode.SelectSingleNode("../value/httpd-port");
                            if (httpPortNode != null)
                            {
                                httpPort = httpPortNode.InnerText;
                            }
                        }
                        else if (requestNode.InnerText.Equals("/system-setting/network/security/service-control/httpsd-port"))
                        {
                            var httpsPortNode = requestNode.SelectSingleNode("../value/httpsd-port");
                            if (httpsPortNode != null)
                            {
                                httpsPort = httpsPortNode.InnerText;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.Message, nameof(GetPortNumberFromSoapResponse));
            }
            return new Tuple<string, string>(httpPort, httpsPort);
        }

        /// <summary>
        /// Returns the first address listed for this machine's host name that qualifies, IPv4 or
        /// IPv6 in whatever order DNS gives them; returns an empty string if none qualifies.
        /// </summary>
        public static string GetHostIpAddress()
        {
            string hostIpAddress = string.Empty;
            IPAddress[] IPGlobalProperties = Dns.GetHostAddresses(Dns.GetHostName());
            try
            {
                for (int nIPCounter = 0; nIPCounter < IPGlobalProperties.Length; nIPCounter++)
                {
                    IPAddress hostipaddress = IPGlobalProperties[nIPCounter];
                    // This check keeps loopback and IPv6 link-local addresses from ever being
                    // returned.
                    if (IPAddress.IsLoopback(hostipaddress) || hostipaddress.IsIPv6LinkLocal)
                        continue;

                    if (IPAddress.TryParse(hostipaddress.ToString(), out IPAddress IPGlobalProperty))
                    {
                        if (IPGlobalProperty.AddressFamily == AddressFamily.InterNetwork)
                        {
                            hostIpAddress = IPGlobalProperty.ToString();
                            return hostIpAddress;
                        }
                        else if (IPGlobalProperty.AddressFamily == AddressFamily.InterNetworkV6)
                        {
                            hostIpAddress = IPGlobalProperty.ToString();
                            return hostIpAddress;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.Message, nameof(GetHostIpAddress));
            }
            return hostIpAddress;
        }

        public static string GetHostIpAddressBasedOnAdapter()
        {
            return " ";
        }

        public static bool HttpsStatusForLegacyMFP(string ipAddress)
        {
            var sTargetUrl = string.Empty;
            bool bStatus = false;
            try
            {
                if (ipAddress.Contains(".")) //Evaluating for IPV4
                {
                    sTargetUrl = string.Format("{0}{1}", "https://", ipAddress);
                }
                else if (ipAddress.Contains(":")) //Evaluating for IPV6
                {
                    sTargetUrl = string.Format("{0}[{1}]", "https://", ipAddress);
                }
                HttpWebRequest req = (HttpWebRequest)HttpWebRequest.Create(sTargetUrl);
                using (HttpWebResponse res = (HttpWebResponse)req.GetResponse())
                {
                    if (res.StatusCode == HttpStatusCode.OK)
                    {
                        bStatus = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.Message, nameof(HttpsStatusForLegacyMFP));
                bStatus = false;
            }
            return bStatus;
        }

        /// <summary>
        /// For MfpModel 1 the HttpsStatus string stored in NSTData.xml decides, and only the exact
        /// text "true" counts; any other model is probed live with HttpsStatusForLegacyMFP. The
        /// scanner entry is matched by its exact IPAddress string, and the result is also kept in
        /// _isHttpsenabled.
        /// </summary>
        public bool GetHTTPSEnabledStatus(string ipAddress)
        {
            Scanner matchedMfpModel = (XmlHelper.DeserializeFromFileWithIPSyncObj(_nstDataXML, typeof(NSTData)) as NSTData).ScannerData.Items.FirstOrDefault(item => item.IPAddress == ipAddress);
            if (matchedMfpModel.MfpModel == 1)
            {
                if (matchedMfpModel.HttpsStatus == "true")
                    _isHttpsenabled = true;
                else
                    _isHttpsenabled = false;
            }
            else
            {
                if (HttpsStatusForLegacyMFP(ipAddress))
                    _isHttpsenabled = true;
                else
                    _isHttpsenabled = false;
            }
            return _isHttpsenabled;
        }

        /// <summary>
        /// Builds the Cprxml POST body from the /COPIER/HTTPPROFILE/ADD, UPDATE or DELETE node of
        /// the response file: the name attribute of each known child element becomes a field name,
        /// appended with its value in a fixed order. Returns empty when the document is null, the
        /// opcode has no node, or any step throws, for example on a child without a name attribute;
        /// GetPostData then falls back.
        /// </summary>
        private string GetPostURlForLegacyMFP(string opcode, string EncodedProfileName, string EncodedProfileInitial, string processDir, string FtpListenPort, string username, string password, string hostaddress, string IPaddress)
        {
            try
            {
                if (_soapXmlContent == null)
                {
                    return string.Empty;
                }
                XmlNode soapnode = null;
                string xmlBaseNode = string.Empty;
                switch (opcode)
                {
                    case "Add":
                        xmlBaseNode = "/COPIER/HTTPPROFILE/ADD";
                        soapnode = _soapXmlContent.SelectSingleNode("/COPIER/HTTPPROFILE/ADD");
                        break;

                    case "Update":
                        xmlBaseNode = "/COPIER/HTTPPROFILE/UPDATE";
                        soapnode = _soapXmlContent.SelectSingleNode("/COPIER/HTTPPROFILE/UPDATE");
                        break;

                    case "Delete":
                        xmlBaseNode = "/COPIER/HTTPPROFILE/DELETE";
                        soapnode = _soapXmlContent.SelectSingleNode("/COPIER/HTTPPROFILE/DELETE");
                        break;

                    default:
                        break;
                }
                // Example: PROFILENAME name=pn, PROFILESORT name=ps and BUTTONADD name=b value=""
                // give pn=Scan+1&ps=S&b=Yes.
                if (soapnode != null)
                {
                    string ProfileSortAction = String.Empty;
                    string ProfPathAction = String.Empty;
                    string HostIpAction = String.Empty;
                    string HostPortAction = String.Empty;
                    string ftpUserNmAction = String.Empty;
                    string ftpPwdAction = String.Empty;
                    string ProfNameXPath = String.Empty;
                    XmlNode ProfilenameAttribute = null;
                    XmlNode ProfileSortMethod = null;
                    string ProfileSortMethodName = String.Empty;
                    XmlNode ProfPathMethod = null;
                    string ProfPathMethodName = String.Empty;
                    XmlNode HostIpMethod = null;
                    string HostIpMethodName = String.Empty;
                    string ftpUserNmXPath = String.Empty;
                    XmlNode HostPortMethod = null;
                    string HostPortMethodName = String.Empty;
                    string ftpPwdXPath = String.Empty;
                    XmlNode InitialAttribute = null;
                    XmlNode SubmitAttribute = null;
                    XmlNode ftpUserNmMethod = null;
                    XmlNode ftpPwdMethod = null;
                    string ButtonDelXPath = String.Empty;
                    string ButtonDelXName = String.Empty;
                    string buttondelValue = String.Empty;
                    string ButtonAddURlAttribute = String.Empty;
                    string ButtonAddXpath = String.Empty;

                    // PROFILENAME is the only field added without a leading &, so the body starts
                    // with & when that element is absent.
                    ProfNameXPath = xmlBaseNode + "/PROFILENAME";
                    ProfilenameAttribute = _soapXmlContent.SelectSingleNode(ProfNameXPath);
                    if (ProfilenameAttribute != null)
                    {
                        ButtonAddURlAttribute = ProfilenameAttribute.Attributes.GetNamedItem("name").InnerText + "=" + EncodedProfileName;
                    }
                    ProfileSortMethodName = xmlBaseNode + "/PROFILESORT";
                    ProfileSortMethod = _soapXmlContent.SelectSingleNode(ProfileSortMethodName);
                    if (ProfileSortMethod != null)
                    {
                        ProfileSortAction = "&" + ProfileSortMethod.Attributes.GetNamedItem("name").InnerText;
                        ButtonAddURlAttribute = ButtonAddURlAttribute + ProfileSortAction + "=" + EncodedProfileInitial;
                    }
                    ProfPathMethodName = xmlBaseNode + "/PROFILEPATH";
                    ProfPathMethod = _soapXmlContent.SelectSingleNode(ProfPathMethodName);
                    if (ProfPathMethod != null)
                    {
                        ProfPathAction = "&" + ProfPathMethod.Attributes.GetNamedItem("name").InnerText;
                        ButtonAddURlAttribute = ButtonAddURlAttribute + ProfPathAction + "=" + processDir;
                    }
                    HostIpMethodName = xmlBaseNode + "/HOSTIP";
                    HostIpMethod = _soapXmlContent.SelectSingleNode(HostIpMethodName);
                    if (HostIpMethod != null)
                    {
                        HostIpAction = "&" + HostIpMethod.Attributes.GetNamedItem("name").InnerText;
                        ButtonAddURlAttribute = ButtonAddURlAttribute + HostIpAction + "=" + hostaddress;
                    }
                    HostPortMethodName = xmlBaseNode + "/HOSTPORT";
                    HostPortMethod = _soapXmlContent.SelectSingleNode(HostPortMethodName);
                    if (HostPortMethod != null)
                    {
                        HostPortAction = "&" + HostPortMethod.Attributes.GetNamedItem("name").InnerText;
                        ButtonAddURlAttribute = ButtonAddURlAttribute + HostPortAction + "=" + FtpListenPort;
                    }
                    // These two lookups use the ftp prefix from _soapXmlContentNS; if the response
                    // file never declared that prefix, SelectSingleNode throws and the method
                    // returns empty through the catch.
                    ftpUserNmXPath = xmlBaseNode + "/ftp:USER";
                    ftpUserNmMethod = _soapXmlContent.SelectSingleNode(ftpUserNmXPath, _soapXmlContentNS);
                    if (ftpUserNmMethod != null)
                    {
                        ftpUserNmAction = "&" + ftpUserNmMethod.Attributes.GetNamedItem("name").InnerText;
                        ButtonAddURlAttribute = ButtonAddURlAttribute + ftpUserNmAction + "=" + username;
                    }
                    ftpPwdXPath = xmlBaseNode + "/ftp:PASSWORD";
                    ftpPwdMethod = _soapXmlContent.SelectSingleNode(ftpPwdXPath, _soapXmlContentNS);
                    if (ftpPwdMethod != null)
                    {
                        ftpPwdAction = "&" + ftpPwdMethod.Attributes.GetNamedItem("name").InnerText;
                        ButtonAddURlAttribute = ButtonAddURlAttribute + ftpPwdAction + "=" + password;
                    }
                    InitialAttribute = _soapXmlContent.SelectSingleNode(xmlBaseNode);
                    if (InitialAttribute != null)
                    {
                        var action = InitialAttribute.Attributes.GetNamedItem("action").InnerText;
                    }
                    SubmitAttribute = _soapXmlContent.SelectSingleNode(xmlBaseNode);
                    if (SubmitAttribute != null)
                    {
                        var submit = SubmitAttribute.Attributes.GetNamedItem("submit").InnerText;
                    }
                    ButtonDelXName = xmlBaseNode + "/BUTTONDEL";
                    var ButtonDel = _soapXmlContent.SelectSingleNode(ButtonDelXName);
                    if (ButtonDel != null)
                    {
                        var nodename = ButtonDel.Attributes.GetNamedItem("name");
                        if (nodename != null)
                        {
                            ButtonDelXPath = "&" + nodename.InnerText;
                            var initialValue = ButtonDel.Attributes.GetNamedItem("value");
                            // Yes is sent only when the value attribute exists and is empty; in
                            // every other case the field is sent with an empty value.
                            if ((initialValue != null) && (String.IsNullOrEmpty(initialValue.InnerText)))
                            {
                                buttondelValue = "Yes";
                            }
                            ButtonAddURlAttribute = ButtonAddURlAttribute + ButtonDelXPath + "=" + buttondelValue;
                        }
                    }

                    // buttondelValue is shared with the BUTTONDEL step, so a BUTTONADD without a
                    // value attribute repeats whatever that step chose.
                    ButtonDelXName = xmlBaseNode + "/BUTTONADD";
                    var ButtonAdd = _soapXmlContent.SelectSingleNode(ButtonDelXName);
                    if (ButtonAdd != null)
                    {
                        var nodename = ButtonAdd.Attributes.GetNamedItem("name");
                        if (nodename != null)
                        {
                            ButtonAddXpath = "&" + nodename.InnerText;
                            var initialValue = ButtonAdd.Attributes.GetNamedItem("value");
                            if (initialValue != null)
                            {
                                buttondelValue = initialValue.InnerText;
                                if (String.IsNullOrEmpty(buttondelValue))
                                {
                                    buttondelValue = "Yes";
                                }
                            }
                            ButtonAddURlAttribute = ButtonAddURlAttribute + ButtonAddXpath + "=" + buttondelValue;
                        }
                    }
                    return ButtonAddURlAttribute;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.Message, nameof(GetPostURlForLegacyMFP));
            }
            return string.Empty;
        }

        /// <summary>
        /// Builds the OptraDvcr POST body from the profile-add, profile-update or profile-del
        /// element of the response file. Unlike the legacy builder, it takes field names from the
        /// text of param-name's children, not from attributes, and it appends the submit text as
        /// action=&lt;submit&gt;. Returns empty when there is no document, the opcode is unknown,
        /// the element count is not exactly one, param-name is missing, or anything throws.
        /// </summary>
        public string GetPostURlForLatestMFP(string opcode, string EncodedProfileName, string EncodedProfileInitial, string processDir, string FtpListenPort, string username, string password, string hostaddress, string IPaddress)
        {
            try
            {
                if (_soapXmlContent == null)
                {
                    return string.Empty;
                }
                XmlNodeList soapnode = null;
                switch (opcode)
                {
                    case "Add":
                        soapnode = _soapXmlContent.GetElementsByTagName("profile-add");
                        break;

                    case "Update":
                        soapnode = _soapXmlContent.GetElementsByTagName("profile-update");
                        break;

                    case "Delete":
                        soapnode = _soapXmlContent.GetElementsByTagName("profile-del");
                        break;

                    default:
                        break;
                }
                XmlNode profilenamenode = null;
                XmlNode profilenode = null;
                // More than one matching element is treated like none, so GetPostData then uses
                // its fixed ggt_textbox fields.
                if (soapnode != null && soapnode.Count == 1)//take single node only.because it is the current node which has to be updated
                {
                    profilenode = soapnode.Item(0);
                    profilenamenode = profilenode.SelectSingleNode("param-name");
                    if (profilenode != null && profilenamenode != null)
                    {
                        string ProfileSortAction = String.Empty;
                        string ProfPathAction = String.Empty;
                        string HostIpAction = String.Empty;
                        string HostPortAction = String.Empty;
                        string ftpUserNmAction = String.Empty;
                        string ftpPwdAction = String.Empty;
                        XmlNode ProfilenameAttribute = null;
                        XmlNode ProfileSortMethod = null;
                        XmlNode ProfPathMethod = null;
                        XmlNode HostIpMethod = null;
                        XmlNode HostPortMethod = null;
                        XmlNode ftpUserNmMethod = null;
                        XmlNode ftpPwdMethod = null;
                        string ButtonAddURlAttribute = String.Empty;


                        // Example: param-name children profile-name "n" and profile-sort "s", plus
                        // a submit element "go", give n=Scan+1&s=S&action=go.
                        ProfilenameAttribute = profilenamenode.SelectSingleNode("profile-name", _soapXmlContentNS);
                        if (ProfilenameAttribute != null)
                        {
                            // As in the legacy builder, only this first field lacks a leading &.
                            ButtonAddURlAttribute = ProfilenameAttribute.InnerText + "=" + EncodedProfileName;
                        }
                        ProfileSortMethod = profilenamenode.SelectSingleNode("profile-sort", _soapXmlContentNS);
                        if (ProfileSortMethod != null)
                        {
                            ProfileSortAction = "&" + ProfileSortMethod.InnerText;
                            ButtonAddURlAttribute = ButtonAddURlAttribute + ProfileSortAction + "=" + EncodedProfileInitial;
                        }
                        ProfPathMethod = profilenamenode.SelectSingleNode("profile-path", _soapXmlContentNS);
                        if (ProfPathMethod != null)
                        {
                            ProfPathAction = "&" + ProfPathMethod.InnerText;
                            ButtonAddURlAttribute = ButtonAddURlAttribute + ProfPathAction + "=" + processDir;
                        }
                        HostIpMethod = profilenamenode.SelectSingleNode("host-ip", _soapXmlContentNS);
                        if (HostIpMethod != null)
                        {
                            HostIpAction = "&" + HostIpMethod.InnerText;
                            ButtonAddURlAttribute = ButtonAddURlAttribute + HostIpAction + "=" + hostaddress;
                        }
                        HostPortMethod = profilenamenode.SelectSingleNode("host-port", _soapXmlContentNS);
                        if (HostPortMethod != null)
                        {
                            HostPortAction = "&" + HostPortMethod.InnerText;
                            ButtonAddURlAttribute = ButtonAddURlAttribute + HostPortAction + "=" + FtpListenPort;
                        }
                        ftpUserNmMethod = profilenamenode.SelectSingleNode("ftp-username", _soapXmlContentNS);
                        if (ftpUserNmMethod != null)
                        {
                            ftpUserNmAction = "&" + ftpUserNmMethod.InnerText;
                            ButtonAddURlAttribute = ButtonAddURlAttribute + ftpUserNmAction + "=" + username;
                        }
                        ftpPwdMethod = profilenamenode.SelectSingleNode("ftp-password", _soapXmlContentNS);
                        if (ftpPwdMethod != null)
                        {
                            ftpPwdAction = "&" + ftpPwdMethod.InnerText;
                            ButtonAddURlAttribute = ButtonAddURlAttribute + ftpPwdAction + "=" + password;
                        }
                        var actionattr = profilenode.SelectSingleNode("action");
                        if (actionattr != null)
                        {
                            var action = actionattr.InnerText;
                        }
                        var submitattr = profilenode.SelectSingleNode("submit");
                        if (submitattr != null)
                        {
                            var submit = submitattr.InnerText;
                            ButtonAddURlAttribute = ButtonAddURlAttribute + "&" + "action" + "=" + submit;
                        }
                        return ButtonAddURlAttribute;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.Message, nameof(GetPostURlForLatestMFP));
            }

            return string.Empty;
        }

        #endregion

        /// <summary>
        /// Takes the encoding name from the response file's XML declaration and maps it with
        /// GetCodePage. When there is no declaration, no encoding attribute, or an unknown name,
        /// the keyboard locale's code page is used; 0 comes back only if that also fails.
        /// </summary>
        private uint GetCodepage()
        {
            uint dCodepage = 0;
            if (_soapXmlContent != null)
            {
                // A document without a declaration has some other node type first, so the keyboard
                // fallback decides; an empty encoding attribute maps to 0 and reaches the same
                // fallback.
                if (_soapXmlContent.FirstChild.NodeType == XmlNodeType.XmlDeclaration)
                {
                    XmlDeclaration xmldecl;
                    xmldecl = (XmlDeclaration)_soapXmlContent.FirstChild;
                    string sEncoding = xmldecl.Encoding;

                    dCodepage = GetCodePage(sEncoding.ToUpper());
                }
            }
            if (0 == dCodepage)
            {
                dCodepage = GetCodePageFromKeyBoardLayout();
            }
            return dCodepage;
        }

        /// <summary>
        /// Asks Windows for the default ANSI code page of the current thread's keyboard language,
        /// and for the default OEM code page if the ANSI answer is 0. Returns 0 when both give 0 or
        /// when the call throws.
        /// </summary>
        private uint GetCodePageFromKeyBoardLayout()
        {
            try
            {
                int LangId = 0;
                // Example: a layout handle whose low word is 0x0409 gives nLangId 0x0409 and, with
                // SORT_DEFAULT, the locale id 0x00000409.
                Int32 nLangId = LOWORD(GetKeyboardLayout(0));
                uint uRet = 0;
                _ = GetLocaleInfo(MAKELCID(nLangId, SORT_DEFAULT), LOCALE_RETURN_NUMBER | LOCALE_IDEFAULTANSICODEPAGE, out uRet, Marshal.SizeOf(uRet));
                // Some locales report an ANSI code page of 0, so the OEM code page is asked for
                // instead.
                if (0 == uRet)
                {
                    _ = GetLocaleInfo(MAKELCID(nLangId, SORT_DEFAULT), LOCALE_RETURN_NUMBER | LOCALE_IDEFAULTCODEPAGE, out uRet, Marshal.SizeOf(uRet));
                }
                LangId = (int)uRet;
                return (uint)LangId;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(ex.Message, nameof(GetCodePageFromKeyBoardLayout));
            }

            return 0;
        }

        /// <summary>
        /// Maps an encoding name, upper-cased here, to a Windows code page by substring match
        /// against the alias tables below. The tables are checked in a fixed order and the first
        /// hit wins: ISO-8859-1 to 28591 through ISO-8859-15 to 28605, then the Shift_JIS names to
        /// 932, the GB2312 names to 51936 and the Big5 names to 950. Unknown names give 0.
        /// </summary>
        private uint GetCodePage(string sEncoding)
        {
            string code = sEncoding;
            code = code.ToUpper();

            string[] ct_CharSetTbl_ISO_8859_1 = new string[] {
                "ISO-8859-1",
                "ISO_8859-1:1987",
                "ISO-IR-100",
                "ISO_8859-1",
                "LATIN1",
                "L1",
                "IBM819",
                "CP819",
                "CSISOLATIN1",
                "ISO8859-1",
                "8859_1"
            };
            string[] ct_CharSetTbl_ISO_8859_2 = new string[] {
                "ISO-8859-2",
                "ISO_8859-2:1987",
                "ISO-IR-101",
                "ISO_8859-2",
                "LATIN2",
                "L2",
                "CSISOLATIN2",
                "8859_2",
                "ISO8859-2"
            };
            string[] ct_CharSetTbl_ISO_8859_3 = new string[] {
                "ISO-8859-3",
                "ISO_8859-3:1988",
                "ISO-IR-109",
                "ISO_8859-3",
                "LATIN3",
                "L3",
                "CSISOLATIN3",
                "8859_3",
                "ISO8859_3"
            };
            string[] ct_CharSetTbl_ISO_8859_4 = new string[] {
                "ISO-8859-4",
                "ISO_8859-4:1988",
                "ISO-IR-110",
                "ISO_8859-4",
                "LATIN4",
                "L4",
                "CSISOLATIN4",
                "8859_4",
                "ISO8859_4",
                "ISO8859-4"
            };
            string[] ct_CharSetTbl_ISO_8859_5 = new string[] {
                "ISO-8859-5",
                "ISO_8859-5:1988",
                "ISO-IR-144",
                "ISO_8859-5",
                "CYRILLIC",
                "CSISOLATINCYRILLIC",
                "8859_5",
                "ISO8859_5",
                "ISO8859-5"
            };
            string[] ct_CharSetTbl_ISO_8859_6 = new string[] {
                "ISO-8859-6",
                "ISO_8859-6:1987",
                "ISO-IR-127",
                "ISO_8859-6",
                "ECMA-114",
                "ARABIC",
                "CSISOLATINARABIC",
                "8859_6",
                "ISO8859_6",
                "ISO8859-6"
            };
            string[] ct_CharSetTbl_ISO_8859_7 = new string[] {
                "ISO-8859-7",
                "ISO_8859-7:1987",
                "ISO-IR-126",
                "ISO_8859-7",
                "ELOT_928",
                "ECMA-118",
                "GREEK",
                "GREEK8",
                "CSISOLATINGREEK",
                "8859_7",
                "ISO8859_7",
                "ISO8859-7"
            };
            string[] ct_CharSetTbl_ISO_8859_8 = new string[] {
                "ISO-8859-8",
                "ISO_8859-8:1988",
                "ISO-IR-138",
                "ISO_8859-8",
                "HEBREW",
                "CSISOLATINHEBREW",
                "8859_8",
                "ISO8859_8",
                "ISO8859-8"
            };
            string[] ct_CharSetTbl_ISO_8859_9 = new string[] {
                "ISO-8859-9",
                "ISO_8859-9:1989",
                "ISO-IR-148",
                "ISO_8859-9",
                "LATIN5",
                "L5",
                "CSISOLATIN5",
                "8859_9",
                "ISO8859_9"
            };
            string[] ct_CharSetTbl_ISO_8859_15 = new string[] {
                "ISO-8859-15",
                "ISO_8859-15",
                "LATIN-9",
                "ISO8859_15_FDIS",
                "LATIN0",
                "LATIN9",
                "CSISOLATIN0",
                "CSISOLATIN9",
                "8859_15",
                "ISO8859-15"
            };
            string[] ct_CharSetTbl_IANA_Windows_932 = new string[] {
                "SHIFT_JIS",
                "MS_KANJI",
                "CSSHIFTJIS",
                "CSWINDOWS31J",
                "SHIFT-JIS",
                "X-MS-CP932",
                "X-SJIS",
                "SJIS",
                "WINDOWS-31J"
            };
            string[] ct_CharSetTbl_IANA_Windows_936 = new string[] {
                "GB2312",
                "CSGB2312",
                "CHINESE",
                "CN-GB",
                "CSGB231280",
                "CSISO58GB231280",
                "GB_2312-80",
                "GB231280",
                "GB2312-80",
                "ISO-IR-58",
                "GB2312-1980",
                "EUC-CN",
                "X-EUC-CN",
                "EUC_CN",
                "EUCCN"
            };
            string[] ct_CharSetTbl_IANA_Windows_950 = new string[] {
                "BIG5",
                "CSBIG5",
                "CN-BIG5",
                "X-X-BIG5"
            };

            int nCount;

            nCount = ct_CharSetTbl_ISO_8859_1.Count();
            for (int nPos = 0; nPos < nCount; nPos++)
            {
                // Contains matches substrings, and ISO-8859-15 contains ISO-8859-1, so names from
                // the 8859-15 table are excluded here. Example: ISO-8859-15 skips this loop,
                // matches none of the 8859-2 to 8859-9 tables, and returns 28605 below.
                if (code.Contains(ct_CharSetTbl_ISO_8859_1[nPos]) && !ct_CharSetTbl_ISO_8859_15.Any(s => code.Contains(s)))
                {
                    return 28591;
                }
            }

            nCount = ct_CharSetTbl_ISO_8859_2.Count();
            for (int nPos = 0; nPos < nCount; nPos++)
            {
                if (code.Contains(ct_CharSetTbl_ISO_8859_2[nPos]))
                {
                    return 28592;
                }
            }

            nCount = ct_CharSetTbl_ISO_8859_3.Count();
            for (int nPos = 0; nPos < nCount; nPos++)
            {
                if (code.Contains(ct_CharSetTbl_ISO_8859_3[nPos]))
                {
                    return 28593;
                }
            }

            nCount = ct_CharSetTbl_ISO_8859_4.Count();
            for (int nPos = 0; nPos < nCount; nPos++)
            {
                if (code.Contains(ct_CharSetTbl_ISO_8859_4[nPos]))
                {
                    return 28594;
                }
            }

            nCount = ct_CharSetTbl_ISO_8859_5.Count();
            for (int nPos = 0; nPos < nCount; nPos++)
            {
                if (code.Contains(ct_CharSetTbl_ISO_8859_5[nPos]))
                {
                    return 28595;
                }
            }

            nCount = ct_CharSetTbl_ISO_8859_6.Count();
            for (int nPos = 0; nPos < nCount; nPos++)
            {
                if (code.Contains(ct_CharSetTbl_ISO_8859_6[nPos]))
                {
                    return 28596;
                }
            }

            nCount = ct_CharSetTbl_ISO_8859_7.Count();
            for (int nPos = 0; nPos < nCount; nPos++)
            {
                if (code.Contains(ct_CharSetTbl_ISO_8859_7[nPos]))
                {
                    return 28597;
                }
            }

            nCount = ct_CharSetTbl_ISO_8859_8.Count();
            for (int nPos = 0; nPos < nCount; nPos++)
            {
                if (code.Contains(ct_CharSetTbl_ISO_8859_8[nPos]))
                {
                    return 28598;
                }
            }

            nCount = ct_CharSetTbl_ISO_8859_9.Count();
            for (int nPos = 0; nPos < nCount; nPos++)
            {
                if (code.Contains(ct_CharSetTbl_ISO_8859_9[nPos]))
                {
                    return 28599;
                }
            }

            nCount = ct_CharSetTbl_ISO_8859_15.Count();
            for (int nPos = 0; nPos < nCount; nPos++)
            {
                if (code.Contains(ct_CharSetTbl_ISO_8859_15[nPos]))
                {
                    return 28605;
                }
            }

            nCount = ct_CharSetTbl_IANA_Windows_932.Count();
            for (int nPos = 0; nPos < nCount; nPos++)
            {
                if (code.Contains(ct_CharSetTbl_IANA_Windows_932[nPos]))
                {
                    return 932;
                }
            }

            nCount = ct_CharSetTbl_IANA_Windows_936.Count();
            for (int nPos = 0; nPos < nCount; nPos++)
            {
                if (code.Contains(ct_CharSetTbl_IANA_Windows_936[nPos]))
                {
                    // Every GB2312 and EUC-CN alias maps to code page 51936.
                    return 51936;
                }
            }

            nCount = ct_CharSetTbl_IANA_Windows_950.Count();
            for (int nPos = 0; nPos < nCount; nPos++)
            {
                if (code.Contains(ct_CharSetTbl_IANA_Windows_950[nPos]))
                {
                    return 950;
                }
            }

            // 0 tells GetCodepage to fall back to the keyboard locale's code page.
            return 0;
        }
    }
}
