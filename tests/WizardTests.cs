/*
 * Exercises the wizard's Validator: IP syntax checks, adding a device read from a StubScanner, and
 * validating auto-detected addresses. The constructor points XDG_CONFIG_HOME at a temporary home,
 * sets the static App.NSTDataXML to the NSTData.xml there and writes an empty NSTData, which
 * validation reads to decide whether a scanner already exists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NstWizardNew;
using NstWizardNew.Model.NetworkScan;
using ScannerStub;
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
            // App.NSTDataXML is static, so each test must reset it to the path under its own home.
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
            // An IPv4 address whose first octet is 0 is rejected, as are one with an octet above
            // 255 and a host name.
            Assert.False(Validator.CheckValidIP("0.1.2.3"));
            Assert.False(Validator.CheckValidIP("300.1.2.3"));
            Assert.False(Validator.CheckValidIP("scanner-1"));
        }

        /// <summary>
        /// Starts a fresh stub on port 80 for one job and stops it even when the job throws, so
        /// later calls can bind the port again.
        /// </summary>
        static T WithScanner<T>(Func<T> job)
        {
            var stub = new StubScanner();
            stub.Start("http://127.0.0.1:80/");
            try
            {
                return job();
            }
            finally
            {
                stub.Stop();
            }
        }

        [Fact]
        public void AddDeviceReadsTheScannerRefusesItOnceItIsInNSTDataAndTakesItAgainOnceDeleted()
        {
            // The ID and model come from what the stub answers, not from the Scanner passed in.
            Scanner added = WithScanner(() => new Validator().ValidateScanner("127.0.0.1", new Scanner { IPAddress = "127.0.0.1" }, false).Result.Item1);
            Assert.Equal("STUB0001Scannerstub", added.ID);
            Assert.Equal(1, added.MfpModel);
            Assert.True(added.NetScan);

            var nst = new NSTData();
            nst.ScannerData.Add(added);
            XmlHelper.SerializeToFileWithIPSyncObj(nst, App.NSTDataXML);
            // Once the scanner is in ScannerData, the result is a null scanner with the reason
            // "AlredyExist".
            var again = WithScanner(() => new Validator().ValidateScanner("127.0.0.1", new Scanner { IPAddress = "127.0.0.1" }, false).Result);
            Assert.Null(again.Item1);
            Assert.Equal("AlredyExist", again.Item2);

            // Listing the ID in DeletedScanners lets the same device be added again.
            nst.DeletedScanners.Add(new CopierItem { ID = added.ID });
            XmlHelper.SerializeToFileWithIPSyncObj(nst, App.NSTDataXML);
            Assert.Equal(added.ID, WithScanner(() => new Validator().ValidateScanner("127.0.0.1", new Scanner { IPAddress = "127.0.0.1" }, false).Result.Item1?.ID));
        }

        [Fact]
        public void AutoDetectedScannerIsValidatedAndItsDescriptionSavedForProfileRegistration()
        {
            List<Scanner> found = WithScanner(() => new Validator().ValidateAutoDetectedIPs(new List<Scanner> { new Scanner { IPAddress = "127.0.0.1" } }).Result);
            Assert.True(Assert.Single(found).AutoDetected);
            // ProfileOperationsTests places a file of this same name next to NSTData.xml before
            // the legacy form is sent.
            string saved = Path.Combine(Path.GetDirectoryName(App.NSTDataXML), "127.0.0.1_SoapResponse.xml");
            Assert.Contains("<modelName>Scanner stub</modelName>", File.ReadAllText(saved));
        }
    }
}
