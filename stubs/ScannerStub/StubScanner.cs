// Stands in for a network scanner's web server: its description pages (mfpif.xml, copier_xml.html),
// the SOAP get_information service (/mfpif-service) and the pages that add, update and delete scan
// profiles. Profiles are kept in memory; GET /profiles lists them, one "name<TAB>form" per line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace ScannerStub
{
    public class StubScanner
    {
        // Form fields that carry the profile name, as the description pages below list them.
        static readonly string[] NameFields = { "ggt_textbox(4)", "ggt_textbox(1)", "deskprofilename", "deskprofilename2", "profname" };

        const string MfpDescription = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><mfp-description><serviceURL>/mfpif-service</serviceURL><variables>" +
            "<variable><name>netscan</name><values><value>true</value></values></variable>" +
            "<variable><name>device-id</name><values><value>STUB0001</value></values></variable>" +
            "<variable><name>mobile-if</name><values><value>1</value></values></variable></variables></mfp-description>";

        const string CopierXml = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><COPIER xmlns:ftp=\"urn:stub:ftp\" netscan=\"open\" sn=\"STUB0001\" type=\"Scanner stub\" Location=\"\" name=\"Scanner stub\">" +
            "<SETUP><DNS><_1SERVER></_1SERVER><_2SERVER></_2SERVER></DNS></SETUP><HTTPPROFILE>" +
            "<ADD action=\"/scan_desktop_nst.html\" submit=\"B1\"><PROFILENAME name=\"deskprofilename\"/><PROFILESORT name=\"initial\"/><PROFILEPATH name=\"processdir\"/><HOSTIP name=\"deskaddress\"/><HOSTPORT name=\"deskportnum\"/><ftp:USER name=\"deskuser\"/><ftp:PASSWORD name=\"deskpass\"/><BUTTONADD name=\"B1\" value=\"\"/></ADD>" +
            "<UPDATE action=\"/scan_desktop_nst_edit.html\" submit=\"B1\"><PROFILENAME name=\"deskprofilename2\"/><PROFILESORT name=\"initial\"/><PROFILEPATH name=\"processdir\"/><HOSTIP name=\"deskaddress\"/><HOSTPORT name=\"deskportnum\"/><ftp:USER name=\"deskuser\"/><ftp:PASSWORD name=\"deskpass\"/><BUTTONADD name=\"B1\" value=\"\"/></UPDATE>" +
            "<DELETE action=\"/delete_nst.html\" submit=\"B1\"><PROFILENAME name=\"profname\"/><BUTTONDEL name=\"B1\" value=\"\"/></DELETE></HTTPPROFILE></COPIER>";

        static string HttpProfile(string page, string submit, bool full)
        {
            string fields = full ? "<profile-name>ggt_textbox(4)</profile-name><profile-sort>ggt_textbox(5)</profile-sort><profile-path>ggt_textbox(11)</profile-path><host-ip>ggt_textbox(9)</host-ip><host-port>ggt_textbox(10)</host-port><ftp-username>ggt_textbox(16)</ftp-username><ftp-password>ggt_textbox(17)</ftp-password>"
                : "<profile-name>ggt_textbox(1)</profile-name>";
            return "<url>" + page + "</url><param-name>" + fields + "</param-name><action>" + page + "</action><submit>" + submit + "</submit>";
        }

        // Contents of the value element of each get_information request, by the request's last segment.
        static readonly Dictionary<string, string> SoapValues = new Dictionary<string, string>
        {
            { "machine-config", "<modelName>Scanner stub</modelName><friendlyName>Scanner stub</friendlyName><location><address></address></location>" },
            { "httpProfile", "<profile-add>" + HttpProfile("/addressentry_desktop_nst.html", "desksubmitbtn", true) + "</profile-add><profile-update>" + HttpProfile("/addressentry_desktop_nst_edit.html", "desksubmitbtn", true) + "</profile-update><profile-del>" + HttpProfile("/addressdelete_nst.html", "deletebtn", false) + "</profile-del>" },
            { "httpHelp", "<entry><id>1</id><country>US</country><lang>en</lang><page>help_en.html</page></entry>" },
            { "dns-config", "<primary-address></primary-address><secondary-address></secondary-address>" },
            { "httpsd-config", "<status>false</status>" },
            { "httpd", "true" }, { "httpd-port", "80" }, { "httpsd", "false" }, { "httpsd-port", "443" },
            { "osa-http", "true" }, { "osa-http-port", "10080" }, { "osa-https", "false" }, { "osa-https-port", "10443" }
        };

        private HttpListener listener;

        /// <summary>Profile name -> the form it was last added or updated with.</summary>
        public Dictionary<string, string> Profiles { get; } = new Dictionary<string, string>();

        /// <summary>Headers of the last profile page request.</summary>
        public System.Collections.Specialized.NameValueCollection LastHeaders { get; private set; }

        public void Start(string prefix)
        {
            listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        private void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                int status = 200;
                string answer;
                lock (Profiles)
                {
                    answer = Answer(context.Request, body, ref status);
                }
                byte[] bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.StatusCode = status;
                context.Response.ContentType = answer.StartsWith("<?xml") || answer.StartsWith("<SOAP") ? "text/xml; charset=utf-8" : "text/html; charset=utf-8";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private string Answer(HttpListenerRequest request, string body, ref int status)
        {
            string page = request.Url.AbsolutePath;
            switch (page)
            {
                case "/mfpif.xml":
                    return MfpDescription;
                case "/copier_xml.html":
                    return CopierXml;
                case "/mfpif-service":
                    return "<SOAP-ENV:Envelope xmlns:SOAP-ENV=\"http://schemas.xmlsoap.org/soap/envelope/\"><SOAP-ENV:Body><mfp:get_informationResponse xmlns:mfp=\"urn:schemas-sharp-jp:service:mfp-1-1\"><responses>" +
                        string.Concat(Regex.Matches(body, "<request>([^<]*)</request>").Cast<Match>().Select(m => SoapResponse(m.Groups[1].Value))) +
                        "</responses></mfp:get_informationResponse></SOAP-ENV:Body></SOAP-ENV:Envelope>";
                case "/profiles":
                    return string.Concat(Profiles.Select(p => p.Key + "\t" + p.Value + "\n"));
                case "/addressentry_desktop_nst.html":
                case "/scan_desktop_nst.html":
                    return ChangeProfile(request, body, true, false, ref status);
                case "/addressentry_desktop_nst_edit.html":
                case "/scan_desktop_nst_edit.html":
                    return ChangeProfile(request, body, false, false, ref status);
                case "/addressdelete_nst.html":
                case "/delete_nst.html":
                    return ChangeProfile(request, body, false, true, ref status);
            }
            status = 404;
            return "<html><body>Not found</body></html>";
        }

        private static string SoapResponse(string request)
        {
            string name = request.Substring(request.LastIndexOf('/') + 1);
            string value;
            SoapValues.TryGetValue(name, out value);
            return "<response><request>" + request + "</request><value><" + name + ">" + value + "</" + name + "></value></response>";
        }

        /// <summary>
        /// Adds (name must be new), updates or deletes (name must exist) a profile; refuses a post with no
        /// profile name (400), a duplicate add (409) and an unknown name (404).
        /// </summary>
        private string ChangeProfile(HttpListenerRequest request, string body, bool add, bool delete, ref int status)
        {
            LastHeaders = request.Headers;
            Dictionary<string, string> form = body.Split('&').Select(f => f.Split(new[] { '=' }, 2)).Where(f => f.Length == 2)
                .GroupBy(f => WebUtility.UrlDecode(f[0])).ToDictionary(g => g.Key, g => WebUtility.UrlDecode(g.First()[1]));
            string name = NameFields.Where(form.ContainsKey).Select(f => form[f]).FirstOrDefault();
            if (request.HttpMethod != "POST" || string.IsNullOrEmpty(name))
            {
                status = 400;
            }
            else if (add == Profiles.ContainsKey(name))
            {
                status = add ? 409 : 404;
            }
            else if (delete)
            {
                Profiles.Remove(name);
            }
            else
            {
                Profiles[name] = body;
            }
            return "<html><body>" + status + "</body></html>";
        }
    }
}
