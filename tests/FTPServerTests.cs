/*
 * Starts the FTP server executable under mono as a child process in a private temporary home, with
 * its configuration written first, and checks uploads made through FtpWebRequest against that live
 * process. The constructor picks a free port, writes NSTData.xml naming that port, then launches
 * the server and waits until the port accepts connections; Dispose kills the process and deletes
 * the home. Each test gets its own instance, so each gets a fresh server, port and directory.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using SerializeManager;
using Xunit;

namespace NetworkScannerTool.Tests
{
    public class FTPServerTests : IDisposable
    {
        const string FlowId = "0a1b2c3d-1111-2222-3333-444455556666";
        /// <summary>
        /// The GUID suffix keeps runs from sharing a home directory.
        /// </summary>
        readonly string home = Path.Combine(Path.GetTempPath(), "nst-ftp-" + Guid.NewGuid().ToString("N"));
        readonly int port;
        readonly Process server;

        public FTPServerTests()
        {
            // Port 0 lets the OS choose a free loopback port. The listener is stopped at once so
            // the server can bind it, and the port must be known before WriteData stores it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            WriteData(false);

            string exe = Path.Combine(Path.GetDirectoryName(typeof(FTPServerTests).Assembly.Location), "..", "FTPServer.exe");
            var info = new ProcessStartInfo("mono", "\"" + exe + "\"") { UseShellExecute = false };
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            // HOME and the XDG variables send the server to the config under home/.config, where
            // WriteData puts NSTData.xml, and to a data folder under home/.local/share.
            info.EnvironmentVariables["HOME"] = home;
            info.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.Combine(home, ".config");
            info.EnvironmentVariables["XDG_DATA_HOME"] = Path.Combine(home, ".local", "share");
            server = Process.Start(info);
            // Polls up to 100 times at 200 ms intervals, about 20 seconds, until a connection
            // succeeds; after the last try the constructor returns anyway.
            for (int i = 0; i < 100; i++)
            {
                try { new TcpClient("127.0.0.1", port).Close(); break; }
                catch (SocketException) { Thread.Sleep(200); }
            }
        }

        public void Dispose()
        {
            server.Kill();
            server.WaitForExit();
            if (Directory.Exists(home)) Directory.Delete(home, true);
        }

        /// <summary>
        /// Writes one active FTP user, u1 (nstuser / Secret1), and one profile whose flow moves
        /// received files into home/Scans. When called again while the server runs, the test
        /// expects the new file to take effect at the next login.
        /// </summary>
        void WriteData(bool allowAnonymous)
        {
            var data = new NSTData();
            data.Service.Port = port;
            data.Service.AllowAnonymousFTP = allowAnonymous;
            data.Service.Users.Add(new User { ID = "u1", Name = "nstuser", Password = "Secret1" });
            data.Service.ActiveFTPUsers = "u1";
            data.Profiles.Add(new Profile { Name = "Scan1", Initial = "S", Flow = FlowId });
            var flow = new Flow { ID = FlowId };
            flow.MoveToFolder.Enabled = true;
            flow.MoveToFolder.TargetPath = Path.Combine(home, "Scans");
            data.Flows.Add(flow);
            XmlHelper.SerializeToFile(data, Path.Combine(home, ".config", "NST", "2.0.10", "NSTData.xml"));
        }

        /// <summary>
        /// Returns true when the upload completes and false only when the server answers
        /// NotLoggedIn; any other WebException propagates and fails the test.
        /// </summary>
        bool Upload(string path, string user, string password)
        {
            var request = (FtpWebRequest)WebRequest.Create("ftp://127.0.0.1:" + port + "/" + path);
            request.Method = WebRequestMethods.Ftp.UploadFile;
            request.Credentials = new NetworkCredential(user, password);
            try
            {
                // These four bytes are the whole upload content.
                using (Stream stream = request.GetRequestStream()) stream.Write(new byte[] { 37, 80, 68, 70 }, 0, 4);
                using (request.GetResponse()) return true;
            }
            catch (WebException ex) when ((ex.Response as FtpWebResponse)?.StatusCode == FtpStatusCode.NotLoggedIn)
            {
                return false;
            }
        }

        [Fact]
        public void ScanSentToTheProfileFolderIsMovedByItsFlow()
        {
            // The folder ProfileOperations' ProfileData registers on the scanner for this profile.
            Assert.True(Upload("uri:scan/nst@@f={" + FlowId.ToUpper() + "}@h=001372883cba/scan.pdf", "nstuser", "Secret1"));
            string moved = Path.Combine(home, "Scans", "scan.pdf");
            // The move happens after the upload completes, so the test polls for the file for up
            // to about 20 seconds.
            for (int i = 0; i < 100 && !File.Exists(moved); i++) Thread.Sleep(200);
            Assert.True(File.Exists(moved));
            // The file must also be gone from the FTP root under XDG_DATA_HOME, so a copy alone
            // does not pass.
            Assert.False(File.Exists(Path.Combine(home, ".local", "share", "NST", "FTPRoot", "scan.pdf")));
        }

        [Fact]
        public void WrongPasswordAndDisallowedAnonymousAreRefused()
        {
            // This password differs from the stored one only by case.
            Assert.False(Upload("a.pdf", "nstuser", "secret1"));
            Assert.False(Upload("b.pdf", "anonymous", "scanner@example.com"));
            WriteData(true);
            Assert.True(Upload("c.pdf", "anonymous", "scanner@example.com"));
        }
    }
}
