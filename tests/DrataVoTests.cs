/*
 * Tests of the DrataVo scan flow run against a throwaway home folder. The constructor points
 * XDG_CONFIG_HOME and XDG_DATA_HOME at a folder unique to the test. Each flow test then writes
 * settings with one default profile bound to a flow that moves scans into home/target, drops a
 * fake PDF into the FTP root and runs SharpFlowLgcy.Execute. It checks the target folder and, in
 * one test, the XML records of the scans. Dispose restores both variables and deletes the temp
 * home and the flow's NST~ work folder; the last test round-trips a zip instead.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using DrataVo;
using SerializeManager;
using Xunit;

namespace NetworkScannerTool.Tests
{
    public class DrataVoTests : IDisposable
    {
        /// <summary>
        /// Fixed so that Dispose can derive the flow's work folder name from it.
        /// </summary>
        const string FlowId = "3F2504E0-4F89-11D3-9A0C-0305E82C3301";
        /// <summary>
        /// A fresh GUID per test class instance, so no two tests share settings or target files.
        /// </summary>
        readonly string home = Path.Combine(Path.GetTempPath(), "nst-dv-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The previous values are kept so that Dispose can put them back; if one was unset it is
        /// null, and setting null removes the variable again.
        /// </summary>
        readonly string config = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME"), data = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        string Target => Path.Combine(home, "target");

        public DrataVoTests()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(home, ".config"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(home, ".local"));
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
            if (Directory.Exists(home)) Directory.Delete(home, true);
            // "NST~" plus the id without its first character, here
            // "NST~F2504E0-4F89-11D3-9A0C-0305E82C3301"; it is deleted only if present.
            string work = Path.Combine(Path.GetTempPath(), "NST~" + FlowId.Remove(0, 1));
            if (Directory.Exists(work)) Directory.Delete(work, true);
        }

        /// <summary>
        /// One profile "Office", marked default, points at the one flow, whose move step targets
        /// Target; setUp changes the flow before it is stored, and NstConfig.xml gets a default
        /// entry.
        /// </summary>
        void WriteSettings(Action<Flow> setUp = null)
        {
            var nst = new NSTData();
            nst.Profiles.Add(new Profile { Name = "Office", Flow = FlowId, DefaultProfile = true });
            var flow = new Flow { ID = FlowId };
            flow.MoveToFolder.Enabled = true;
            flow.MoveToFolder.TargetPath = Target;
            setUp?.Invoke(flow);
            nst.Flows.Add(flow);
            XmlHelper.SerializeToFileWithIPSyncObj(nst, FileHelper.GetNstAppDataPath("2.0.10", "NSTData.xml", true));
            XmlHelper.SerializeToFileWithIPSyncObj(new NstConfigEntry(), FileHelper.GetNstAppDataPath("2.0.10", "NstConfig.xml", true));
        }

        /// <summary>
        /// The content differs per name, so each fake scan can be told apart.
        /// </summary>
        static string Receive(string name)
        {
            string scan = Path.Combine(FileHelper.GetFTPRootPath("", "", true), name);
            File.WriteAllText(scan, "%PDF-1.4 " + name);
            return scan;
        }

        /// <summary>
        /// Blocks on the task's Result, so the flow has finished before any assertion runs.
        /// </summary>
        static bool Execute(string scan, string flowId, bool keepCopy = false)
        {
            return new SharpFlowLgcy().Execute(scan, string.Empty, flowId, keepCopy, "127.0.0.1", null).Result;
        }

        [Fact]
        public void MoveFlowPutsScanInDateSubFolderRecordsItAndKeepsCopyWhenAsked()
        {
            // The test expects the "Y/M/D" rule to give one subfolder named yyyy-MM-dd, with
            // zero-padded month and day.
            WriteSettings(flow => { flow.MoveToFolder.CreateSubFolder = true; flow.MoveToFolder.SubFolderRule = "Y/M/D"; });
            string scan = Receive("a.pdf"), kept = Receive("b.pdf");
            string dest = Path.Combine(Target, DateTime.Now.ToString("yyyy-MM-dd"), "a.pdf");

            Assert.True(Execute(scan, FlowId));
            // With keepCopy true the source is expected to stay in the FTP root.
            Assert.True(Execute(kept, FlowId, true));

            Assert.True(File.Exists(dest));
            Assert.False(File.Exists(scan));
            Assert.True(File.Exists(kept));
            Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(dest), "b.pdf")));
            var doc = new XmlDocument();
            doc.Load(FileHelper.GetNstAppDataPath("2.0.10", "ScanFileDetails.xml", true));
            // Both moved files must be recorded by full path; sorting makes the check independent
            // of record order.
            Assert.Equal(new[] { dest, Path.Combine(Path.GetDirectoryName(dest), "b.pdf") },
                doc.SelectNodes("ScanFileDetails/Users/User/Files/File/@Name").Cast<XmlNode>().Select(n => n.Value).OrderBy(n => n));
            doc.Load(FileHelper.GetNstAppDataPath("2.0.10", "DefProfileScanFileDetails.xml", true));
            // Picks the Office profile's destination whose Path is Target and its Files node for
            // today's subfolder, then takes the first File name in document order, which must be
            // a.pdf.
            Assert.Equal(dest, doc.SelectSingleNode("//ScanProfile[Name='Office']/scandestinations/ScanDestination[Path='" + Target + "']/Files[@subFolder='" + DateTime.Now.ToString("yyyy-MM-dd") + "']/File/@Name").Value);
        }

        [Fact]
        public void NameOverrideRenamesScanNextScanGetsNextFreeNameAndKeepCopyKeepsOriginal()
        {
            WriteSettings(flow =>
            {
                flow.OverrdScanfileName.Enabled = true;
                flow.OverrdScanfileName.CustomPrefix.Enabled = true;
                flow.OverrdScanfileName.CustomPrefix.Value = "Scan";
            });

            Assert.True(Execute(Receive("a.pdf"), FlowId));
            // The first a.pdf has been moved away, so the same name can be received again.
            string kept = Receive("a.pdf");
            Assert.True(Execute(kept, FlowId, true));

            // The first scan becomes Scan.pdf; the second is expected to get Scan(2).pdf because
            // that name is already taken.
            Assert.Equal(new[] { "Scan(2).pdf", "Scan.pdf" }, Directory.GetFiles(Target).Select(Path.GetFileName).OrderBy(n => n).ToArray());
            Assert.True(File.Exists(kept));
        }

        [Fact]
        public void NameOverrideThatCannotRenameStillMovesScanUnderItsOwnName()
        {
            // The slash makes the new name a path into a folder that does not exist, so the rename fails
            WriteSettings(flow =>
            {
                flow.OverrdScanfileName.Enabled = true;
                flow.OverrdScanfileName.CustomPrefix.Enabled = true;
                flow.OverrdScanfileName.CustomPrefix.Value = "Invoice 12/2026";
            });

            // Only the file's location is checked, not the return value.
            Execute(Receive("a.pdf"), FlowId);

            Assert.True(File.Exists(Path.Combine(Target, "a.pdf")));
        }

        [Fact]
        public void NameOverrideWithThePanelsDefaultNamesScanByTodaysDate()
        {
            // What the profile page saves when the name panel was not opened: the culture's first date format
            string format = new[] { 'd', 'D' }.SelectMany(CultureInfo.CurrentCulture.DateTimeFormat.GetAllDateTimePatterns).First(p => !p.Contains("/"));
            WriteSettings(flow =>
            {
                flow.OverrdScanfileName.Enabled = true;
                flow.OverrdScanfileName.DateFormat.Enabled = true;
                flow.OverrdScanfileName.DateFormat.Value = format;
            });

            Assert.True(Execute(Receive("a.pdf"), FlowId));

            // Assert.Single also fails if the flow left more than one file in Target.
            Assert.Equal(DateTime.Now.ToString(format) + ".pdf", Path.GetFileName(Assert.Single(Directory.GetFiles(Target))));
        }

        [Fact]
        public void PdfOptimisingFlowStillPutsScanInItsTargetFolder()
        {
            // Only the location is asserted, not the PDF's content.
            WriteSettings(flow => flow.OptimizeWebView.Enabled = true);

            Execute(Receive("a.pdf"), FlowId);

            Assert.True(File.Exists(Path.Combine(Target, "a.pdf")));
        }

        [Fact]
        public void ZipRoundTripKeepsJapaneseFileNames()
        {
            string source = Path.Combine(home, "src"), zip = Path.Combine(home, "a.zip"), output = Path.Combine(home, "out");
            Directory.CreateDirectory(source);
            // The Japanese name checks that non-ASCII entry names survive the zip round trip.
            File.WriteAllText(Path.Combine(source, "スキャン文書.txt"), "x");
            var service = new FileCompressionService();

            Assert.True(service.Compression(source, zip));
            Assert.True(service.UnCompression(zip, output));

            Assert.Equal("x", File.ReadAllText(Path.Combine(output, "スキャン文書.txt")));
        }
    }
}
