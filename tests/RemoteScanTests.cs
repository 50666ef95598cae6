using System;
using System.IO;
using RemoteScan.ScanSettings;
using SerializeManager;
using Xunit;

namespace NetworkScannerTool.Tests
{
    public class RemoteScanTests : IDisposable
    {
        readonly string config = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        readonly string home = Path.Combine(Path.GetTempPath(), "nst-rs-" + Guid.NewGuid().ToString("N"));

        public RemoteScanTests()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
            if (Directory.Exists(home)) Directory.Delete(home, true);
        }

        [Fact]
        public void OptionsHandOutCopiesAndOfferTheirDefaults()
        {
            var session = new RemoteScanSession();
            RemoteScanOptions options = session.Options;

            // PaperSize adds these keys to the map each time it opens.
            for (int i = 0; i < 2; i++)
            {
                var sizes = options.OriginalSizeOption.GetCapableOptions();
                sizes.Add("2lsize", "2L");
                sizes.Add("card", "Card");
                sizes.Add("CustomSize1", "Mine");
            }
            Assert.Contains(session.OriginalSize, options.OriginalSizeOption.GetCapableOptions().Keys);
            Assert.Contains(session.SendSize, options.SendSizeOption.GetCapableOptions().Keys);
            Assert.Contains(session.Rotation, options.RotationOption.GetCapableOptions().Keys);
            Assert.Contains(session.Resolution, options.ResolutionOption.GetCapableOptions().Keys);
            Assert.Contains(session.FileFormatUI, options.FileFormatOption.GetCapableOptions().Keys);
            Assert.DoesNotContain("auto", options.ExposureModeOption.GetCapableOptions().Keys);
            Assert.Equal("none", session.SpecialMode);
            Assert.Equal("unknown", session.FeederDetectSize);
        }

        [Fact]
        public void CustomSizesAndSettingsReadBackFromTheirFiles()
        {
            var list = new CustomSizeItemsList();
            list.Add(new CustomSizeItem { Id = "CustomSize1", SizeName = "Card(90 X 60 mm)", Unit = "mm.", LandscapeValue = "90", PortraitValue = "60" });
            list.Add(new CustomSizeItem { Id = "CustomSize2", SizeName = "Slip(8-1/2 x 11 in)", Unit = "in.", LandscapeValue = "8", LandscapeInchVal = "1/2", PortraitValue = "11", PortraitInchVal = "-" });
            string listPath = FileHelper.GetNstAppDataPath("2.0.10", "CustomSizeRegistration.xml");
            XmlHelper.SerializeToFile(list, listPath);
            var saved = new RemoteScanSession { ColorMode = "grayscale", OriginalSize = "CustomSize2", FeederDetectSize = "a4" };
            saved.CustomSizeItemsList.Add(list[1]);
            XmlHelper.SerializeToFile(saved, FileHelper.GetNstAppDataPath("2.0.10", "RemoteScanSettings.xml"));

            var back = XmlHelper.DeserializeFromFile(listPath, typeof(CustomSizeItemsList)) as CustomSizeItemsList;
            RemoteScanSession session = RemoteScanSession.GetInstance();

            Assert.Equal(2, back.Count);
            Assert.Equal("CustomSize2", back[1].Id);
            Assert.Equal("1/2", back.Items[1].LandscapeInchVal);
            Assert.Equal("grayscale", session.ColorMode);
            Assert.Equal("Slip(8-1/2 x 11 in)", session.CustomSizeItemsList.Find(i => i.Id == session.OriginalSize).SizeName);
            Assert.Equal("unknown", session.FeederDetectSize);
            Assert.NotNull(session.Options);
        }
    }
}
