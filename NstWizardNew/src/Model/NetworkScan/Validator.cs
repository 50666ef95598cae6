/*
 * Checks whether network addresses belong to supported multifunction devices or to legacy copiers,
 * and fills Scanner records from what each device reports. Both entry points,
 * ValidateAutoDetectedIPs for a discovered list and ValidateScanner for one typed address, go
 * through GetScannerFeatures. That method probes the device's description over HTTPS and then
 * HTTP, first as an MFP and then as a legacy copier, and asks the user for proxy credentials when
 * a proxy demands them. On the MFP path a SOAP query follows; GetDeviceInformation parses its
 * text, with SNMP lookups filling missing DNS and HTTPS values. ResolveDNSInternally then sets the
 * addressing mode from whether the device's DNS servers resolve this PC. The instance keeps state
 * across calls: the cancellation source, the validated list, the last SOAP response used for port
 * parsing, a DNS result cache, and proxy credentials that SaveProxyInfoToNstDataFile can write
 * back to the settings file.
 */
using ProfileOperations;
using SerializeManager;
using Mfpngbh;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Xml;
using System.Xml.Linq;
using MessageWindow = NstWizardNew.View.MainFrame.MessageWindow;
using NstWizardNew.View.Localization;
using System.Security.Principal;
using System.Windows.Threading;

namespace NstWizardNew.Model.NetworkScan
{
    /// <summary>
    /// Holds per-instance state that carries from one call to the next, such as proxy retry
    /// counters, the DNS result cache and the last SOAP response, so earlier results can shape
    /// later validations.
    /// </summary>
    public class Validator
    {
        const string constStrFtpPortNumber = "21";
        private CancellationTokenSource _CTokenSource;
        /// <summary>
        /// Replaced by each ValidateAutoDetectedIPs call; callers cancel a running discovery
        /// through it, and the validation steps check it between network calls.
        /// </summary>
        public CancellationTokenSource _cTokenSource
        {
            get { return _CTokenSource; }
            set { _CTokenSource = value; }
        }

        private HttpWebRequest Request = null;
        /// <summary>
        /// Holds the last request built by ValidateIsMfpifDeviceIP or ValidateIsCopierDeviceIP;
        /// each probe overwrites it, as it does the response property.
        /// </summary>
        public HttpWebRequest request
        {
            get
            {
                return Request;
            }
            set
            {
                Request = value;
            }
        }

        private HttpWebResponse Response = null;
        public HttpWebResponse response
        {
            get
            {
                return Response;
            }
            set
            {
                Response = value;
            }
        }

        /// <summary>
        /// Signalled by UpdateThreadDetails when a device finishes; ValidateIPsInParallelApproach
        /// waits on it once iCurrentThreadCount reaches iThreadCount.
        /// </summary>
        private AutoResetEvent autoRtEvntThreadOpCompleted = new AutoResetEvent(false);
        /// <summary>
        /// Collects each device that DoValidationAndGetMfpInfo accepts and is returned as the
        /// discovery result; nothing in this class clears it, so devices from earlier runs on the
        /// same instance stay in it.
        /// </summary>
        private List<Scanner> validate = new List<Scanner>();
        /// <summary>
        /// Limit on iCurrentThreadCount before the loop waits for a completion signal.
        /// </summary>
        private int iThreadCount = 5;

        /// <summary>
        /// Raised after each accepted device, with a List&lt;object&gt; holding the Scanner and the
        /// loop index as sender and null event args.
        /// </summary>
        public event System.EventHandler ProgressEvent;

        private Scanners _scannerList;
        /// <summary>
        /// Loop position in ValidateIPsInParallelApproach, also read by DoValidationAndGetMfpInfo
        /// for the progress report.
        /// </summary>
        private int iIndex;
        /// <summary>
        /// Number of validations counted as started and not yet freed by a completion signal.
        /// </summary>
        private int iCurrentThreadCount;

        /// <summary>
        /// Copied into every Scanner that passes validation as its CommunityString.
        /// </summary>
        private string _communityString = "public";
        /// <summary>
        /// Local address passed as the host side of the SNMP queries.
        /// </summary>
        private string _strHostIP = string.Empty;
        private string _strIPv6HostIP = string.Empty;
        /// <summary>
        /// Local IPv4 address that ResolveDNSInternally uses for the DNS check.
        /// </summary>
        private string _strIPv4HostIP = string.Empty;

        /// <summary>
        /// Caches the resolve outcome per DNS server address so that each server is queried once
        /// per instance; ResolveDNSInternally reads and fills it.
        /// </summary>
        private Dictionary<string, bool> DNSResolutionResultMap = null;

        /// <summary>
        /// Set by ValidateIsMfpifDeviceIP when a device reports mobile-if 2, and only ever set to
        /// true here; from then on GetScannerInfoUsingSoap also asks each later device for its OSA
        /// port settings.
        /// </summary>
        private bool IsRemoteScanEnabledMfp = false;
        /// <summary>
        /// Timeout in milliseconds for every HTTP request; it is 60000 unless the constructor finds
        /// an HTTP entry in the timeout settings map.
        /// </summary>
        private int _httpTimeout = 60000;
        /// <summary>
        /// Last SOAP response text from GetScannerInfoUsingSoap; port parsing reads it, so it must
        /// be read after the device's own SOAP call and before another device's call overwrites it.
        /// </summary>
        private string OsaSoapRes = string.Empty;

        private ManualResetEvent ODiscoveryCancelledEvent = null;

        /// <summary>
        /// Manual-reset event that is set when a validation sees cancellation, letting the caller
        /// learn that the discovery stopped; the constructor creates it unset.
        /// </summary>
        public ManualResetEvent oDiscoveryCancelledEvent
        {
            get
            {
                return ODiscoveryCancelledEvent;
            }
            set
            {
                ODiscoveryCancelledEvent = value;
            }

        }

        /// <summary>
        /// Proxy address and credentials shared by every request the instance builds; filled from
        /// the settings file, then changed by the credential dialog and by the request initializer.
        /// </summary>
        private ProxyServerInfo _proxyServerInfo;
        /// <summary>
        /// Settings loaded once in the constructor; SaveProxyInfoToNstDataFile writes this whole
        /// object back to the file.
        /// </summary>
        private NSTData _nstData = null;
        /// <summary>
        /// Counts proxy credential prompts for the whole instance, not per device; once it reaches
        /// maxProxyRetryCount (3), no more prompts are shown.
        /// </summary>
        private int prevRetryCount = 0;
        private int maxProxyRetryCount = 3;
        /// <summary>
        /// SNMP OID walked for the device's DNS server list when the SOAP data lacks one.
        /// </summary>
        private string DNSserversOID = "1.3.6.1.4.1.2385.2.1.3.2.1.4.10711.31";
        /// <summary>
        /// SNMP OID read for the HTTPS status when the SOAP data lacks one.
        /// </summary>
        private string HttpsStatusOID = "1.3.6.1.4.1.2385.2.1.2.2.1.2.10706";
        private bool isProxyAuthFailed = false;
        /// <summary>
        /// Keeps the proxy error dialog to a single showing per instance.
        /// </summary>
        private bool IsProxyFailedMessageDisplayed = false;
        /// <summary>
        /// Set from the dialog's cancel result; ends the retry loop in GetScannerFeatures.
        /// </summary>
        private bool IsProxyDialogCancelClicked = false;
        private static readonly object token = new object();

        /// <summary>
        /// True after the proxy error dialog has been shown, meaning the retries ran out or the
        /// user cancelled.
        /// </summary>
        public bool IsProxyAuthFailed
        {
            get { return isProxyAuthFailed; }
        }

        /// <summary>
        /// Reads the settings file and the local host addresses; the next line dereferences the
        /// result, so the file must deserialize to NSTData.
        /// </summary>
        public Validator()
        {
            _nstData = XmlHelper.DeserializeFromFileWithIPSyncObj(App.NSTDataXML, typeof(NSTData)) as NSTData;
            _scannerList = _nstData.ScannerData;
            _cTokenSource = new CancellationTokenSource();
            DNSResolutionResultMap = new Dictionary<string, bool>();
            _strHostIP = GenUtilsInternal.GetValidHostIP();
            _strIPv4HostIP = GenUtilsInternal.GetValidV4HostIP();
            oDiscoveryCancelledEvent = new ManualResetEvent(false);
            if (App.NSTTimeoutSettingsMap != null)
            {
                // Overrides the 60000 ms default with the configured HTTP timeout when the map
                // exists.
                App.NSTTimeoutSettingsMap.TryGetValue(App.NSTTimeOutSettingsNode.HTTP, out _httpTimeout);
            }
            // Must run after _nstData is loaded above, because the saved proxy entry is read from
            // it.
            InitProxyServerInfo();
        }

