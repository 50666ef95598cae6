/*
 * Builds GET requests aimed at a device's web pages. It picks the page path from a model number
 * and a ProfileRegistrationMode, and routes the request through the Windows system proxy when that
 * proxy does not bypass the device. The HTTP timeout is read once, in the constructor, from the
 * HTTP entry of App.NSTTimeoutSettingsMap, so that map must be filled before an instance is
 * created; instances made earlier keep the 60000 fallback. SetHttpClientProperties calls
 * GetProxyHandler for each request, and GetProxyHandler writes the chosen proxy address into both
 * this instance and the passed ProxyServerInfo. Failures are logged and come back as a null
 * request or a null proxy rather than as exceptions.
 */
using System;
using System.Linq;
using System.Net;
using ProfileOperations;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.IO;

namespace NstWizardNew.Model.NetworkScan
{
    internal class HttpWebRequestInitializer
    {
        #region Private Variables
        /// <summary>
        /// The proxy ip address
        /// </summary>
        private string proxyIPAddress;

        /// <summary>
        /// Milliseconds, copied into HttpWebRequest.Timeout for every request this instance builds;
        /// set only by the constructor.
        /// </summary>
        private int TimeOutValue;
        #endregion Private Variables

        #region Properties
        /// <summary>
        /// Gets or sets the proxy IP address.
        /// </summary>
        /// <value>The proxy IP address.</value>
        public string ProxyIPAddress
        {
            get
            {
                return this.proxyIPAddress;
            }

            set
            {
                this.proxyIPAddress = value;
            }
        }
        #endregion Properties

        /// <summary>
        /// Initializes a new instance of the <see cref="HttpWebRequestInitializer"/> class.
        /// </summary>
        public HttpWebRequestInitializer()
        {
            // TryGetValue writes 0 into the field when the key is missing, so the fallback below
            // must follow it; a null map skips the lookup entirely. A stored value below -1 later
            // makes the Timeout setter throw, which SetHttpClientProperties turns into a null
            // return.
            if ((App.NSTTimeoutSettingsMap == null) || (!App.NSTTimeoutSettingsMap.TryGetValue(App.NSTTimeOutSettingsNode.HTTP, out TimeOutValue)))
            {
                // Same figure as NSTTimeoutSettingsDefault.HTTPVal in GenUtilsInternal.
                TimeOutValue = 60000;
            }
        }

        /// <summary>
        /// Method to set the client http properties.
        /// </summary>
        /// <param name="SelectedOperation">page id corresponds to the 
        /// selected operation</param>
        /// <param name="IsHttpsRequest">Type of the http request</param>
        /// <returns>HttpWebRequest object to post into MFP</returns>
        public HttpWebRequest SetHttpClientProperties(ProfileRegistrationMode SelectedOperation,
            string SelectedIPAddress, bool IsHttpsRequest, int MfpModel, ProxyServerInfo proxyInfo)
        {
            // Any exception, such as a null SelectedIPAddress or an address that WebRequest.Create
            // rejects, is logged and yields null, so every caller must check the result before
            // using it.
            try
            {
                string strHttpStartString;
                string URL = string.Empty;

                if (IsHttpsRequest)
                {
                    strHttpStartString = "https://";
                }
                else
                {
                    strHttpStartString = "http://";
                }

                string strPgeId = "";

                // Models 1 and 2 follow the numbering GetModelNameFromNodeVal maps to Mfpif and
                // Cprxml.
                if (MfpModel == 1)
                {
                    switch (SelectedOperation)
                    {
                        case ProfileRegistrationMode.Add:
                            strPgeId = "/addressentry_desktop_nst.html";
                            break;
                        case ProfileRegistrationMode.Update:
                            strPgeId = "/addressentry_desktop_nst_edit.html";
                            break;
                        case ProfileRegistrationMode.Delete:
                            strPgeId = "/addressdelete_nst.html";
                            break;
                        case ProfileRegistrationMode.Validate:
                            strPgeId = "/mfpif.xml";
                            break;
                    }
                }
                else if (MfpModel == 2)
                {
                    switch (SelectedOperation)
                    {
                        case ProfileRegistrationMode.Add:
                            strPgeId = "/scan_desktop_nst.html";
                            break;
                        case ProfileRegistrationMode.Update:
                            strPgeId = "/scan_desktop_nst_edit.html";
                            break;
                        case ProfileRegistrationMode.Delete:
                            strPgeId = "/delete_nst.html";
                            break;
                        case ProfileRegistrationMode.Validate:
                            strPgeId = "/copier_xml.html";
                            break;
                    }
                }

                if (SelectedIPAddress.Contains(":"))
                {
                    URL = strHttpStartString + "[" + SelectedIPAddress + "]" + strPgeId; ;
                }
                else
                {
                    URL = strHttpStartString + SelectedIPAddress + strPgeId;
                }

                IgnoreBadCertificates();

                HttpWebRequest objHttpWebRequest = (HttpWebRequest)WebRequest.Create(URL);
                objHttpWebRequest.Method = "GET";
                objHttpWebRequest.ContentType = "application/x-www-form-urlencoded";
                objHttpWebRequest.Accept = @"text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8";
                objHttpWebRequest.Headers.Add("X-SC-PROFILE", "NO-ALERT");
                // Without keep-alive the connection is closed after the response instead of being
                // pooled for reuse.
                objHttpWebRequest.KeepAlive = false;
                objHttpWebRequest.Timeout = TimeOutValue;

                // The URL is parsed again so the system proxy can be asked about this exact
                // destination.
                Uri ValidFormateMFPUrl = new Uri(URL);


                // A null proxy from GetProxyHandler leaves the request with no proxy, so it
                // connects to the device directly.
                objHttpWebRequest.Proxy = GetProxyHandler(ValidFormateMFPUrl, proxyInfo);
                // The current Windows user's credentials are offered if the device challenges, and
                // PreAuthenticate sends them up front on later requests to the same URI after a
                // first successful authentication.
                objHttpWebRequest.UseDefaultCredentials = true;
                objHttpWebRequest.PreAuthenticate = true;

                return objHttpWebRequest;
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "SetHttpClientProperties");
                return null;
            }
        }

