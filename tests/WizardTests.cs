using System;
using System.IO;
using NstWizardNew;
using NstWizardNew.Model.NetworkScan;
using SerializeManager;
using Xunit;

namespace NetworkScannerTool.Tests
{
    public class WizardTests : IDisposable
    {
        readonly string home = Path.Combine(Path.GetTempPath(), "nst-wz-" + Guid.NewGuid().ToString("N"));
        readonly string config = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

        public WizardTests()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(home, ".config"));
            App.NSTDataXML = FileHelper.GetNstAppDataPath("2.0.10", "NSTData.xml", true);
            XmlHelper.SerializeToFileWithIPSyncObj(new NSTData(), App.NSTDataXML);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
            if (Directory.Exists(home)) Directory.Delete(home, true);
        }

        [Fact]
        public void AddDeviceAcceptsOnlyUsableIPv4OrIPv6Addresses()
        {
            Assert.True(Validator.CheckValidIP("192.168.1.20"));
            Assert.True(Validator.CheckValidIP("fe80::1"));
            Assert.False(Validator.CheckValidIP("0.1.2.3"));
            Assert.False(Validator.CheckValidIP("300.1.2.3"));
            Assert.False(Validator.CheckValidIP("scanner-1"));
        }

        [Fact]
        public void AddDeviceReportsServerNotFoundWhenNoScannerAnswers()
        {
            var result = new Validator().ValidateScanner("127.0.0.1", new Scanner { IPAddress = "127.0.0.1" }, false).Result;
            Assert.Null(result.Item1);
            Assert.Equal("ServerNotFound", result.Item2);
        }
    }
}