        private void InitProxyServerInfo()
        {
            Tuple<string, string, string> proxyTuple = GetSavedProxyInformationForHTTP();
            _proxyServerInfo = new ProxyServerInfo();
            _proxyServerInfo.ProxyIPAddress = proxyTuple.Item1;
            _proxyServerInfo.ProxyUserName = proxyTuple.Item2;
            _proxyServerInfo.ProxyPassword = proxyTuple.Item3;
            // System proxy from the operating system settings, kept alongside any saved explicit
            // proxy.
            _proxyServerInfo.SystemWebProxy = WebRequest.GetSystemWebProxy();
            // Starts valid; only ShowProxyErrorMessage clears it.
            _proxyServerInfo.ProxyAuthValid = true;
        }

        /// <summary>
        /// Returns (address, user name, decrypted password) from the saved proxy entry whose
        /// LoginName matches the current Windows account; all three are empty when there is no
        /// settings data, no entry or no address.
        /// </summary>
        private Tuple<string, string, string> GetSavedProxyInformationForHTTP()
        {
            string proxyIpAddress = string.Empty;
            string userName = string.Empty;
            string passwordDecrypt = string.Empty;

            if (null != _nstData)
            {
                ProxyConfig proxyconfig = _nstData.Service.ProxyList;

                if (null != proxyconfig && proxyconfig.Items.Count > 0)
                {
                    string currentLoggedInUser = WindowsIdentity.GetCurrent().Name;
                    ProxyServer eachProxyServer = null;

                    // Only the first entry for this user counts, matching the entry that
                    // SaveProxyInfoToNstDataFile updates.
                    eachProxyServer = proxyconfig.Items.FirstOrDefault(item => item.LoginName == currentLoggedInUser);

                    if (null != eachProxyServer && !string.IsNullOrEmpty(eachProxyServer.Address))
                    {
                        proxyIpAddress = eachProxyServer.Address;
                        userName = eachProxyServer.ProxyUserName;

                        if (!string.IsNullOrEmpty(eachProxyServer.ProxyPassword))
                        {
                            // An empty stored password is left empty rather than decrypted.
                            passwordDecrypt = GenUtilsInternal.passwordDecrypt(eachProxyServer.ProxyPassword, "<PROXY_PASSWORD_KEY>");
                        }
                    }
                }
            }

            return new Tuple<string, string, string>(proxyIpAddress, userName, passwordDecrypt);
        }

        /// <summary>
        /// Returns null for an empty list or on any failure, and otherwise the validate list once
        /// the loop finishes; a fresh cancellation source is made for each run so that an earlier
        /// cancellation does not stop this one.
        /// </summary>
        public async Task<List<Scanner>> ValidateAutoDetectedIPs(List<Scanner> mfpDetails)
        {
            if (mfpDetails.Count == 0)
            {
                return null;
            }
            try
            {
                _cTokenSource = new CancellationTokenSource();
                CancellationToken cTokenValidate = _cTokenSource.Token;
                // Runs the loop off the calling thread; the token only prevents the start if
                // cancellation comes before the task begins.
                return await Task.Run(() => ValidateIPsInParallelApproach(mfpDetails), cTokenValidate);
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "ValidateAutoDetectedIPs");
                return null;
            }
        }

        /// <summary>
        /// Validates the devices one index at a time, awaiting each DoValidationAndGetMfpInfo
        /// before moving on; returns validate, or null when cancelled or on error.
        /// </summary>
        private async Task<List<Scanner>> ValidateIPsInParallelApproach(List<Scanner> detectedScannerList)
        {
            // One wait handle per device, handed to its validation so that it can signal its end.
            WaitHandle[] waitHandleObj = new WaitHandle[detectedScannerList.Count];
            try
            {
                iIndex = 0;
                while (iIndex < detectedScannerList.Count)
                {
                    // When five are counted, blocks until UpdateThreadDetails signals a
                    // completion, then frees one slot.
                    if (iCurrentThreadCount == iThreadCount)
                    {
                        autoRtEvntThreadOpCompleted.WaitOne();
                        iCurrentThreadCount--;
                    }
                    EventWaitHandle evntWaitHandler = new EventWaitHandle(false, EventResetMode.AutoReset);
                    waitHandleObj[iIndex] = evntWaitHandler;
                    // The lambda reads iIndex when it runs; because the task is awaited before
                    // iIndex++, it sees the current device.
                    await Task.Run(() => DoValidationAndGetMfpInfo(detectedScannerList[iIndex], evntWaitHandler), _cTokenSource.Token);
                    iCurrentThreadCount++;
                    if (oDiscoveryCancelledEvent != null && _cTokenSource.IsCancellationRequested)
                    {
                        //Set Auto Discovery CancelledEvent RecordHandler in order to reset the button for second time click
                        oDiscoveryCancelledEvent.Set();
                    }
                    // Leaves the loop through the catch below, so a cancelled run returns null
                    // rather than a partial list.
                    _cTokenSource.Token.ThrowIfCancellationRequested();
                    iIndex++;
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "ValidateIPsInParallelApproach");
                return null;
            }
            return validate;
        }

