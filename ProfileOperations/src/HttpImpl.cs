/*
 * Builds an HttpClient for talking to a device at a given IP address, choosing the page path from
 * the device model and the profile operation. SetHttpClientProperties composes the URL and asks
 * GetProxyHandler for a handler that applies the system proxy and optional proxy credentials. It
 * then sets the base address, headers and the timeout supplied through a constructor.
 * GetProxyHandler also records the resolved proxy address in a field that the ProxyIPAddress
 * property exposes, so that property reflects the most recent call. Failures inside
 * SetHttpClientProperties are logged and turned into a null return, so callers must check for
 * null.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using Microsoft.Win32;
using System.IO;

namespace ProfileOperations
{
    class HttpImpl
    {
        /// <summary>
        /// Last proxy URI resolved by GetProxyHandler; left unchanged when the target bypasses the
        /// proxy or no system proxy is given.
        /// </summary>
        private string proxyIPAddress = string.Empty;
        /// <summary>
        /// Request timeout in milliseconds, applied to each client built by
        /// SetHttpClientProperties.
        /// </summary>
        private int httpTimeout = 0;

        public string ProxyIPAddress
        {
            get
            {
                return proxyIPAddress;
            }
            set
            {
                proxyIPAddress = value;
            }
        }

        public HttpImpl()
        {
            proxyIPAddress = string.Empty;
            // Reads the timeout from configuration, passing the HTTP settings node together with
            // the HTTP default value.
            httpTimeout = GenUtilsInternal.QueryConfigValue(GenUtilsInternal.NSTTimeOutSettingsNode.HTTP, GenUtilsInternal.NSTTimeoutSettingsDefault.HTTPVal);
        }

        public HttpImpl(int HTTPTimeout)
        {
            proxyIPAddress = string.Empty;
            httpTimeout = HTTPTimeout;
        }

        /// <summary>
        /// Returns null for a model other than value 0 or Cprxml, and for any exception, so the
        /// caller gets either a configured client or nothing.
        /// </summary>
        public System.Net.Http.HttpClient SetHttpClientProperties(ProfileOpCode SelectedOperation, string SelectedIPAddress, bool IsHttpsRequest, MfpModel model, ProxyServerInfo proxyInfo)
        {
            LogUtility.Logger.WriteLog("Start of creating HttpClient object and setting the properties", "SetHttpClientProperties");
            LogUtility.Logger.WriteLog("HttpClient Properties: Selected Operation = " + SelectedOperation.ToString() + " and IsHttpsRequest = " + IsHttpsRequest.ToString(), "SetHttpClientProperties");

            try
            {
                string protocol = string.Empty;
                string URLToMFP = string.Empty;
                if (IsHttpsRequest)
                {
                    protocol = "https://";
                }
                else
                {
                    protocol = "http://";
                }
                string Protocalfile = "";

                // Model value 0 and Cprxml use different page sets; an operation outside the four
                // listed leaves the path empty, so the URL points at the host root.
                if ((int)model == 0)
                {
                    switch (SelectedOperation)
                    {
                        case ProfileOpCode.Add:
                            Protocalfile = "/addressentry_desktop_nst.html";
                            break;
                        case ProfileOpCode.Update:
                            Protocalfile = "/addressentry_desktop_nst_edit.html";
                            break;
                        case ProfileOpCode.Delete:
                            Protocalfile = "/addressdelete_nst.html";
                            break;
                        case ProfileOpCode.Validate:
                            Protocalfile = "/mfpif.xml";
                            break;
                        default:
                            break;
                    }
                }
                else if ((int)model == (int)MfpModel.Cprxml)
                {
                    switch (SelectedOperation)
                    {
                        case ProfileOpCode.Add:
                            Protocalfile = "/scan_desktop_nst.html";
                            break;
                        case ProfileOpCode.Update:
                            Protocalfile = "/scan_desktop_nst_edit.html";
                            break;
                        case ProfileOpCode.Delete:
                            Protocalfile = "/delete_nst.html";
                            break;
                        case ProfileOpCode.Validate:
                            Protocalfile = "/copier_xml.html";
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    return null;
                }

                if (SelectedIPAddress.Contains(":"))
                {
                    URLToMFP = protocol + "[" + SelectedIPAddress + "]" + Protocalfile;
                }
                else
                {
                    URLToMFP = protocol + SelectedIPAddress + Protocalfile;
                }


                LogUtility.Logger.WriteLog("Complete URL to the MFP is " + URLToMFP, "SetHttpClientProperties");
                // A malformed address makes Uri throw UriFormatException, a FormatException, which
                // is caught below and yields null.
                Uri validFormateMFPUrl = new Uri(URLToMFP);
                HttpClientHandler proxyhandle = GetProxyHandler(validFormateMFPUrl, proxyInfo);

                IgnoreBadCertificates(proxyhandle);

                HttpClient httpclient = new HttpClient(proxyhandle);

                httpclient.BaseAddress = validFormateMFPUrl;
                // Sends request bodies at once instead of waiting for a 100-continue reply.
                httpclient.DefaultRequestHeaders.ExpectContinue = false;

                string nstConfig = SerializeManager.FileHelper.GetNstAppDataPath("2.0.10", "NstConfig.xml", true);
                // The header is added when no config file exists, or when it exists and its
                // XSCProfileHeader flag is true; a file that fails to deserialize or has the flag
                // off leaves the header out.
                if (File.Exists(nstConfig))
                {
                    var nstConfigEntry = SerializeManager.XmlHelper.DeserializeFromFileWithIPSyncObj(nstConfig, typeof(SerializeManager.NstConfigEntry)) as SerializeManager.NstConfigEntry;
                    if (nstConfigEntry != null && nstConfigEntry.nstConfig != null && nstConfigEntry.nstConfig.XSCProfileHeader == true)
                    {
                        httpclient.DefaultRequestHeaders.Add("X-SC-PROFILE", "NO-ALERT");
                    }
                }
                else
                {
                    httpclient.DefaultRequestHeaders.Add("X-SC-PROFILE", "NO-ALERT");
                }

                // Uses the milliseconds argument, so a timeout of 30000 gives 30 seconds; a value
                // of zero makes the Timeout setter throw ArgumentOutOfRangeException, which the
                // matching catch turns into null.
                httpclient.Timeout = new TimeSpan(0, 0, 0, 0, httpTimeout);
                // Asks the server to close the connection after each response, so connections are
                // not kept open for reuse.
                httpclient.DefaultRequestHeaders.ConnectionClose = true;
                LogUtility.Logger.WriteLog("End creating HttpClient object and setting the properties", "SetHttpClientProperties");
                return httpclient;
            }
            catch (ArgumentNullException argEx)
            {
                LogUtility.Logger.WriteLog(argEx.Message, "ArgumentNullException - SetHttpClientProperties");
                return null;
            }
            catch (FormatException formatEx)
            {
                LogUtility.Logger.WriteLog(formatEx.Message, "FormatException - SetHttpClientProperties");
                return null;
            }
            catch (ArgumentOutOfRangeException ArgOutofRangeEx)
            {
                LogUtility.Logger.WriteLog(ArgOutofRangeEx.Message, "ArgumentOutOfRangeException - SetHttpClientProperties");
                return null;
            }
            catch (Exception Ex)
            {
                LogUtility.Logger.WriteLog(Ex.Message, "Exception - SetHttpClientProperties");
                return null;
            }
        }
        /// <summary>
        /// Resolves the system proxy for the target URL and builds the handler; any exception,
        /// including one from a null proxyInfo, is logged and leaves the handler with no explicit
        /// proxy.
        /// </summary>
        public HttpClientHandler GetProxyHandler(Uri ValidFormateMFPUrl, ProxyServerInfo proxyInfo)
        {
            IWebProxy proxyObject = null;
            try
            {
                proxyObject = proxyInfo.SystemWebProxy;
                if (proxyObject != null)
                {
                    if (!proxyObject.IsBypassed(ValidFormateMFPUrl))
                    {
                        Uri proxyUriInfo = proxyObject.GetProxy(ValidFormateMFPUrl);
                        proxyIPAddress = proxyUriInfo.ToString();
                        
                        // Credentials are attached only when the resolved proxy string equals the
                        // configured proxy address and both user name and password are non-empty;
                        // otherwise the proxy keeps its existing credentials.
                        if (this.proxyIPAddress == proxyInfo.ProxyIPAddress && !string.IsNullOrEmpty(proxyInfo.ProxyUserName) && !string.IsNullOrEmpty(proxyInfo.ProxyPassword))
                        {
                            NetworkCredential Networkcredentials = new NetworkCredential(proxyInfo.ProxyUserName, proxyInfo.ProxyPassword);
                            if (null != Networkcredentials)
                            {
                                proxyObject.Credentials = Networkcredentials;
                            }
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                LogUtility.Logger.WriteLog(Ex.Message, "Exception - GetProxyHandler");
                proxyObject = null;
            }

            var pHandler = new HttpClientHandler();
            pHandler.Proxy = proxyObject;
            pHandler.PreAuthenticate = true;
            // Sends the current user's credentials to servers that challenge, and PreAuthenticate
            // sends them with later requests after the first authentication.
            pHandler.UseDefaultCredentials = true;

            return pHandler;
        }

        public static void IgnoreBadCertificates(HttpClientHandler handler)
        {
            handler.ServerCertificateCustomValidationCallback = AcceptAllCertifications;
        }

        private static bool AcceptAllCertifications(HttpRequestMessage request, System.Security.Cryptography.X509Certificates.X509Certificate2 certification, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            return true;
        }
    }
}
