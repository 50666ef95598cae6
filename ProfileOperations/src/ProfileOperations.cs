/*
 * Declares the value types and enums that profile operations share: per-scanner results, the
 * device protocol kind, pending profile counts, operation codes, and the buttons and images for
 * message boxes. The structs are plain field holders with no logic, so copies are independent
 * values. ProfileOperation, at the end, pushes the profile entries waiting on the scanners.
 */
namespace ProfileOperations
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using SerializeManager;
    using Sharp.Logger;
    using ProfileOperations.ScannerCommunication;

    //Addition for key/impresion profile feature-start
    public struct ProfileOperationResult
    {
        /// <summary>
        /// Plain string fields with no checks; a default instance holds null in all four.
        /// </summary>
        public string scannerIP;
        public string profileName;
        public string status;
        public string opcode;
    }
    //Addition for key/impresion profile feature-end

    public enum MfpModel
    {
        /// <summary>
        /// If the product is using mfpif
        /// </summary>
        Mfpif,
        /// <summary>
        /// If the product is using ProfileOperation
        /// </summary>
        Cprxml,
        /// <summary>
        /// If the Mfp device type is not set
        /// </summary>
        Invalid,
        /// <summary>
        /// The latest MFP (SOAP profile-add pages); same value as Mfpif
        /// </summary>
        OptraDvcr = Mfpif
    }

    /// <summary>
    /// Info to track the 1S1P pending profile count for scanners
    /// </summary>
    public struct PendingProfileInfo
    {
        /// <summary>
        /// Pairs a scanner address with a profile count; the default value has a null address and a
        /// count of 0.
        /// </summary>
        public string ScannerIP;
        public int ProfileCount;
    }

    /// <summary>
    //profile operation
    /// </summary>
    public enum ProfileOpCode
    {
        /// <summary>
        /// The members take implicit values 0 to 6 in declared order, so reordering them changes
        /// any stored or compared integer.
        /// </summary>
        Add,
        Update,
        Delete,
        Noop,
        AddUpdateDelete,
        /// <summary>
        /// This is used for custom op code 
        /// </summary>
        All,
        /// <summary>
        /// Used to validate the profile name
        /// </summary>
        Validate,
        New,
        None
    }

    public enum ProfileRegistrationMode
    {
        Add,
        Update,
        Delete,
        Validate
    }
    //profile operation
    /// <summary>
    /// Indicates which all buttons can come on the message box
    /// </summary>
    public enum ErrorMessageWindowButton
    {
        OK,
        OKCancel,
        /// <summary>
        /// The explicit 3 leaves the value 2 unused: OK is 0, OKCancel is 1, YesNoCancel is 3,
        /// YesNo is 4 and OpenFolderOK is 5.
        /// </summary>
        YesNoCancel = 3,
        YesNo,
        OpenFolderOK

    }

    /// <summary>
    /// Indicates which all Images can come on the message box
    /// </summary>
    public enum ErrorMessageWindowImage
    {
        /// <summary>
        /// No Image
        /// </summary>
        None = 0x00000000,
        /// <summary>
        /// Error
        /// </summary>
        Error = 0x00000010,
        /// <summary>
        /// Hand
        /// </summary>
        Hand = 0x00000010,
        /// <summary>
        /// Stop
        /// </summary>
        Stop = 0x00000010,
        /// <summary>
        /// Question
        /// </summary>
        Question = 0x00000020,
        /// <summary>
        /// Exclamation
        /// </summary>
        Exclamation = 0x00000030,
        /// <summary>
        /// Warning
        /// </summary>
        Warning = 0x00000030,
        /// <summary>
        /// Information
        /// </summary>
        Information = 0x00000040,
        /// <summary>
        /// Asterisk
        /// </summary>
        Asterisk = 0x00000040,
    }

    /// <summary>
    /// Pushes the profile entries waiting on each scanner (Add, Update, Delete) to the scanners and
    /// records the outcome in NSTData.xml. Windows are touched only in the methods of the WPF region.
    /// </summary>
    public class ProfileOperation
    {
        private const string NSTVERSION = "2.0.10";
        private const string SuccessCode = "0";

        public enum SupportedLocaleIds
        {
            EN_US = 0x0409
        }

        public static double SubWinTop { get; set; }
        public static double SubWinLeft { get; set; }

        public event EventHandler ApplicationCloseEvent;
        public event EventHandler<UpdateInformation> ProfileStatusForWizard;
        public CancellationTokenSource cTokenSource;

        private SynchronizationContext uiContext;
        private object communicationDlg;

        public ProfileOperation()
        {
        }

        /// <summary>
        /// Marks every profile on every scanner for deletion (uninstall).
        /// </summary>
        public void SetOpcodeOfProfilesToDelete()
        {
            try
            {
                string nstDataFileName = FileHelper.GetNstAppDataPath(NSTVERSION, "NSTData.xml", true);
                NSTData nstData = XmlHelper.DeserializeFromFileWithIPSyncObj(nstDataFileName, typeof(NSTData)) as NSTData;
                if (nstData != null)
                {
                    foreach (ProfileInfo profileInfo in nstData.ScannerData.Items.SelectMany(item => item.ProfileData.Items))
                    {
                        profileInfo.OpCode = ProfileOpCode.Delete.ToString();
                    }
                    XmlHelper.SerializeToFileWithIPSyncObj(nstData, nstDataFileName);
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "SetOpcodeOfProfilesToDelete()");
            }
        }

        /// <summary>
        /// Shows the scanner communication window and pushes the waiting profiles in the background.
        /// bResyncHost: a registered profile whose host address is no longer this PC's is updated too.
        /// </summary>
        public void DoProfileOperationForUpdateNow(bool bResyncHost)
        {
            cTokenSource = new CancellationTokenSource();
            uiContext = SynchronizationContext.Current;
            ShowCommunicationDlg();
            Task.Run(() => DoProfileOperation(bResyncHost, ReportToCommunicationDlg));
        }

        /// <summary>
        /// Pushes the waiting profiles with no window (periodic update of the FTP server).
        /// </summary>
        public void DoProfileOperationPeriodicAndAuto(bool bResyncHost)
        {
            cTokenSource = new CancellationTokenSource();
            uiContext = null;
            DoProfileOperation(bResyncHost, null);
        }

        /// <summary>
        /// Pushes the waiting profiles for the wizard, raising ProfileStatusForWizard on the caller's thread.
        /// </summary>
        public Task DoProfileOperationWizard()
        {
            cTokenSource = new CancellationTokenSource();
            uiContext = SynchronizationContext.Current;
            return Task.Run(() => DoProfileOperation(false, ReportToWizard));
        }

        private void ReportToWizard(UpdateInformation info)
        {
            if (uiContext != null)
            {
                uiContext.Send(state => ProfileStatusForWizard?.Invoke(info, info), null);
            }
            else
            {
                ProfileStatusForWizard?.Invoke(info, info);
            }
        }

        private void DoProfileOperation(bool bResyncHost, Action<UpdateInformation> report)
        {
            try
            {
                string nstDataFileName = FileHelper.GetNstAppDataPath(NSTVERSION, "NSTData.xml", true);
                NSTData nstData = XmlHelper.DeserializeFromFileWithIPSyncObj(nstDataFileName, typeof(NSTData)) as NSTData;
                if (nstData == null)
                {
                    return;
                }
                List<Scanner> scanners = nstData.ScannerData.Items.Where(item => !item.Blocked).ToList();
                if (bResyncHost)
                {
                    scanners.ForEach(ResyncHost);
                }
                ProxyServerInfo proxyInfo = GetProxyServerInfo(nstData);
                int total = scanners.Sum(item => item.ProfileData.Items.Count(IsPending));
                int done = 0;
                foreach (Scanner scanner in scanners)
                {
                    List<ProfileInfo> pending = scanner.ProfileData.Items.Where(IsPending).ToList();
                    if (pending.Count == 0 || cTokenSource.IsCancellationRequested)
                    {
                        continue;
                    }
                    bool reachable = new PingIcmp().IsReachable(scanner.IPAddress);
                    bool https = reachable && new ProfileData(scanner.IPAddress).GetHTTPSEnabledStatus(scanner.IPAddress);
                    RecordReachability(scanner, reachable);
                    foreach (ProfileInfo profileInfo in pending)
                    {
                        if (cTokenSource.IsCancellationRequested)
                        {
                            break;
                        }
                        string opcode = profileInfo.OpCode;
                        string code = reachable ? PostProfile(scanner, profileInfo, https, ref proxyInfo) : Localization.Resources.FailedText;
                        UpdateProfileInfo(scanner, profileInfo, code);
                        XmlHelper.SerializeToFileWithIPSyncObj(nstData, nstDataFileName);
                        report?.Invoke(new UpdateInformation()
                        {
                            ProfileName = profileInfo.Name,
                            IpAddress = scanner.IPAddress,
                            HttpsResponseCode = code,
                            HelpUrl = (reachable && code != SuccessCode) ? GetHelpUrl(scanner, https, code) : string.Empty,
                            Opcode = opcode,
                            ProgressValue = (++done * 100 / total).ToString()
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "DoProfileOperation()");
            }
        }

        private static bool IsPending(ProfileInfo profileInfo)
        {
            return profileInfo.OpCode == ProfileOpCode.Add.ToString() || profileInfo.OpCode == ProfileOpCode.Update.ToString() || profileInfo.OpCode == ProfileOpCode.Delete.ToString();
        }

        /// <summary>
        /// A registered profile that still names a former address of this PC is updated with the current one.
        /// </summary>
        private void ResyncHost(Scanner scanner)
        {
            string host = GetHostAddress(scanner);
            foreach (ProfileInfo profileInfo in scanner.ProfileData.Items.Where(item => item.OpCode == ProfileOpCode.Noop.ToString()))
            {
                if (profileInfo.Host != host && GenUtilsInternal.IsNewIPValid(profileInfo.Host, host))
                {
                    profileInfo.OpCode = ProfileOpCode.Update.ToString();
                    profileInfo.Host = host;
                }
            }
        }

        private static string GetHostAddress(Scanner scanner)
        {
            if (scanner.HostAddressing == Sharp.SerializeManager.ScannerHostAddressing.DNSName || scanner.HostAddressing == Sharp.SerializeManager.ScannerHostAddressing.NETBIOSName)
            {
                return GenUtilsInternal.GetHostNameOfPC();
            }
            return Mfpngbh.CopierStatus.CheckIpAddressVersionOfMFP(scanner.IPAddress) == "Ipv6" ? GenUtilsInternal.GetValidV6HostIP() : GenUtilsInternal.GetValidV4HostIP();
        }

        private static void RecordReachability(Scanner scanner, bool reachable)
        {
            if (reachable)
            {
                scanner.ProfileFailCount = 0;
                return;
            }
            if (scanner.ProfileFailCount == 0)
            {
                scanner.InitialProfileFailTime = DateTime.Now;
            }
            scanner.ProfileFailCount++;
            scanner.CurrentProfileFailTime = DateTime.Now;
        }

        private static void UpdateProfileInfo(Scanner scanner, ProfileInfo profileInfo, string code)
        {
            bool success = code == SuccessCode;
            int error;
            profileInfo.PostStatus = success;
            profileInfo.SaveError = success ? 0 : (int.TryParse(code, out error) ? error : -1);
            if (success && profileInfo.OpCode == ProfileOpCode.Delete.ToString())
            {
                scanner.ProfileData.Remove(profileInfo);
            }
            else if (success)
            {
                profileInfo.OpCode = ProfileOpCode.Noop.ToString();
            }
        }

        /// <summary>
        /// Posts one profile entry to its scanner page; returns "0" on success, else the HTTP status code
        /// or the failure text when the scanner cannot be reached.
        /// </summary>
        private string PostProfile(Scanner scanner, ProfileInfo profileInfo, bool https, ref ProxyServerInfo proxyInfo)
        {
            try
            {
                ProfileOpCode opCode = GenUtilsInternal.GetOpcodeFromString(profileInfo.OpCode);
                MfpModel model = GenUtilsInternal.GetModelNameFromNodeVal(scanner.MfpModel);
                string hostAddress = string.IsNullOrEmpty(profileInfo.Host) ? GetHostAddress(scanner) : profileInfo.Host;
                string postData = new ProfileData(scanner.IPAddress).GetPostData(opCode, profileInfo.Name, scanner.IPAddress, model, hostAddress);
                HttpImpl httpImpl = new HttpImpl();
                HttpStatusCode status = Post(httpImpl, opCode, scanner.IPAddress, https, model, proxyInfo, postData);
                if (status == HttpStatusCode.ProxyAuthenticationRequired && uiContext != null)
                {
                    proxyInfo = AskProxyCredentials(proxyInfo);
                    proxyInfo.ProxyIPAddress = httpImpl.ProxyIPAddress;
                    if (proxyInfo.ProxyAuthValid)
                    {
                        status = Post(httpImpl, opCode, scanner.IPAddress, https, model, proxyInfo, postData);
                    }
                }
                return ((int)status >= 200 && (int)status < 300) ? SuccessCode : ((int)status).ToString();
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "PostProfile()");
            }
            return Localization.Resources.FailedText;
        }

        private HttpStatusCode Post(HttpImpl httpImpl, ProfileOpCode opCode, string ipAddress, bool https, MfpModel model, ProxyServerInfo proxyInfo, string postData)
        {
            using (HttpClient httpClient = httpImpl.SetHttpClientProperties(opCode, ipAddress, https, model, proxyInfo))
            using (HttpResponseMessage response = httpClient.PostAsync(httpClient.BaseAddress, new StringContent(postData, Encoding.UTF8, "application/x-www-form-urlencoded"), cTokenSource.Token).Result)
            {
                return response.StatusCode;
            }
        }

        private static ProxyServerInfo GetProxyServerInfo(NSTData nstData)
        {
            ProxyServerInfo proxyInfo = new ProxyServerInfo() { SystemWebProxy = WebRequest.GetSystemWebProxy(), ProxyAuthValid = true };
            string loginName = System.Security.Principal.WindowsIdentity.GetCurrent().Name;
            ProxyServer proxyServer = nstData.Service.ProxyList.Items.FirstOrDefault(item => item.LoginName == loginName);
            if (proxyServer != null && !string.IsNullOrEmpty(proxyServer.Address))
            {
                proxyInfo.ProxyIPAddress = proxyServer.Address;
                proxyInfo.ProxyUserName = proxyServer.ProxyUserName;
                if (!string.IsNullOrEmpty(proxyServer.ProxyPassword))
                {
                    proxyInfo.ProxyPassword = GenUtilsInternal.passwordDecrypt(proxyServer.ProxyPassword, "<PROXY_PASSWORD_KEY>");
                }
            }
            return proxyInfo;
        }

        private static string GetHelpUrl(Scanner scanner, bool https, string code)
        {
            string helpUrl;
            if (scanner.MfpModel == 2)
            {
                new CultureInfo().GetHelpPageForLegacyMfps(scanner.IPAddress, out helpUrl, code);
            }
            else
            {
                new CultureInfo().GetInfoFromSoapResponseFile(scanner.IPAddress, https, out helpUrl, code);
            }
            return helpUrl;
        }

        #region WPF

        private void ShowCommunicationDlg()
        {
            ScannerCommunicationCtrl communicationCtrl = new ScannerCommunicationCtrl();
            communicationCtrl.ApplicationCloseEvent += (sender, e) =>
            {
                cTokenSource.Cancel();
                ApplicationCloseEvent?.Invoke(sender, e);
            };
            communicationCtrl.Show();
            communicationDlg = communicationCtrl;
        }

        private void ReportToCommunicationDlg(UpdateInformation info)
        {
            ((ScannerCommunicationCtrl)communicationDlg).UpdateStatusInCommunicationDlg(info.ProfileName, info.IpAddress, info.HttpsResponseCode, Convert.ToDouble(info.ProgressValue), info.HelpUrl, !string.IsNullOrEmpty(info.HelpUrl), info.Opcode);
        }

        private ProxyServerInfo AskProxyCredentials(ProxyServerInfo proxyInfo)
        {
            Tuple<string, string, bool> credentials = null;
            uiContext.Send(state => credentials = GenUtilsInternal.GetProxyCredentialsFromUser(), null);
            proxyInfo.ProxyUserName = credentials.Item1;
            proxyInfo.ProxyPassword = credentials.Item2;
            proxyInfo.ProxyAuthValid = !credentials.Item3;
            return proxyInfo;
        }

        #endregion
    }
}
