/*
 * Builds the address of a device's help page, localized by the current culture and region.
 * GetInfoFromSoapResponseFile loads the device response saved as "<address>_SoapResponse.xml" in
 * the app data folder and finds its httpHelp entries. GetHelpFileName then picks the page whose
 * country and language codes match those from GetLocaleCds. GetHelpPageForLegacyMfps skips the
 * file and maps the language code to a fixed page name. Both leave HelpUrl empty when no address
 * can be built.
 */
using System;
using System.Xml;
using System.Windows;
using SerializeManager;
using System.Globalization;

namespace ProfileOperations.ScannerCommunication
{
    public class CultureInfo
    {
        const string NSTVERSION = "2.0.10";

        public void GetInfoFromSoapResponseFile(string IpAddress, bool HttpsStatus, out string HelpUrl, string HttpResponseStatusCode)
        {
            // Colons aren't allowed in Windows file names, so an address such as "a::b" is looked
            // up as "a..b_SoapResponse.xml"; addresses without colons are unchanged.
            string strIp = IpAddress.Replace(":", ".");
            string strHelpFile = string.Empty;
            string strXPath = string.Empty;
            string strSoapResponseFilePath = FileHelper.GetNstAppDataPath(NSTVERSION, "", false); ;
            string strSoapResponseFileName = string.Format("{0}\\{1}_SoapResponse.xml", strSoapResponseFilePath, strIp);

            // Assigned before the try, so the out value is empty when loading, parsing or the
            // lookup fails.
            HelpUrl = string.Empty;
            try
            {
                
                XmlDocument objSoapResponseDoc = new XmlDocument();
                // A null resolver stops the load from fetching external DTDs or entities.
                objSoapResponseDoc.XmlResolver = null;
                objSoapResponseDoc.Load(strSoapResponseFileName);

                // The XPath below resolves its element names only through the SOAP-ENV and mfp
                // prefixes registered here.
                XmlNamespaceManager nsManager = new XmlNamespaceManager(objSoapResponseDoc.NameTable);

                nsManager.AddNamespace("SOAP-ENV", "http://schemas.xmlsoap.org/soap/envelope/");
                nsManager.AddNamespace("xsd", "http://www.w3.org/2001/XMLSchema");
                nsManager.AddNamespace("xsi", "http://www.w3.org/2001/XMLSchema-instance");
                nsManager.AddNamespace("mfp", "urn:schemas-sharp-jp:service:mfp-1-1");
                nsManager.AddNamespace("mt", "urn:schemas-sharp-jp:mfp:type-1-1");
                nsManager.AddNamespace("SOAP-ENC", "http://schemas.xmlsoap.org/soap/encoding/");

                // Finds the request whose text is exactly "/system-status/device/httpHelp", climbs
                // to its response and descends to value/httpHelp. If there is no such node the
                // result is null, and no URL is built.
                strXPath = "/SOAP-ENV:Envelope/SOAP-ENV:Body/mfp:get_informationResponse/responses/response/request[text()=\"/system-status/device/httpHelp\"]/../value/httpHelp";

                XmlNode pHTTPhelpNode = objSoapResponseDoc.SelectSingleNode(strXPath, nsManager);
                // The boolean result is ignored; an empty strHelpFile alone signals that nothing
                // matched.
                GetHelpFileName(pHTTPhelpNode, out strHelpFile);

                if (!string.IsNullOrEmpty(strHelpFile))
                {
                    string strHttpsResponseStatus = string.Empty;

                    if (HttpsStatus)
                        strHttpsResponseStatus = "https://";
                    else
                        strHttpsResponseStatus = "http://";

                    if (IpAddress.Contains(":"))
                    {
                        HelpUrl = strHttpsResponseStatus + "[" + IpAddress + "]/" + strHelpFile + "&error=" + HttpResponseStatusCode;
                    }
                    else
                    {
                        HelpUrl = strHttpsResponseStatus + IpAddress + "/" + strHelpFile + "&error=" + HttpResponseStatusCode;
                    }    
                    
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "GetInfoFromSopaResopseFile");
            }
        }       

