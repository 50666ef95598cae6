/*
 * Runs NSTProfileUpgrader.exe under mono as a child process with a mode argument and checks how it
 * rewrites NstConfig.xml in a temporary home. Run blocks until the process exits and returns its
 * exit code. HOME and XDG_CONFIG_HOME send the upgrader to the same config path the tests write
 * and read.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Xml;
using Xunit;

namespace NetworkScannerTool.Tests
{
    public class ProfileUpgraderTests : IDisposable
    {
        readonly string home = Path.Combine(Path.GetTempPath(), "nst-up-" + Guid.NewGuid().ToString("N"));
        string Config => Path.Combine(home, ".config", "NST", "2.0.10", "NstConfig.xml");

        public void Dispose()
        {
            if (Directory.Exists(home)) Directory.Delete(home, true);
        }

        int Run(string mode)
        {
            // The upgrader is expected next to the test assembly, unlike FTPServer.exe, which
            // FTPServerTests looks for one directory up.
            string exe = Path.Combine(Path.GetDirectoryName(typeof(ProfileUpgraderTests).Assembly.Location), "NSTProfileUpgrader.exe");
            var info = new ProcessStartInfo("mono", "\"" + exe + "\" " + mode) { UseShellExecute = false };
            info.EnvironmentVariables["HOME"] = home;
            info.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.Combine(home, ".config");
            using (Process p = Process.Start(info))
            {
                p.WaitForExit();
                return p.ExitCode;
            }
        }

        void WriteConfig()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Config));
            // A minimal config whose periodicProfileUpdate element gives the upgrade a place to
            // insert after; it has no EnableIPChangePopup yet.
            File.WriteAllText(Config, "<NstConfigEntry><NstConfig><Prefix>a</Prefix><periodicProfileUpdate><updateIntervalTime>5</updateIntervalTime></periodicProfileUpdate><IPChangePopupTimer>3</IPChangePopupTimer></NstConfig></NstConfigEntry>");
        }

        [Fact]
        public void Mode2010AddsEnableIPChangePopupOnceAfterPeriodicProfileUpdate()
        {
            WriteConfig();
            Assert.Equal(0, Run("2.0.10"));
            var doc = new XmlDocument();
            doc.Load(Config);
            XmlNodeList added = doc.SelectNodes("//EnableIPChangePopup");
            Assert.Equal(1, added.Count);
            Assert.Equal("true", added[0].InnerText);
            // The new element must sit directly after periodicProfileUpdate, not at the end of
            // NstConfig.
            Assert.Equal("periodicProfileUpdate", added[0].PreviousSibling.Name);

            // A second run must leave the file byte-for-byte unchanged, so the insertion happens
            // only once.
            string upgraded = File.ReadAllText(Config);
            Assert.Equal(0, Run("2.0.10"));
            Assert.Equal(upgraded, File.ReadAllText(Config));
        }

        [Fact]
        public void UnknownModeOrMissingConfigChangesNothing()
        {
            // With no config file, the run still exits 0 and creates none.
            Assert.Equal(0, Run("2.0.10"));
            Assert.False(File.Exists(Config));

            WriteConfig();
            string before = File.ReadAllText(Config);
            // An unrecognised mode also exits 0 and leaves the file as it was.
            Assert.Equal(0, Run("9.9.9"));
            Assert.Equal(before, File.ReadAllText(Config));
        }
    }
}
