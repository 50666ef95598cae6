using System;
using System.IO;
using System.Linq;
using System.Net;
using ProfileOperations;
using ScannerStub;
using SerializeManager;
using Xunit;

namespace NetworkScannerTool.Tests
{
    public class ProfileOperationsTests : IDisposable
    {
        readonly string home = Path.Combine(Path.GetTempPath(), "nst-po-" + Guid.NewGuid().ToString("N"));
        readonly string config = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        readonly StubScanner stub = new StubScanner();
        /// <summary>
        /// Recomputed on each use, so it follows the XDG_CONFIG_HOME set in the constructor.
        /// </summary>
        string NstDataXml => FileHelper.GetNstAppDataPath("2.0.10", "NSTData.xml", true);
        /// <summary>
        /// WriteNstData reads model and password, so a test must change them before it writes.
        /// </summary>
        int model = 1;
        string password = "pw&1";

        public ProfileOperationsTests()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(home, ".config"));
            // Port 80 is fixed, so Dispose must stop the stub before the next test's constructor
            // starts another one.
            stub.Start("http://127.0.0.1:80/");
        }

        public void Dispose()
        {
            stub.Stop();
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
            if (Directory.Exists(home)) Directory.Delete(home, true);
        }

        // NSTData with the named profiles, the FTP user, and one scanner per (ip, blocked, entries "Name:OpCode").
        void WriteNstData(params Tuple<string, bool, string[]>[] scanners)
        {
            // Each entry "Name:OpCode" is split on ':'. A profile is added only the first time its
            // name appears, so scanners that share a name share one profile, whose flow is "flow-"
            // plus the name.
            var nst = new NSTData();
            nst.Service.Users.Add(new User { ID = "u1", Name = "scan", Password = password });
            nst.Service.ActiveFTPUsers = "u1";
            foreach (Tuple<string, bool, string[]> s in scanners)
            {
                var scanner = new Scanner { IPAddress = s.Item1, Blocked = s.Item2, MfpModel = model, HttpsStatus = "false" };
                foreach (string[] entry in s.Item3.Select(e => e.Split(':')))
                {
                    scanner.ProfileData.Add(new ProfileInfo { Name = entry[0], OpCode = entry[1], Host = "pc.example", PostStatus = true });
                    if (!nst.Profiles.Items.Exists(p => p.Name == entry[0]))
                        nst.Profiles.Add(new Profile { Name = entry[0], Initial = "I" + entry[0], Flow = "flow-" + entry[0] });
                }
                nst.ScannerData.Add(scanner);
            }
            XmlHelper.SerializeToFileWithIPSyncObj(nst, NstDataXml);
        }

        /// <summary>
        /// Re-reads the file so assertions see what ProfileOperation saved, in the order the
        /// scanners were written.
        /// </summary>
        Scanner[] Saved => (XmlHelper.DeserializeFromFileWithIPSyncObj(NstDataXml, typeof(NSTData)) as NSTData).ScannerData.Items.ToArray();

        [Fact]
        public void PeriodicUpdatePushesAddUpdateAndDeleteAndSavesTheOutcome()
        {
            // B and C already exist on the stub, so Update and Delete have something to act on.
            stub.Profiles["B"] = "old";
            stub.Profiles["C"] = "old";
            WriteNstData(Tuple.Create("127.0.0.1", false, new[] { "A:Add", "B:Update", "C:Delete" }));

            new ProfileOperation().DoProfileOperationPeriodicAndAuto(true);

            Assert.Equal(new[] { "A", "B" }, stub.Profiles.Keys.OrderBy(k => k));
            // The '&' in the password pw&1 is sent as %26.
            Assert.Contains("ggt_textbox(17)=pw%261&action=desksubmitbtn", stub.Profiles["A"]);
            // After decoding, the flow ID appears upper-cased in braces: flow-A becomes {FLOW-A}.
            Assert.StartsWith("ggt_textbox(4)=A&ggt_textbox(5)=IA&ggt_textbox(11)=uri:scan/nst@@f={FLOW-A}@h=001372883cba&ggt_textbox(9)=pc.example&ggt_textbox(10)=4687&ggt_textbox(16)=scan&",
                WebUtility.UrlDecode(stub.Profiles["A"]));
            Assert.NotEqual("old", stub.Profiles["B"]);
            // With no NstConfig.xml written, the X-SC-PROFILE header is sent as NO-ALERT.
            Assert.Equal("NO-ALERT", stub.LastHeaders["X-SC-PROFILE"]);
            // The deleted C entry is gone from ProfileData, and the pushed entries are reset to
            // Noop with no error.
            ProfileInfo[] entries = Saved[0].ProfileData.Items.ToArray();
            Assert.Equal(new[] { "A", "B" }, entries.Select(e => e.Name));
            Assert.All(entries, e => { Assert.Equal("Noop", e.OpCode); Assert.True(e.PostStatus); Assert.Equal(0, e.SaveError); });
        }

        [Fact]
        public void PasswordIsSentUrlEncoded()
        {
            password = "p+w%1";
            WriteNstData(Tuple.Create("127.0.0.1", false, new[] { "A:Add" }));

            new ProfileOperation().DoProfileOperationPeriodicAndAuto(true);

            // '+' becomes %2B and '%' becomes %25, so the password cannot be read back as a space
            // or a stray escape.
            Assert.Contains("ggt_textbox(17)=p%2Bw%251&action=desksubmitbtn", stub.Profiles["A"]);
        }

        [Fact]
        public void RefusedOrUnreachableEntriesStayPendingAndBlockedScannersAreSkipped()
        {
            // Because A already exists on the stub, its Add is refused and saved as SaveError 409.
            stub.Profiles["A"] = "old";
            WriteNstData(Tuple.Create("127.0.0.1", false, new[] { "A:Add" }),
                Tuple.Create("scanner.invalid", false, new[] { "B:Add" }),
                Tuple.Create("127.0.0.1", true, new[] { "C:Add" }));

            new ProfileOperation().DoProfileOperationPeriodicAndAuto(true);

            Scanner[] saved = Saved;
            Assert.Equal(new[] { "A" }, stub.Profiles.Keys);
            ProfileInfo refused = saved[0].ProfileData[0], unreachable = saved[1].ProfileData[0], blocked = saved[2].ProfileData[0];
            Assert.Equal(Tuple.Create("Add", false, 409), Tuple.Create(refused.OpCode, refused.PostStatus, refused.SaveError));
            // scanner.invalid cannot resolve, so the entry keeps its Add, is marked not posted
            // with SaveError -1, and the scanner's ProfileFailCount is saved as 1.
            Assert.Equal(Tuple.Create("Add", false, -1), Tuple.Create(unreachable.OpCode, unreachable.PostStatus, unreachable.SaveError));
            Assert.Equal(1, saved[1].ProfileFailCount);
            // The blocked scanner is skipped: its entry keeps the values WriteNstData gave it, and
            // the stub never receives C.
            Assert.Equal(Tuple.Create("Add", true, 0), Tuple.Create(blocked.OpCode, blocked.PostStatus, blocked.SaveError));
        }

        [Fact]
        public void LegacyFormFollowsTheSavedDescriptionAndHeaderFollowsTheSetting()
        {
            // Model 2 makes ProfileOperation post the older form field names instead of the
            // ggt_textbox fields.
            model = 2;
            WriteNstData(Tuple.Create("127.0.0.1", false, new[] { "A:Add" }));
            // Fetches the description from the stub and saves it next to NSTData.xml under the
            // name ProfileOperation looks for.
            new WebClient().DownloadFile("http://127.0.0.1/copier_xml.html", FileHelper.GetNstAppDataPath("2.0.10", "127.0.0.1_SoapResponse.xml", true));
            var entry = new NstConfigEntry();
            // With XSCProfileHeader off, the request goes out with no X-SC-PROFILE header at all.
            entry.nstConfig.XSCProfileHeader = false;
            XmlHelper.SerializeToFileWithIPSyncObj(entry, FileHelper.GetNstAppDataPath("2.0.10", "NstConfig.xml", true));

            new ProfileOperation().DoProfileOperationPeriodicAndAuto(false);

            Assert.Equal("deskprofilename=A&initial=IA&processdir=uri:scan/nst@@f={FLOW-A}@h=001372883cba&deskaddress=pc.example&deskportnum=4687&deskuser=scan&deskpass=pw&1&B1=Yes",
                WebUtility.UrlDecode(stub.Profiles["A"]));
            Assert.Null(stub.LastHeaders["X-SC-PROFILE"]);
        }

        [Fact]
        public void WizardReportsEachEntryWithItsProgress()
        {
            WriteNstData(Tuple.Create("127.0.0.1", false, new[] { "A:Add", "B:Add" }));
            var reports = new System.Collections.Generic.List<UpdateInformation>();
            var operation = new ProfileOperation();
            // Each entry's UpdateInformation arrives as the sender, not in the event args.
            operation.ProfileStatusForWizard += (sender, e) => reports.Add((UpdateInformation)sender);

            operation.DoProfileOperationWizard().Wait();

            // Progress is the entry's position over the total: 1 of 2 gives 50, and 2 of 2 gives
            // 100.
            Assert.Equal(new[] { "A:0:Add:50", "B:0:Add:100" }, reports.Select(r => r.ProfileName + ":" + r.HttpsResponseCode + ":" + r.Opcode + ":" + r.ProgressValue));
        }

        [Fact]
        public void NetworkChangeBlocksScannersThatNoLongerAnswer()
        {
            // The loopback scanner starts blocked and the unreachable one starts unblocked, so
            // both must flip.
            WriteNstData(Tuple.Create("127.0.0.1", true, new string[0]), Tuple.Create("scanner.invalid", false, new string[0]));
            var nst = (NSTData)XmlHelper.DeserializeFromFileWithIPSyncObj(NstDataXml, typeof(NSTData));
            // Only PrevNetID changes between writing the file and the call under test.
            nst.Service.PrevNetID = "0.0.0.0";
            XmlHelper.SerializeToFileWithIPSyncObj(nst, NstDataXml);

            CopierProfileInfo.SetOrResetScannerBlockedStatus();

            Assert.Equal(new[] { false, true }, Saved.Select(s => s.Blocked));
            Assert.Equal(new[] { true, false }, Saved.Select(s => s.AllowAccessStatus));
        }
    }
}