        // Get the help file name.
        private bool GetHelpFileName(XmlNode pHTTPhelpNode, out string strHelpPage)
        {
            // Each child of the httpHelp node is one entry, and the first entry that matches wins.
            // Returns true with the page name, or false with an empty string.
            strHelpPage = string.Empty;
            if (pHTTPhelpNode == null)
            {
                return false;
            }

            XmlNodeList nodeList = pHTTPhelpNode.ChildNodes;

            if (nodeList != null)
            {
                for (int i = 0; i < nodeList.Count; i++)
                {
                    XmlNode nodeHttpHlep = nodeList.Item(i);

                    string strClassCountryCd;
                    string strClassLangCd;
                    GetLocaleCds(out strClassCountryCd, out strClassLangCd);

                    string strCountryCd = string.Empty;
                    string strLangCd = string.Empty;
                    XmlNodeList httpHelpChildren = nodeHttpHlep.ChildNodes;

                    if (httpHelpChildren != null)
                    {
                        for (int idx = 0; idx < httpHelpChildren.Count; idx++)
                        {
                            XmlNode nodeChild = httpHelpChildren.Item(idx);

                            // An entry's children are read by position: index 1 is the country
                            // code, 2 the language code and 3 the page name, while index 0 is
                            // skipped.
                            switch (idx)
                            {
                                case 1:
                                    strCountryCd = nodeChild.InnerText;
                                    break;

                                case 2:
                                    strLangCd = nodeChild.InnerText;
                                    break;

                                case 3:
                                    // The language must equal the current one, and the country
                                    // must match too unless the current language is "en". With
                                    // culture "fr" and region "FR", entry (x, "FR", "fr", "p")
                                    // returns "p", while (x, "CA", "fr", "q") is passed over. The
                                    // comparisons are case-sensitive, so entries must use the
                                    // lower-case language and upper-case region forms.
                                    if (strLangCd == strClassLangCd) // match
                                    {
                                        if (strCountryCd == strClassCountryCd || strClassLangCd == "en") // perfect match or English default
                                        {
                                            strHelpPage = nodeChild.InnerText;
                                            return true;
                                        }
                                    }
                                    break;

                            } //switch (idx)
                        } //end of for
                    }
                }
            }
            // Reached when no entry matches or the node has no children; strHelpPage stays empty.
            return false;
        }

        // Gets the language codes
        private static void GetLocaleCds(out string strCountryCd, out string strLangCd)
        {
            strCountryCd = string.Empty;
            strLangCd = string.Empty;

            // Fully qualified because this class's own name hides
            // System.Globalization.CultureInfo. This gives a lower-case code such as "en", and
            // RegionInfo.CurrentRegion gives an upper-case one such as "US".
            strLangCd = System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
            strCountryCd = RegionInfo.CurrentRegion.TwoLetterISORegionName;
        }

        public void GetHelpPageForLegacyMfps(string IpAddress, out string HelpUrl, string HttpResponseStatusCode)
        {
            HelpUrl = string.Empty;
            string strCountryCd;
            string strLangCd;
            string strHelpFileName;
            GetLocaleCds(out strCountryCd, out strLangCd);

            // Ten languages map to fixed page names; any other language falls back to
            // help_english.html.
            if (strLangCd == "en")
                strHelpFileName = "help_english.html";
            else if (strLangCd == "ja")
                strHelpFileName = "help_japanese.html";
            else if (strLangCd == "fr")
                strHelpFileName = "help_french.html";
            else if (strLangCd == "de")
                strHelpFileName = "help_german.html";
            else if (strLangCd == "es")
                strHelpFileName = "help_spanish.html";
            else if (strLangCd == "it")
                strHelpFileName = "help_italian.html";
            else if (strLangCd == "nl")
                strHelpFileName = "help_dutch.html";
            else if (strLangCd == "ru")
                strHelpFileName = "help_russian.html";
            else if (strLangCd == "no")
                strHelpFileName = "help_norwegian.html";
            else if (strLangCd == "sv")
                strHelpFileName = "help_swedish.html";
            else
                strHelpFileName = "help_english.html";

            if(IpAddress.Contains(":"))
                HelpUrl = "http://[" + IpAddress + "]/" + strHelpFileName + "#" + HttpResponseStatusCode;
            else
                HelpUrl = "http://" + IpAddress + "/" + strHelpFileName + "#" + HttpResponseStatusCode;
        }
    }
}