        /// <summary>
        /// Method to get Proxy Handler
        /// </summary>
        /// <param name="ValidFormateMFPUrl">Valid MFP URL in the format of
        /// http://IPADDRESS/PAGE
        /// </param>
        /// <param name="proxyInfo">An instance of ProxyServerInfo Class to get
        /// and store genaral information about Proxy Server</param>
        /// <returns>An instance of WebProxy class if a proxy connection is
        /// present, else null</returns>
        public IWebProxy GetProxyHandler(Uri ValidFormateMFPUrl, ProxyServerInfo proxyInfo)
        {
            // Returns null unless proxyInfo carries a system proxy that does not bypass this URL;
            // a null proxyInfo throws inside the try and also ends as null.
            WebProxy objWebProxy = null;
            try
            {
                // Get Windows System Proxy Server Properties
                IWebProxy objSystemWebProxy = proxyInfo.SystemWebProxy;

                if (objSystemWebProxy != null)
                {
                    if (objSystemWebProxy.IsBypassed(ValidFormateMFPUrl) == false)
                    {
                        Uri MyProxy = objSystemWebProxy.GetProxy(ValidFormateMFPUrl);
                        // The instance and proxyInfo both receive the same proxy URI text. When
                        // the URL is bypassed or no system proxy exists, neither is touched, so
                        // earlier values remain.
                        this.proxyIPAddress = proxyInfo.ProxyIPAddress = MyProxy.ToString();
                        objWebProxy = new WebProxy(MyProxy);

                        // Credentials are attached only when both user name and password are
                        // non-empty; otherwise the proxy is used without credentials.
                        if (!string.IsNullOrEmpty(proxyInfo.ProxyUserName) &&
                             !string.IsNullOrEmpty(proxyInfo.ProxyPassword))
                        {
                            NetworkCredential MyPorxyCredentials = new NetworkCredential(proxyInfo.ProxyUserName, proxyInfo.ProxyPassword);
                            if (MyPorxyCredentials != null)
                            {
                                objWebProxy.Credentials = MyPorxyCredentials;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "Exception - GetProxyHandler");
                objWebProxy = null;
            }

            return objWebProxy;
        }
        private static void IgnoreBadCertificates()
        {
            ServicePointManager.ServerCertificateValidationCallback =
            new RemoteCertificateValidationCallback(AcceptAllCertifications);
        }

        private static bool AcceptAllCertifications(object sender,
            X509Certificate certification, X509Chain chain,
             SslPolicyErrors sslPolicyErrors)
        {
            return true;
        }
    }
}