        /// <summary>
        /// Probes one device, fills the Scanner from what it reports, adds it to validate, saves
        /// the raw response beside the settings file and raises ProgressEvent; returns false for a
        /// device that fails, has network scan disabled or gives an empty SOAP response.
        /// </summary>
        private async Task<bool> DoValidationAndGetMfpInfo(Scanner scanner, EventWaitHandle evntWaitHandler)
        {
            try
            {
                bool isLegacyCopier = false;
                string scannerNameOrIP = _strHostIP;
                Tuple<List<MFPFeatures>, string, string, string, XmlDocument> scannerFeatures = await GetScannerFeatures(scanner.IPAddress);
                if (_cTokenSource.IsCancellationRequested == true)
                {
                    return false;
                }
                // Item1[0] carries the probe status; disabled network scan is also grounds to skip
                // the device.
                if (scannerFeatures.Item1[0] == MFPFeatures.Fail || scannerFeatures.Item1[0] == MFPFeatures.ServerNotFound || scannerFeatures.Item1.Contains(MFPFeatures.NetScanDisabledMfp))
                {
                    UpdateThreadDetails(evntWaitHandler);
                    return false;
                }
                // Skip copiers whose xml-description response is empty. Empty responses are because of soap request timeout or ajnav service disabled at MFP
                if (scannerFeatures.Item4 == string.Empty)
                {
                    UpdateThreadDetails(evntWaitHandler);
                    return false;
                }
                if (scannerFeatures.Item1.Contains(MFPFeatures.LegacyCopier))
                {
                    isLegacyCopier = true;
                }
                // GetDeviceInformation always returns six entries (product, location, primary DNS,
                // secondary DNS, HTTPS status and friendly name, in that order), so the fixed
                // indexes below always exist.
                List<string> deviceInfo = new List<string>();
                deviceInfo = GetDeviceInformation(scannerFeatures.Item4, isLegacyCopier,
                                                     scanner.IPAddress, scannerFeatures.Item5);

                // Name preference is the friendly name, then the product name, then the IP
                // address.
                if (!string.IsNullOrEmpty(deviceInfo[5]))
                {
                    scanner.Name = deviceInfo[5];
                }
                else if (!string.IsNullOrEmpty(deviceInfo[0]))
                {
                    string productName = deviceInfo[0];
                    //For bizhub, type attribute in copiers xml-desccription seems to be empty. And hence taking productname from modelName itself in GetDeviceInformation function
                    //if it is not legacycopier delete the bizhubc
                    if (!isLegacyCopier && productName.Length > 6)
                    {
                        // Drops the first six characters: a ten-character product name keeps its
                        // last four, while a name of exactly six characters is kept whole.
                        productName = productName.Substring(6, productName.Length - 6);
                    }
                    scanner.Name = productName;
                }
                else
                {
                    scanner.Name = scanner.IPAddress;
                }


                if (oDiscoveryCancelledEvent != null)
                {
                    //Set Auto Discovery CancelledEvent RecordHandler in order to reset the button for second time click
                    if (_cTokenSource.IsCancellationRequested)
                        oDiscoveryCancelledEvent.Set();
                }
                _cTokenSource.Token.ThrowIfCancellationRequested();
                // A location already on the Scanner is kept; only an empty one takes the device's
                // value.
                if (string.IsNullOrEmpty(scanner.Location))
                {
                    scanner.Location = deviceInfo[1];
                }
                scanner.ProductName = deviceInfo[0];
                scanner.PrimaryDnsName = deviceInfo[2];
                scanner.SecondaryDnsName = deviceInfo[3];

                // A missing HTTPS status, including the case where the SNMP value was neither 8
                // nor 5, is stored as false.
                if (string.IsNullOrEmpty(deviceInfo[4]))
                {
                    scanner.HttpsStatus = "false";
                }
                else
                {
                    scanner.HttpsStatus = deviceInfo[4];
                }
                // The ID joins the device ID with the product name; for example, device ID "A1 B2"
                // and product "X 9" give "A1B2X9" after the whitespace removal below, and
                // ValidateScanner computes the same value for its duplicate checks.
                if (!string.IsNullOrEmpty(scanner.ProductName))
                {
                    scanner.ID = string.Format("{0}{1}", scannerFeatures.Item2, scanner.ProductName);
                }
                else
                {
                    scanner.ID = scannerFeatures.Item2;
                }
                // remove whitespace characters
                scanner.ID = scanner.ID.Replace(" ", string.Empty);
                scanner.ID = scanner.ID.Replace("\t", string.Empty);
                scanner.ID = scanner.ID.Replace("\n", string.Empty);
                // Discovery stores the device ID as MacID, whereas ValidateScanner stores 00.
                scanner.MacID = scannerFeatures.Item2;
                scanner.CommunityString = _communityString;
                scanner.UseHostName = false;

                // Runs after the DNS server fields are set above, because it reads them to choose
                // the addressing mode.
                ResolveDNSInternally(scanner);
                // get the host name from ipAddress
                try
                {
                    // A failed reverse lookup is only logged and leaves HostName as it was.
                    IPHostEntry hostName = await Dns.GetHostEntryAsync(scanner.IPAddress);
                    scanner.HostName = hostName.HostName;
                }
                catch (Exception ex)
                {
                    LogUtility.Logger.WriteLog(ex.Message, "DoValidationAndGetMfpInfo");
                }

                // Stays empty unless the device reports remote scan, and is only used inside that
                // case below.
                var tupleRemoteScanPortNumbers = new Tuple<string, string>(string.Empty, string.Empty);
                if (scannerFeatures.Item1.Contains(MFPFeatures.RemoteScanEnabledMfp))
                {
                    // Reads OsaSoapRes, which the SOAP call inside GetScannerFeatures filled for
                    // this same device; the defaults 10080 and 10443 apply when the ports are
                    // absent.
                    tupleRemoteScanPortNumbers = GetPortNumberFromSoapResponse(OsaSoapRes);
                }

                // MfpModel 2 marks a legacy copier and 1 any other device.
                if (isLegacyCopier)
                    scanner.MfpModel = 2;
                else
                    scanner.MfpModel = 1;
                scanner.CodePage = string.Empty;
                scanner.AutoDetected = true;
                // Empty for legacy copiers, whose probe returns no service URL.
                scanner.ServiceURL = scannerFeatures.Item3;

                // These flags are only ever set to true here, so a Scanner passed in with a true
                // value keeps it.
                if (scannerFeatures.Item1.Contains(MFPFeatures.NetScanEnabledMfp))
                {
                    scanner.NetScan = true;
                }

                if (scannerFeatures.Item1.Contains(MFPFeatures.RemoteScanEnabledMfp))
                {
                    scanner.RemoteScan = true;
                    scanner.OsaHttpPort = tupleRemoteScanPortNumbers.Item1;
                    scanner.OsaHttpsPort = tupleRemoteScanPortNumbers.Item2;
                }

                if (scannerFeatures.Item1.Contains(MFPFeatures.NovaLMfp))
                {
                    scanner.NovaLMfp = true;
                }

                // Added before the response file is written, so a failure while saving still
                // leaves the device in validate but skips ProgressEvent.
                validate.Add(scanner);
                #region SoapResponseprocessing
                string scannerInfoSOAP = scannerFeatures.Item4;
                string updatedPath = Path.GetDirectoryName(App.NSTDataXML);
                string scannerIP = scanner.IPAddress;
                // Colons in an IPv6 address become dots so that the address can form part of a
                // Windows file name.
                scannerIP = scannerIP.Replace(":", ".");
                // One file per device next to the settings XML, overwritten each time the same
                // address is validated.
                string mfptype_soapresponce = string.Format(@"{0}\{1}_SoapResponse.xml", updatedPath, scannerIP);

                if (isLegacyCopier)
                {
                    // Legacy copiers save the parsed XML document, while other devices save the
                    // SOAP text as UTF-8.
                    if (null != scannerFeatures.Item5)
                    {
                        scannerFeatures.Item5.Save(mfptype_soapresponce);
                    }
                }
                else
                {
                    File.WriteAllText(mfptype_soapresponce, scannerInfoSOAP, Encoding.UTF8);
                }
                #endregion

                // Signals completion only after all work for this device, so the throttle counts
                // the device as running until here.
                UpdateThreadDetails(evntWaitHandler);

                if (ProgressEvent != null)
                {
                    // iIndex is still this device's index, because the loop waits for this task
                    // before advancing.
                    ProgressEvent.Invoke(new List<object> { scanner, iIndex }, null);
                }
                return true;
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "DoValidationAndGetMfpInfo");
                UpdateThreadDetails(evntWaitHandler);
                return false;
            }
        }

        /// <summary>
        /// Tries probes in a fixed order until one gives a status other than Fail or
        /// ServerNotFound: MFP over HTTPS, MFP over HTTP, legacy copier over HTTPS, then legacy
        /// copier over HTTP. For example, a copier that answers only over plain HTTP fails three
        /// probes before the last one succeeds. Exceptions are logged, and the latest result is
        /// returned.
        /// </summary>
        private async Task<Tuple<List<MFPFeatures>, string, string, string, XmlDocument>> GetScannerFeatures(string deviceIP)
        {
            // Default result: status Fail with empty strings and no document, returned when
            // nothing replaces it.
            Tuple<List<MFPFeatures>, string, string, string, XmlDocument> scannerFeatures = new Tuple<List<MFPFeatures>, string, string, string, XmlDocument>(new List<MFPFeatures> { MFPFeatures.Fail }, string.Empty, string.Empty, string.Empty, null);
            try
            {
                scannerFeatures = await ValidateIsMfpifDeviceIP(deviceIP, true);

                // Each cancellation check returns the latest result, so callers stop without
                // further network calls.
                if (_cTokenSource.IsCancellationRequested == true)
                {
                    return scannerFeatures;
                }

                #region ProxyAuthCheck
                // Prompts again while the proxy still rejects the request, up to three prompts per
                // instance, and stops as soon as the user cancels.
                while (scannerFeatures.Item1[0] == MFPFeatures.ProxyAuthenticationRequired && prevRetryCount < maxProxyRetryCount && !IsProxyDialogCancelClicked)
                {
                    var dummyPasswordValue = _proxyServerInfo.ProxyIPAddress;
                    string prevUserName = _proxyServerInfo.ProxyUserName;
                    string prevPassword = _proxyServerInfo.ProxyPassword;

                    AskProxyCredentials();

                    scannerFeatures = await ValidateIsMfpifDeviceIP(deviceIP, true);

                    // An attempt that is still rejected restores the earlier credentials, so the
                    // rejected entry is not kept.
                    if (scannerFeatures.Item1[0] == MFPFeatures.ProxyAuthenticationRequired)
                    {
                        _proxyServerInfo.ProxyUserName = prevUserName;
                        _proxyServerInfo.ProxyPassword = prevPassword;
                    }

                    prevRetryCount++;
                }

                // The error dialog appears once, and only when the retries ran out or the user
                // cancelled.
                if (scannerFeatures.Item1[0] == MFPFeatures.ProxyAuthenticationRequired && !IsProxyFailedMessageDisplayed)
                {
                    if (prevRetryCount >= maxProxyRetryCount || IsProxyDialogCancelClicked)
                    {
                        ShowProxyErrorMessage();
                    }
                }
                #endregion ProxyAuthCheck

                if (_cTokenSource.IsCancellationRequested == true)
                {
                    return scannerFeatures;
                }

                // ProxyAuthenticationRequired is not part of this test, so a device behind a proxy
                // that still rejects credentials is not retried over HTTP or as a copier.
                if (scannerFeatures.Item1[0] == MFPFeatures.Fail || scannerFeatures.Item1[0] == MFPFeatures.ServerNotFound)
                {
                    scannerFeatures = await ValidateIsMfpifDeviceIP(deviceIP, false);
                }

                if (_cTokenSource.IsCancellationRequested == true)
                {
                    return scannerFeatures;
                }

                if (scannerFeatures.Item1[0] == MFPFeatures.Fail || scannerFeatures.Item1[0] == MFPFeatures.ServerNotFound)
                {
                    // Legacy copier probes run only after both MFP probes fail.
                    scannerFeatures = await ValidateIsCopierDeviceIP(deviceIP, true);
                    if (scannerFeatures.Item1[0] == MFPFeatures.Fail || scannerFeatures.Item1[0] == MFPFeatures.ServerNotFound)
                    {
                        if (_cTokenSource.IsCancellationRequested == true)
                        {
                            return scannerFeatures;
                        }
                        scannerFeatures = await ValidateIsCopierDeviceIP(deviceIP, false);
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "GetScannerFeatures");
            }
            return scannerFeatures;
        }

        /// <summary>
        /// Dispatcher.Invoke runs the dialog on the UI thread and blocks this background thread
        /// until the user closes it, so the retry that follows uses the new credentials.
        /// </summary>
        private void AskProxyCredentials()
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                Tuple<string, string, bool> proxyDialogTuple = GenUtilsInternal.GetProxyCredentialsFromUser(null);

                _proxyServerInfo.ProxyUserName = proxyDialogTuple.Item1;
                _proxyServerInfo.ProxyPassword = proxyDialogTuple.Item2;
                // Item3 is the cancel flag; true ends the retry loop.
                IsProxyDialogCancelClicked = proxyDialogTuple.Item3;
            }));
        }

        /// <summary>
        /// Shows the dialog on the UI thread, then marks the proxy credentials invalid and exposes
        /// the failure through IsProxyAuthFailed.
        /// </summary>
        private void ShowProxyErrorMessage()
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                //First time show the error message.
                MessageWindow msgWindow = new MessageWindow(Resources.ProxyErrorText, Resources.NSTSetupTitle, MessageWindowButton.OK, MessageWindowImage.Error)
                {
                    MessageTxtBlk =
                                    {
                                      Margin = new System.Windows.Thickness(15,0,0,0)
                                    },

                    Width = 350,
                    Height = 150
                };
                msgWindow.ShowDialog();
                IsProxyFailedMessageDisplayed = true;
                _proxyServerInfo.ProxyAuthValid = false;
                isProxyAuthFailed = true;
            }));
        }

        //The below function is used to differentiate the legacy copiers in discovery list 
        private async Task<Tuple<List<MFPFeatures>, string, string, string, XmlDocument>> ValidateIsCopierDeviceIP(string deviceIP, bool isHttpsRequest)
        {
            // Reads the COPIER element of the copier's XML description: netscan open means enabled
            // and any other value disabled, and the element's presence adds LegacyCopier. Item2 is
            // the sn attribute, Item3 is always empty, Item4 is the raw text and Item5 is the
            // parsed document.
            LogUtility.Logger.WriteLog("Performing ValidateIsCopierDeviceIP", "ValidateIsCopierDeviceIP");
                List<MFPFeatures> retStatusMessage = new List<MFPFeatures>();
                string responseString = string.Empty;
                string copierId = string.Empty;
                XmlDocument loadXML = new XmlDocument();
                // A null resolver stops the parser from fetching external resources named in the
                // response.
                loadXML.XmlResolver = null;
            try
            {
                // Changes the process-wide default proxy to use the current Windows credentials.
                WebRequest.DefaultWebProxy.Credentials = CredentialCache.DefaultCredentials;
                HttpWebRequestInitializer httpWebRequestIniti = new HttpWebRequestInitializer();
                request = httpWebRequestIniti.SetHttpClientProperties(ProfileRegistrationMode.Validate, deviceIP, isHttpsRequest, 2, _proxyServerInfo);
                request.Timeout = _httpTimeout;
                // GetResponse blocks, so it runs on a worker thread and is awaited.
                response = await Task.Run(() => (HttpWebResponse)request.GetResponse());

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    using (StreamReader readStream = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                    {
                        responseString = readStream.ReadToEnd();
                    }
                    loadXML.LoadXml(responseString);
                    XmlNode copierNode = loadXML.SelectSingleNode(@"/COPIER[@netscan]");
                    if (copierNode != null)
                    {
                        if (copierNode.Attributes.GetNamedItem("netscan").InnerText == "open")
                        {
                            retStatusMessage.Add(MFPFeatures.NetScanEnabledMfp);
                        }
                        else
                        {
                            retStatusMessage.Add(MFPFeatures.NetScanDisabledMfp);
                        }
                        retStatusMessage.Add(MFPFeatures.LegacyCopier);

                        // A non-blank Location attribute is replaced by the location read over
                        // SNMP, and GetDeviceInformation later reads the replaced value from this
                        // same document.
                        XmlNode locNode = copierNode.Attributes.GetNamedItem("Location");
                        if (null != locNode && !string.IsNullOrWhiteSpace(locNode.Value))
                        {
                            string strLocationInIpV6 = string.Empty;
                            IntPtr arrPtrToLocStrInIpV6;
                            SNMPInvoker.QueryMFPLocation(deviceIP, _strHostIP, out arrPtrToLocStrInIpV6);
                            string strLocationInIpV6_1 = string.Empty;
                            SNMPInvoker.IntPtrObj2Str(arrPtrToLocStrInIpV6, out strLocationInIpV6_1);
                            locNode.Value = strLocationInIpV6_1;
                        }
                    }

                    // The serial number becomes Item2, the part of the ID that comes before the
                    // product name.
                    if (loadXML.SelectSingleNode(@"/COPIER[@sn]") != null)
                    {
                        if (copierNode != null)
                        {
                            copierId = copierNode.Attributes.GetNamedItem("sn").InnerText;
                        }
                    }
                }
                else
                {
                    // A status other than OK gives Fail.
                    retStatusMessage.Add(MFPFeatures.Fail);
                }
                response.Close();

            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "ValidateIsCopierDeviceIP");
                // Drops any features added before the failure, so the status sits alone at index
                // 0.
                retStatusMessage.Clear();
                // Same classification as in ValidateIsMfpifDeviceIP: 404 in the message, or the
                // checked code in the inner exception, gives ServerNotFound, which with Fail lets
                // GetScannerFeatures try the next probe; 407 gives ProxyAuthenticationRequired,
                // and anything else gives Fail.
                if (ex is WebException)
                {
                    if (ex.Message.Contains("404") || (ex.InnerException != null && ((ex.InnerException.Message.Contains("0x80004005")) || (ex.InnerException.ToString().Contains("0x80004005")))))
                    {
                        retStatusMessage.Add(MFPFeatures.ServerNotFound);
                    }
                    else if (ex is WebException && ex.Message.Contains("407"))
                    {
                        retStatusMessage.Add(MFPFeatures.ProxyAuthenticationRequired);
                    }
                    else
                    {
                        retStatusMessage.Add(MFPFeatures.Fail);
                    }
                }
                else
                {
                    retStatusMessage.Add(MFPFeatures.Fail);
                }
            }
            LogUtility.Logger.WriteLog("Exiting ValidateIsCopierDeviceIP", "ValidateIsCopierDeviceIP");
           return new Tuple<List<MFPFeatures>, string, string, string, XmlDocument>(retStatusMessage, copierId, string.Empty, responseString, loadXML);
        }

        /// <summary>
        /// Fetches the MFP description XML and turns its variables into MFPFeatures. On success the
        /// list starts with NetScanEnabledMfp or NetScanDisabledMfp; otherwise it holds a single
        /// failure status. Item2 is the device-id value, Item3 the serviceURL, Item4 the SOAP
        /// response, and Item5 is always null.
        /// </summary>
        private async Task<Tuple<List<MFPFeatures>, string, string, string, XmlDocument>> ValidateIsMfpifDeviceIP(string deviceIP, bool isHttpsRequest)
        {
            List<MFPFeatures> retStatusMessage = new List<MFPFeatures>();
            string deviceId = string.Empty;
            string serviceURL = string.Empty;
            string scannerInfoUsingSoap = string.Empty;
            try
            {
                WebRequest.DefaultWebProxy.Credentials = CredentialCache.DefaultCredentials;
                HttpWebRequestInitializer httpWebRequestIniti = new HttpWebRequestInitializer();
                request = httpWebRequestIniti.SetHttpClientProperties(ProfileRegistrationMode.Validate, deviceIP, isHttpsRequest, 1, _proxyServerInfo);
                request.Timeout = _httpTimeout;
                // Keeps the proxy address the initializer chose, so a later
                // SaveProxyInfoToNstDataFile stores it.
                _proxyServerInfo.ProxyIPAddress = httpWebRequestIniti.ProxyIPAddress;

                response = await Task.Run(() => (HttpWebResponse)request.GetResponse());

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    string responseString = string.Empty;
                    using (StreamReader readStream = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                    {
                        responseString = readStream.ReadToEnd();
                    }

                    XmlDocument loadXML = new XmlDocument();
                    loadXML.XmlResolver = null;
                    loadXML.LoadXml(responseString);
                    // serviceURL stays empty when the element is missing or blank.
                    if (loadXML.SelectSingleNode("/mfp-description/serviceURL/text()") != null)
                    {
                        string serviceUrl = loadXML.SelectSingleNode("/mfp-description/serviceURL/text()").InnerText;
                        if (!string.IsNullOrEmpty(serviceUrl))
                        {
                            serviceURL = serviceUrl;
                        }
                    }

                    XmlNode netScanNode = loadXML.SelectSingleNode(@"/mfp-description/variables/variable/name[text()='netscan']");
                    bool networkScanEnabled = false;
                    if (netScanNode != null)
                    {
                        XmlNode valueNode = loadXML.SelectSingleNode(@"/mfp-description/variables/variable/name[text()='netscan']/../values/value");
                        // The comparison ignores case, so TRUE and True both enable network scan;
                        // a missing netscan variable leaves it disabled.
                        if (string.Compare(valueNode.InnerText, "true", true) == 0)
                        {
                            retStatusMessage.Add(MFPFeatures.NetScanEnabledMfp);
                            networkScanEnabled = true;
                        }
                    }

                    // Extra features, the device ID and the SOAP query apply only when network
                    // scan is enabled.
                    if (networkScanEnabled)
                    {
                        if (loadXML.SelectSingleNode("/mfp-description/variables/variable/name[text()='ooxml-print']") != null &&
                            loadXML.SelectSingleNode("/mfp-description/variables/variable/name[text()='ooxml-print']/../values/value").InnerText.ToLower() == "true")
                        {
                            retStatusMessage.Add(MFPFeatures.OfficeDirectPrint);
                        }

                        if (loadXML.SelectSingleNode("/mfp-description/variables/variable/name[text()='printrelease']") != null &&
                            loadXML.SelectSingleNode("/mfp-description/variables/variable/name[text()='printrelease']/../values/value").InnerText.ToLower() == "true")
                        {
                            retStatusMessage.Add(MFPFeatures.PrintServer);
                        }

                        XmlNode deviceIdNode = loadXML.SelectSingleNode("/mfp-description/variables/variable/name[text()='device-id']");
                        if (deviceIdNode != null)
                        {
                            XmlNode parentNode = deviceIdNode.ParentNode;
                            if (parentNode != null)
                            {
                                XmlNode valueNode = parentNode.SelectSingleNode("values/value");
                                if (valueNode != null)
                                {
                                    deviceId = valueNode.InnerText;
                                }
                            }
                            //Support for NovaL MFPs
                            XmlNode mobliIfNode = loadXML.SelectSingleNode("/mfp-description/variables/variable/name[text()='mobile-if']");
                            // mobile-if is read only when device-id exists: value 2 adds
                            // RemoteScanEnabledMfp and sets the instance flag that widens later
                            // SOAP requests, value 3 adds NovaLMfp, and other values add nothing.
                            if (mobliIfNode != null)
                            {
                                XmlNode mobileliFparentNode = mobliIfNode.ParentNode;
                                if (mobileliFparentNode != null)
                                {
                                    XmlNode mobileLiFValueNode = mobileliFparentNode.SelectSingleNode("values/value");
                                    if (mobileLiFValueNode != null && "2".Equals(mobileLiFValueNode.InnerText))
                                    {
                                        retStatusMessage.Add(MFPFeatures.RemoteScanEnabledMfp);
                                        IsRemoteScanEnabledMfp = true;
                                    }
                                    else if (mobileLiFValueNode != null && "3".Equals(mobileLiFValueNode.InnerText))
                                    {
                                        retStatusMessage.Add(MFPFeatures.NovaLMfp);
                                    }
                                }
                            }
                        }

                        // Uses the same protocol as this probe; an empty result makes the callers
                        // skip the device.
                        scannerInfoUsingSoap = await GetScannerInfoUsingSoap(deviceIP, isHttpsRequest);
                    }
                    else
                    {
                        retStatusMessage.Add(MFPFeatures.NetScanDisabledMfp);
                    }
                }
                else if (response.StatusCode == System.Net.HttpStatusCode.ProxyAuthenticationRequired)
                {
                    // Clearing keeps the failure status alone at index 0.
                    retStatusMessage.Clear();
                    retStatusMessage.Add(MFPFeatures.ProxyAuthenticationRequired);
                }
                else
                {
                    retStatusMessage.Clear();
                    retStatusMessage.Add(MFPFeatures.Fail);
                }
                response.Close();
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "ValidateIsMfpifDeviceIP");
                retStatusMessage.Clear();
                if (ex is WebException)
                {
                    if (ex.Message.Contains("404") || (ex.InnerException != null && ((ex.InnerException.Message.Contains("0x80004005")) || (ex.InnerException.ToString().Contains("0x80004005")))))
                    {
                        retStatusMessage.Add(MFPFeatures.ServerNotFound);
                    }
                    else if (ex.Message.Contains("407"))
                    {
                        retStatusMessage.Add(MFPFeatures.ProxyAuthenticationRequired);
                    }
                    else
                    {
                        retStatusMessage.Add(MFPFeatures.Fail);
                    }
                }
                else
                {
                    retStatusMessage.Add(MFPFeatures.Fail);
                }

            }
            return new Tuple<List<MFPFeatures>, string, string, string, XmlDocument>(retStatusMessage, deviceId, serviceURL, scannerInfoUsingSoap, null);
        }

        /// <summary>
        /// Parses either the MFP SOAP text or the legacy copier document and always returns six
        /// strings in a fixed order: product, location, primary DNS, secondary DNS, HTTPS status,
        /// friendly name. Values not found stay empty, and a parse error is logged and returns
        /// whatever was read before it.
        /// </summary>
        public List<string> GetDeviceInformation(string response, bool isLegacyCopier,
                                                    string ipAddress, XmlDocument legacycopierXml)
        {
            string productName = string.Empty;
            string location = string.Empty;
            string priDns = string.Empty;
            string secDns = string.Empty;
            string httpsStatus = string.Empty;
            string name = string.Empty;

            List<string> deviceInfo = new List<string>();

            try
            {
                if (!isLegacyCopier)
                {
                    // MFP. Proceed with new parsing.
                    XDocument xdoc = XDocument.Parse(response);
                    if (xdoc != null)
                    {
                        XNamespace ns = "urn:schemas-sc-jp:mfp:osa-1-1";
                        // Each loop takes only the first matching element anywhere in the
                        // document.
                        foreach (XElement modelNameElem in xdoc.Descendants("modelName"))
                        {
                            productName = modelNameElem.Value;
                            break;
                        }

                        foreach (XElement friendlyNameElem in xdoc.Descendants("friendlyName"))
                        {
                            name = friendlyNameElem.Value;
                            break;
                        }

                        foreach (XElement locationElem in xdoc.Descendants("address"))
                        {
                            location = locationElem.Value;
                            break;
                        }

                        // DNS sources depend on the address family: IPv4 uses the SOAP values with
                        // an SNMP fallback, IPv6 uses only the v6 elements, and any other result
                        // leaves DNS empty.
                        string addrType = CopierStatus.CheckIpAddressVersionOfMFP(ipAddress);

                        if (addrType == "Ipv4")
                        {
                            foreach (XElement priAddrElem in xdoc.Descendants("primary-address"))
                            {
                                priDns = priAddrElem.Value;
                                break;
                            }

                            foreach (XElement secAddrElem in xdoc.Descendants("secondary-address"))
                            {
                                secDns = secAddrElem.Value;
                                break;
                            }

                            // If either IPv4 server is missing, SNMP is asked for the server list:
                            // its first entry replaces the primary, the second replaces the
                            // secondary only when there are two or more, and an empty SNMP result
                            // keeps the SOAP values.
                            if (string.IsNullOrEmpty(priDns) || string.IsNullOrEmpty(secDns))
                            {
                                int iNoIsOfElem = 0;
                                IntPtr dnsIPElem;

                                SNMPInvoker.QueryOIDTree(ipAddress, DNSserversOID, out iNoIsOfElem, out dnsIPElem, _strHostIP, false);

                                if (iNoIsOfElem > 0)
                                {
                                    string[] ipAddressArr;
                                    ScannersList.IntPtrObj2StrArray(dnsIPElem, iNoIsOfElem, out ipAddressArr, false);
                                    priDns = ipAddressArr[0];
                                    if (iNoIsOfElem > 1)
                                    {
                                        secDns = ipAddressArr[1];
                                    }
                                }
                            }
                        }
                        else if (addrType == "Ipv6")
                        {
                            foreach (XElement v6PriAddrElem in xdoc.Descendants("v6-primary-address"))
                            {
                                priDns = v6PriAddrElem.Value;
                                break;
                            }

                            foreach (XElement V6SecAddrElem in xdoc.Descendants("v6-secondary-address"))
                            {
                                secDns = V6SecAddrElem.Value;
                                break;
                            }
                        }

                        // Only status elements under httpsd-config count.
                        foreach (XElement status in xdoc.Descendants("httpsd-config").Descendants("status"))
                        {
                            httpsStatus = status.Value;
                            break;
                        }

                        if (string.IsNullOrEmpty(httpsStatus))
                        {
                            int iOIDValue = 0;
                            IntPtr arrPtrToHttpsStatusOIDSNMPValueTypeForIpV6;
                            SNMPInvoker.QueryOIDVal(ipAddress, HttpsStatusOID, false, out iOIDValue, out arrPtrToHttpsStatusOIDSNMPValueTypeForIpV6, _strHostIP);
                            if (iOIDValue > 0)
                            {
                                string[] oidVal;
                                ScannersList.IntPtrObj2StrArray(arrPtrToHttpsStatusOIDSNMPValueTypeForIpV6, iOIDValue, out oidVal, true);
                                string Value = oidVal[0] == null ? string.Empty : oidVal[0];
                                // SNMP value 8 maps to true and 5 to false; other values leave the
                                // status empty, which the callers store as false.
                                if (Value != null && Value == "8")
                                {
                                    httpsStatus = "true";
                                }
                                else if (Value != null && Value == "5")
                                {
                                    httpsStatus = "false";
                                }
                            }
                        }
                    }
                }
                else
                {
                    // LegacyCopier. Proceed with old parsing.
                    XmlNode copierNode = legacycopierXml.SelectSingleNode(@"/COPIER[@netscan]");

                    // Product, location and name come from COPIER attributes and DNS from
                    // SETUP/DNS; if an attribute or node is missing, parsing stops there and the
                    // fields read so far are still returned.
                    if (copierNode != null)
                    {
                        productName = copierNode.Attributes.GetNamedItem("type").InnerText;
                        location = copierNode.Attributes.GetNamedItem("Location").InnerText;
                        name = copierNode.Attributes.GetNamedItem("name").InnerText;

                        // The path is absolute, so it searches from the document root.
                        XmlNode dnsNode = copierNode.SelectSingleNode(@"/COPIER[@netscan]/SETUP/DNS");
                        priDns = dnsNode.SelectSingleNode("_1SERVER").InnerText.ToString();
                        secDns = dnsNode.SelectSingleNode("_2SERVER").InnerText.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "GetDeviceInformation");
            }
            deviceInfo.Add(productName);
            deviceInfo.Add(location);
            deviceInfo.Add(priDns);
            deviceInfo.Add(secDns);
            deviceInfo.Add(httpsStatus);
            deviceInfo.Add(name);

            return deviceInfo;
        }

        /// <summary>
        /// Posts a fixed SOAP query for the OSA HTTP and HTTPS settings and returns the response
        /// text, or empty on any error. protocol is the scheme without ://, and an address with no
        /// dot is treated as IPv6 and put in brackets.
        /// </summary>
        private async Task<string> GetOsaPortNumbersUsingSoap(string ipAddress, string protocol)
        {
            string retValue = string.Empty;
            string strSoapUrl = string.Empty;
            try
            {
                if (ipAddress.Contains("."))
                {
                    strSoapUrl = protocol + "://" + ipAddress + "/mfpif-service";
                }
                else
                {
                    strSoapUrl = protocol + "://[" + ipAddress + "]/mfpif-service";
                }

                string byteSopaString = "<soap:Envelope xmlns:soap='http://schemas.xmlsoap.org/soap/envelope/'><soap:Body><get_information xmlns='urn:schemas-sharp-jp:service:mfp-1-1'><requests><request>/system-setting/network/security/service-control/osa-http</request><request>/system-setting/network/security/service-control/osa-http-port</request><request>/system-setting/network/security/service-control/osa-https</request><request>/system-setting/network/security/service-control/osa-https-port</request></requests></get_information></soap:Body></soap:Envelope>";
                byte[] byteSopaHtmlString = Encoding.UTF8.GetBytes(byteSopaString);
                WebRequest.DefaultWebProxy.Credentials = CredentialCache.DefaultCredentials;
                HttpWebRequest requestObject;
                requestObject = (HttpWebRequest)WebRequest.Create(strSoapUrl);
                requestObject.Method = "POST";
                requestObject.Accept = "text/html, application/xhtml+xml, */*";
                requestObject.ContentType = "application/x-www-form-urlencoded";
                requestObject.Headers["Accept-Language"] = "en-US";
                requestObject.Headers["SOAPAction"] = "POST";
                requestObject.Timeout = _httpTimeout;

                (await requestObject.GetRequestStreamAsync()).Write(byteSopaHtmlString, 0, byteSopaHtmlString.Length);
                using (StreamReader sr = new StreamReader((await requestObject.GetResponseAsync()).GetResponseStream(), Encoding.UTF8))
                {
                    retValue = sr.ReadToEnd();
                }
            }

            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "GetOsaPortNumbersUsingSoap");
            }

            return retValue;
        }

        /// <summary>
        /// Finds each request element naming a port setting and reads its sibling value element;
        /// for example, an osa-http-port request whose value/osa-http-port holds 8080 gives (8080,
        /// 10443). Input that cannot be parsed keeps both defaults.
        /// </summary>
        private Tuple<string, string> GetPortNumberFromSoapResponse(string soapResponseContent)
        {
            // Defaults returned when the response lacks a port.
            string httpPortNumber = "10080";
            string httpPSortNumber = "10443";
            try
            {
                XmlDocument xdoc = new XmlDocument();
                xdoc.XmlResolver = null;
                xdoc.LoadXml(soapResponseContent);
                XmlNodeList requestNodes = xdoc.GetElementsByTagName("request");

                if (requestNodes.Count > 0)
                {
                    foreach (XmlNode eachNode in requestNodes)
                    {
                        if (eachNode.InnerText.Equals("/system-setting/network/security/service-control/osa-http-port"))
                        {
                            XmlNode osaHttpPortnode = eachNode.SelectSingleNode("../value/osa-http-port");
                            if (osaHttpPortnode != null)
                            {
                                httpPortNumber = osaHttpPortnode.InnerText;
                            }
                        }
                        else if (eachNode.InnerText.Equals("/system-setting/network/security/service-control/osa-https-port"))
                        {
                            XmlNode osaHttpSPortNode = eachNode.SelectSingleNode("../value/osa-https-port");
                            if (osaHttpSPortNode != null)
                            {
                                httpPSortNumber = osaHttpSPortNode.InnerText;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "GetPortNumberFromSoapResponse");
            }

            return new Tuple<string, string>(httpPortNumber, httpPSortNumber);
        }

        /// <summary>
        /// Signals both the per-device handle and the shared completion event that the throttle in
        /// ValidateIPsInParallelApproach waits on.
        /// </summary>
        private void UpdateThreadDetails(EventWaitHandle evntWaitHandler)
        {
            try
            {
                evntWaitHandler.Set();
                autoRtEvntThreadOpCompleted.Set();
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "UpdateThreadDetails");
            }
        }

        /// <summary>
        /// Thin wrapper over CheckValidIP.
        /// </summary>
        public bool ValidateIPAddress(string scannerIP)
        {
            if (!CheckValidIP(scannerIP))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// True for an IPv4 string that also passes IsValidIPV4, or for any string that parses as
        /// IPv6; text that IPAddress.Parse rejects throws into the catch and gives false.
        /// </summary>
        public static bool CheckValidIP(string scannerIP)
        {
            bool ret = false;
            try
            {
                string strIPAdrVal = scannerIP;
                IPAddress ipaddress;
                byte[] bytes = System.Net.IPAddress.Parse(scannerIP).GetAddressBytes();
                if (IPAddress.TryParse(strIPAdrVal, out ipaddress))
                {
                    switch (ipaddress.AddressFamily)
                    {
                        case System.Net.Sockets.AddressFamily.InterNetwork:
                            //Here Ip is IPv4
                            if (bytes.Length == 4)
                            {
                                // The regex narrows what the parser accepts, since four dotted
                                // decimal parts are required.
                                ret = IsValidIPV4(scannerIP);
                            }
                            break;
                        case System.Net.Sockets.AddressFamily.InterNetworkV6:
                            //Here Ip is IPv6
                            if (bytes.Length == 16)
                            {
                                ret = true;
                            }
                            break;
                    }
                }
                else
                {
                    ret = false;
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "CheckValidIP");
                ret = false;
            }
            return ret;
        }

        public static bool IsValidIPV4(string addr)
        {
            // Requires four dotted octets from 0 to 255 without leading zeros, with the first
            // octet from 1 to 255; a first octet of 0, or any octet such as 01, fails.
            Regex checkIPv4 =
                new Regex("^([1-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])(\\.([0-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])){3}$");
            bool ret = false;
            if (string.IsNullOrEmpty(addr))
            {
                ret = false;
            }
            else
            {
                ret = checkIPv4.IsMatch(addr, 0);
            }
            return ret;
        }

        /// <summary>
        /// Compares the computed ID with scanner.ID; an exception, such as one from a null scanner,
        /// is logged and the result stays true.
        /// </summary>
        public bool IsSameTypeOfCopier(string DeviceId, Scanner scanner)
        {
            bool ret = true;
            try
            {
                if (DeviceId != scanner.ID)
                {
                    ret = false;
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "IsSameTypeOfCopier");
            }
            return ret;
        }

        /// <summary>
        /// Validates one address typed by the user and returns (scanner, status, response text,
        /// copier document). On rejection the scanner is null and the status is NetScanDisabledMfp,
        /// ServerNotFound, MFPNotOfSameType, AlredyExist or an exception message, or empty for Fail
        /// and for an empty SOAP response. _isEditScanner switches the duplicate check between
        /// "must match the edited device" and "must not already exist".
        /// </summary>
        public async Task<Tuple<Scanner, string, string, XmlDocument>> ValidateScanner(string IPAddressOrName, Scanner scanner, bool _isEditScanner)
        {
            try
            {
                bool isLegacyCopier = false;
                string scannerNameOrIP = IPAddressOrName;
                Tuple<List<MFPFeatures>, string, string, string, XmlDocument> scannerFeatures = await GetScannerFeatures(scannerNameOrIP);

                // The checks run in this order, so a device with network scan disabled reports
                // that instead of the empty SOAP response that comes with it.
                if (scannerFeatures.Item1.Contains(MFPFeatures.NetScanDisabledMfp))
                {
                    return new Tuple<Scanner, string, string, XmlDocument>(null, MFPFeatures.NetScanDisabledMfp.ToString(), string.Empty, null);
                }
                else if (scannerFeatures.Item1[0] == MFPFeatures.Fail)
                {
                    return new Tuple<Scanner, string, string, XmlDocument>(null, string.Empty, string.Empty, null);
                }
                else if (scannerFeatures.Item1[0] == MFPFeatures.ServerNotFound)
                {
                    return new Tuple<Scanner, string, string, XmlDocument>(null, MFPFeatures.ServerNotFound.ToString(), string.Empty, null);
                }
                // Skip copiers whose xml-description response is empty. Empty responses are because of soap request timeout or ajnav service disabled at MFP
                else if (scannerFeatures.Item4 == string.Empty)
                {
                    // A proxy that still rejects credentials also ends here, because its probe
                    // leaves the SOAP text empty.
                    return new Tuple<Scanner, string, string, XmlDocument>(null, string.Empty, string.Empty, null);
                }

                if (scannerFeatures.Item1.Contains(MFPFeatures.LegacyCopier))
                {
                    isLegacyCopier = true;
                }

                List<string> deviceInfo = new List<string>();
                deviceInfo = GetDeviceInformation(scannerFeatures.Item4, isLegacyCopier,
                                               scanner.IPAddress, scannerFeatures.Item5);

                // The same ID that is built below for the Scanner (device ID plus product name,
                // with spaces, tabs and newlines removed), computed early for the duplicate
                // checks.
                string deviceId = Regex.Replace(scannerFeatures.Item2 + deviceInfo[0], "[ \t\n]", string.Empty);
                // Editing requires the device to keep its stored ID; adding rejects an ID that is
                // already saved and not deleted.
                if (_isEditScanner && !IsSameTypeOfCopier(deviceId, scanner))
                {
                    return new Tuple<Scanner, string, string, XmlDocument>(null, "MFPNotOfSameType", string.Empty, null);
                }
                else if (!_isEditScanner && IsMfpAlreadyExist(deviceId))
                {
                    return new Tuple<Scanner, string, string, XmlDocument>(null, "AlredyExist", string.Empty, null);
                }

                if (!string.IsNullOrEmpty(deviceInfo[5]))
                {
                    scanner.Name = deviceInfo[5];
                }
                else if (!string.IsNullOrEmpty(deviceInfo[0]))
                {
                    string productName = deviceInfo[0];
                    //For bizhub, type attribute in copiers xml-desccription seems to be empty. And hence taking productname from modelName itself in GetDeviceInformation function
                    //if it is not legacycopier delete the bizhubc
                    if (!isLegacyCopier && productName.Length > 6)
                    {
                        productName = productName.Substring(6, productName.Length - 6);
                    }
                    scanner.Name = productName;
                }
                else
                {
                    scanner.Name = scanner.IPAddress;
                }

                if (string.IsNullOrEmpty(scanner.Location))
                {
                    scanner.Location = deviceInfo[1];
                }
                scanner.ProductName = deviceInfo[0];
                scanner.PrimaryDnsName = deviceInfo[2];
                scanner.SecondaryDnsName = deviceInfo[3];

                if (string.IsNullOrEmpty(deviceInfo[4]))
                {
                    scanner.HttpsStatus = "false";
                }
                else
                {
                    scanner.HttpsStatus = deviceInfo[4];
                }
                if (!string.IsNullOrEmpty(scanner.ProductName))
                {
                    scanner.ID = string.Format("{0}{1}", scannerFeatures.Item2, scanner.ProductName);
                }
                else
                {
                    scanner.ID = scannerFeatures.Item2;
                }
                // remove whitespace characters
                scanner.ID = scanner.ID.Replace(" ", string.Empty);
                scanner.ID = scanner.ID.Replace("\t", string.Empty);
                scanner.ID = scanner.ID.Replace("\n", string.Empty);
                // Manually added devices get MacID 00 instead of the device ID.
                scanner.MacID = "00";
                scanner.CommunityString = _communityString;
                scanner.UseHostName = false;

                ResolveDNSInternally(scanner);
                // get the host name from ipAddress
                try
                {
                    // Looks up the text the user entered, which may be a host name.
                    IPHostEntry hostEntry = await Dns.GetHostEntryAsync(scannerNameOrIP);
                    scanner.HostName = hostEntry.HostName;
                    // Fills a missing IP address from the lookup only when UseHostName is set.
                    if (scanner.UseHostName && (string.IsNullOrEmpty(scanner.IPAddress)))
                    {
                        scanner.IPAddress = GetScannerIP(hostEntry.AddressList);
                    }
                }
                catch (Exception ex)
                {
                    // if host name does not resolve then better not to use hostname
                    scanner.HostName = string.Empty;
                    scanner.UseHostName = false;
                    LogUtility.Logger.WriteLog(ex.Message, "ValidateScanner");
                }

                var tupleRemoteScanPortNumbers = new Tuple<string, string>(string.Empty, string.Empty);
                if (scannerFeatures.Item1.Contains(MFPFeatures.RemoteScanEnabledMfp))
                {
                    tupleRemoteScanPortNumbers = GetPortNumberFromSoapResponse(OsaSoapRes);
                }

                if (isLegacyCopier)
                    scanner.MfpModel = 2;
                else
                    scanner.MfpModel = 1;

                scanner.CodePage = string.Empty;
                // Marks the device as added by hand, unlike devices from discovery.
                scanner.AutoDetected = false;

                scanner.ServiceURL = scannerFeatures.Item3;

                if (scannerFeatures.Item1.Contains(MFPFeatures.NetScanEnabledMfp))
                {
                    scanner.NetScan = true;
                }

                if (scannerFeatures.Item1.Contains(MFPFeatures.RemoteScanEnabledMfp))
                {
                    scanner.RemoteScan = true;
                    scanner.OsaHttpPort = tupleRemoteScanPortNumbers.Item1;
                    scanner.OsaHttpsPort = tupleRemoteScanPortNumbers.Item2;
                }

                if (scannerFeatures.Item1.Contains(MFPFeatures.NovaLMfp))
                {
                    scanner.NovaLMfp = true;
                }

                // Returns the response text and the copier document alongside the filled Scanner.
                return new Tuple<Scanner, string, string, XmlDocument>(scanner, string.Empty, scannerFeatures.Item4, scannerFeatures.Item5);
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "ValidateScanner");
                return new Tuple<Scanner, string, string, XmlDocument>(null, ex.Message, string.Empty, null);
            }
        }

        /// <summary>
        /// Reads the settings file again on each call, so it sees devices saved after this instance
        /// was built; true only when the ID is stored and not in the deleted list, and false on any
        /// read error.
        /// </summary>
        public bool IsMfpAlreadyExist(string DeviceId)
        {
            bool ret = false;
            try
            {
                NSTData nstData = XmlHelper.DeserializeFromFileWithIPSyncObj(App.NSTDataXML, typeof(NSTData)) as NSTData;
                if (nstData.ScannerData.Items.FirstOrDefault(item => item.ID == DeviceId) != null && !nstData.DeletedScanners.Items.Exists(item => item.ID == DeviceId))
                {
                    ret = true;
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "IsMfpAlreadyExist");
            }
            return ret;
        }

        /// <summary>
        /// Tries the device's primary DNS server and, only if that fails, the secondary, using the
        /// cached result for any server tried before; an empty primary leaves the result false
        /// without trying the secondary. The outcome then sets the addressing fields.
        /// </summary>
        public void ResolveDNSInternally(Scanner scanner)
        {
            if (null == scanner)
            {
                return;
            }

            string priDNSServer = scanner.PrimaryDnsName;
            string secDNSServer = scanner.SecondaryDnsName;
            string addrType = CopierStatus.CheckIpAddressVersionOfMFP(scanner.IPAddress);
            string hostSelfIP = string.Empty;
            hostSelfIP = _strIPv4HostIP;
            bool resolveStatus = false;
            // This PC's host name as DNS returns it, passed to the resolve check.
            string nstSetupPcName = GetHostNameOfPC();

            try
            {
                if (!string.IsNullOrEmpty(priDNSServer))
                {
                    // Only a cache miss queries the server, so the Add below is always for a new
                    // key.
                    if (DNSResolutionResultMap == null || !DNSResolutionResultMap.TryGetValue(priDNSServer, out resolveStatus))
                    {
                        resolveStatus = SNMPInvoker.ResolveDNSWrapperFunc(hostSelfIP, priDNSServer, nstSetupPcName);
                        if (DNSResolutionResultMap == null)
                            DNSResolutionResultMap = new Dictionary<string, bool>();
                        DNSResolutionResultMap.Add(priDNSServer, resolveStatus);
                    }

                    if (!resolveStatus && !string.IsNullOrEmpty(secDNSServer))
                    {
                        if (DNSResolutionResultMap == null || !DNSResolutionResultMap.TryGetValue(secDNSServer, out resolveStatus))
                        {
                            resolveStatus = SNMPInvoker.ResolveDNSWrapperFunc(hostSelfIP, secDNSServer, nstSetupPcName);
                            if (DNSResolutionResultMap == null)
                                DNSResolutionResultMap = new Dictionary<string, bool>();
                            DNSResolutionResultMap.Add(secDNSServer, resolveStatus);
                        }
                    }
                }

                // Runs even when no DNS server is known, which applies the failed-resolution
                // mapping.
                UpdateScannerInfoBasedOnDNSResult(ref scanner, resolveStatus);
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "ResolveDNSInternally");
            }
        }

        /// <summary>
        /// Sets how the scanner is addressed from its addressing mode and the DNS result.
        /// </summary>
        public static void UpdateScannerInfoBasedOnDNSResult(ref Scanner scanner, bool resolveStatus)
        {
            // Mapping as (HostAddressingMode, HostAddressing): on success, 2 stays (2,2), 1 stays
            // (1,1) and 0 becomes (0,2); on failure, 2 drops to (1,1), 1 stays (1,1) and 0 becomes
            // (0,1). Other modes are left unchanged.
            if (resolveStatus)
            {
                //DNS Resolution Passed.
                if (scanner.HostAddressingMode == 2)
                {
                    scanner.HostAddressingMode = 2;
                    scanner.HostAddressing = 2;
                }
                else if (scanner.HostAddressingMode == 1)
                {
                    scanner.HostAddressingMode = 1;
                    scanner.HostAddressing = 1;
                }
                else if (scanner.HostAddressingMode == 0)
                {
                    scanner.HostAddressingMode = 0;
                    scanner.HostAddressing = 2;
                }
            }
            else
            {
                //DNS Resolution failed.
                if (scanner.HostAddressingMode == 2)
                {
                    scanner.HostAddressingMode = 1;
                    scanner.HostAddressing = 1;
                }
                else if (scanner.HostAddressingMode == 1)
                {
                    scanner.HostAddressingMode = 1;
                    scanner.HostAddressing = 1;
                }
                else if (scanner.HostAddressingMode == 0)
                {
                    scanner.HostAddressingMode = 0;
                    scanner.HostAddressing = 1;
                }
            }
        }

        /// <summary>
        /// Posts a get_information SOAP query to the device's mfpif-service endpoint, returns the
        /// response text and also stores it in OsaSoapRes. Errors give an empty string, which the
        /// callers take as grounds to skip the device.
        /// </summary>
        public async Task<string> GetScannerInfoUsingSoap(string scannerIP, bool isHttpsRequest)
        {
            string retValue = string.Empty;
            string strProtocol;
            string intSoapUrl = string.Empty;
            string httpString = string.Empty;
            if (isHttpsRequest)
            {
                strProtocol = "https://";
            }
            else
            {
                strProtocol = "http://";
            }

            // A colon marks an IPv6 address, which needs brackets in a URL.
            if (scannerIP.Contains(":"))
            {
                intSoapUrl = strProtocol + "[" + scannerIP + "]/mfpif-service";
            }
            else
            {
                intSoapUrl = strProtocol + scannerIP + "/mfpif-service";
            }
            //RemoteScan related features are considered for the mfps which are #2 OSACapable mfps. We get the value for the tags from SOAP call as listed below
            //Hence adding the SOAP requests to fetch values.
            if (IsRemoteScanEnabledMfp)
            {
                httpString = "<soap:Envelope xmlns:soap='http://schemas.xmlsoap.org/soap/envelope/'><soap:Body><get_information xmlns='urn:schemas-sharp-jp:service:mfp-1-1'><requests><request>/system-status/device/machine-config</request><request>/system-status/device/httpProfile</request><request>/system-status/device/httpHelp</request><request>/system-setting/network/config/dns-config</request><request>/system-setting/network/config/httpsd-config</request><request>/system-setting/network/security/service-control/osa-http</request><request>/system-setting/network/security/service-control/osa-http-port</request><request>/system-setting/network/security/service-control/osa-https</request><request>/system-setting/network/security/service-control/osa-https-port</request></requests></get_information></soap:Body></soap:Envelope>";
            }
            else
            {
                httpString = "<soap:Envelope xmlns:soap='http://schemas.xmlsoap.org/soap/envelope/'><soap:Body><get_information xmlns='urn:schemas-sharp-jp:service:mfp-1-1'><requests><request>/system-status/device/machine-config</request><request>/system-status/device/httpProfile</request><request>/system-status/device/httpHelp</request><request>/system-setting/network/config/dns-config</request><request>/system-setting/network/config/httpsd-config</request></requests></get_information></soap:Body></soap:Envelope>";
            }
            byte[] byteSopaHtmlString = Encoding.UTF8.GetBytes(httpString);

            try
            {
                WebRequest.DefaultWebProxy.Credentials = CredentialCache.DefaultCredentials;
                HttpWebRequest requestObject;
                requestObject = (HttpWebRequest)WebRequest.Create(intSoapUrl);
                requestObject.Method = "POST";
                requestObject.Accept = "text/html, application/xhtml+xml, */*";
                requestObject.ContentType = "application/x-www-form-urlencoded";
                requestObject.Headers["Accept-Language"] = "en-US";
                requestObject.Headers["SOAPAction"] = "POST";
                requestObject.Timeout = _httpTimeout;

                (await requestObject.GetRequestStreamAsync()).Write(byteSopaHtmlString, 0, byteSopaHtmlString.Length);
                using (StreamReader sr = new StreamReader((await requestObject.GetResponseAsync()).GetResponseStream(), Encoding.UTF8))
                {
                    retValue = sr.ReadToEnd();
                }
            }
            catch (WebException webException)
            {
                // Only connection failures are logged; other web errors return empty without a log
                // entry.
                if (webException.Status == WebExceptionStatus.ConnectFailure)
                {
                    LogUtility.Logger.WriteLog(webException.Message, "ValidateScanner ConnectFailure");
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "ValidateScanner");
            }

            // Stored even when empty, so an earlier device's response is not reused for this one.
            OsaSoapRes = retValue;
            return retValue;
        }

        /// <summary>
        /// Returns this PC's host name as resolved by DNS, which may be the fully qualified form.
        /// </summary>
        private string GetHostNameOfPC()
        {
            String computerName;
            computerName = System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName()).HostName;
            return computerName;
        }

        /// <summary>
        /// Returns the last non-loopback IPv4 or IPv6 address in the list, or empty when there is
        /// none.
        /// </summary>
        private string GetScannerIP(IPAddress[] ipEntry)
        {
            string retVal = string.Empty;
            foreach (IPAddress ipAdd in ipEntry)
            {
                if (!System.Net.IPAddress.IsLoopback(ipAdd))
                {
                    string strIPAdrVal = ipAdd.ToString();
                    IPAddress ipaddress;
                    if (IPAddress.TryParse(strIPAdrVal, out ipaddress))
                    {
                        switch (ipaddress.AddressFamily)
                        {
                            case System.Net.Sockets.AddressFamily.InterNetwork:
                                //Here Ip is IPv4
                                retVal = strIPAdrVal;
                                break;
                            case System.Net.Sockets.AddressFamily.InterNetworkV6:
                                //Here Ip is IPv6
                                retVal = strIPAdrVal;
                                break;
                        }
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Writes the current proxy settings for the logged-in Windows user back to the settings
        /// file, updating that user's entry or adding one. Nothing is saved without both a user
        /// name and a password, or when the settings hold no proxy list. The password is encrypted
        /// before it is stored, and the whole object loaded by the constructor is serialized.
        /// </summary>
        public void SaveProxyInfoToNstDataFile()
        {
            try
            {
                if (string.IsNullOrEmpty(_proxyServerInfo.ProxyUserName) || string.IsNullOrEmpty(_proxyServerInfo.ProxyPassword))
                    return; // Nothing to save. Proxy authentication is not performed.

                Service serviceNode = _nstData.Service;
                string currentLoggedInUser = WindowsIdentity.GetCurrent().Name;
                ProxyConfig proxyConfig = serviceNode.ProxyList;
                ProxyServer proxyServerNode = null;

                if (null != proxyConfig)
                {
                    proxyServerNode = proxyConfig.Items.FirstOrDefault(item => item.LoginName == currentLoggedInUser);

                    if (null != proxyServerNode)
                    {
                        // update existing node
                        proxyServerNode.Address = _proxyServerInfo.ProxyIPAddress;
                        proxyServerNode.ProxyUserName = _proxyServerInfo.ProxyUserName;
                        proxyServerNode.ProxyPassword = GenUtilsInternal.passwordEncrypt(_proxyServerInfo.ProxyPassword, "<PROXY_PASSWORD_KEY>");
                    }
                    else
                    {
                        // add new node
                        proxyServerNode = new ProxyServer();
                        proxyServerNode.LoginName = currentLoggedInUser;
                        proxyServerNode.Address = _proxyServerInfo.ProxyIPAddress;
                        proxyServerNode.ProxyUserName = _proxyServerInfo.ProxyUserName;
                        proxyServerNode.ProxyPassword = GenUtilsInternal.passwordEncrypt(_proxyServerInfo.ProxyPassword, "<PROXY_PASSWORD_KEY>");
                        proxyConfig.Add(proxyServerNode);
                    }

                    // Serialized only inside the null check, so a missing proxy list writes
                    // nothing.
                    SerializeManager.XmlHelper.SerializeToFileWithIPSyncObj(_nstData, App.NSTDataXML);
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "SaveProxyInfoToNstDataFile");
            }
        }
    }
}
