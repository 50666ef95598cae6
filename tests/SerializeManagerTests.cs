using System;
using System.IO;
using System.Xml;
using SerializeManager;
using Xunit;

namespace NetworkScannerTool.Tests
{
    public class SerializeManagerTests : IDisposable
    {
        readonly string folder = Path.Combine(Path.GetTempPath(), "nst-sm-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
        }

        static string Xml(object model)
        {
            var writer = new StringWriter();
            new System.Xml.Serialization.XmlSerializer(model.GetType()).Serialize(writer, model);
            return writer.ToString();
        }

        [Fact]
        public void NSTDataReadsBackEqualAndAnswersTheRawXPathReaders()
        {
            var data = new NSTData();
            data.Service.Port = 5021;
            data.Service.ActiveFTPUsers = "u1";
            data.Service.Users.Add(new User { ID = "u1", Name = "scan", Password = "pw" });
            data.Profiles.Add(new Profile { Name = "Office", Initial = "O", Flow = "f1" });
            data.Flows.Add(new Flow { ID = "f1" });
            data.Flows[0].MoveToFolder.TargetPath = @"C:\scans";
            var scanner = new Scanner { ID = "s1", IPAddress = "127.0.0.1", MfpModel = 1 };
            scanner.ProfileData.Add(new ProfileInfo { Name = "Office", OpCode = "Add" });
            data.ScannerData.Add(scanner);
            string path = Path.Combine(folder, "sub", "NSTData.xml");

            XmlHelper.SerializeToFileWithIPSyncObj(data, path);
            var back = XmlHelper.DeserializeFromFileWithIPSyncObj(path, typeof(NSTData)) as NSTData;

            Assert.Equal(Xml(data), Xml(back));
            var doc = new XmlDocument();
            doc.Load(path);
            Assert.Equal("Office", doc.SelectSingleNode("/NSTData/Profiles/Profile/Name").InnerText);
            Assert.Equal("f1", doc.SelectSingleNode("/NSTData/Profiles/Profile/Flow").InnerText);
            Assert.Equal("5021", doc.SelectSingleNode("/NSTData/Service/Port").InnerText);
            string id = doc.SelectSingleNode("/NSTData/Service/ActiveFTPUsers").InnerText;
            Assert.Equal("scan", doc.SelectSingleNode("/NSTData/Service/Users/User[@id='" + id + "']/Name").InnerText);
            Assert.Equal("pw", doc.SelectSingleNode("/NSTData/Service/Users/User[@id='" + id + "']/Password").InnerText);
        }

        [Fact]
        public void NstConfigAndScanFileDetailsHaveTheElementsTheirReadersExpect()
        {
            var config = new NstConfigEntry();
            config.nstConfig.ScanNotifier.DisplayNotifierLimitInDays = 7;
            var details = new ScanFileDetails();
            var user = new ScanUser { Name = "me" };
            user.Files.Items.Add(new ScannedFile { Name = @"C:\scans\a.pdf", DateandTime = "1/01/2026 10:00:00" });
            details.Users.Items.Add(user);
            string configPath = Path.Combine(folder, "NstConfig.xml"), detailsPath = Path.Combine(folder, "ScanFileDetails.xml");

            XmlHelper.SerializeToFile(config, configPath);
            XmlHelper.SerializeToFile(details, detailsPath);

            var doc = new XmlDocument();
            doc.Load(configPath);
            XmlNode periodic = doc.SelectSingleNode("//NstConfig/periodicProfileUpdate");
            Assert.Equal("EnableIPChangePopup", periodic.NextSibling.Name);
            var back = XmlHelper.DeserializeFromFile(configPath, typeof(NstConfigEntry)) as NstConfigEntry;
            Assert.Equal(7, back.nstConfig.ScanNotifier.DisplayLimitInDays);
            doc.Load(detailsPath);
            Assert.Equal(@"C:\scans\a.pdf", doc.SelectSingleNode("ScanFileDetails/Users/User/Files/File/@Name").Value);
        }

        [Fact]
        public void AMissingOrBrokenFileReadsAsNull()
        {
            Directory.CreateDirectory(folder);
            string broken = Path.Combine(folder, "broken.xml");
            File.WriteAllText(broken, "<NSTData><Service>");

            Assert.Null(XmlHelper.DeserializeFromFileWithIPSyncObj(Path.Combine(folder, "missing.xml"), typeof(NSTData)));
            Assert.Null(XmlHelper.DeserializeFromFileWithIPSyncObj(broken, typeof(NSTData)));
            Assert.Null(XmlHelper.DeserializeFromFile(broken, typeof(NSTData)));
        }
    }
}
