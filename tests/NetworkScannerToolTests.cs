using System;
using System.Collections.Generic;
using Microsoft.Shell;
using Microsoft.Win32;
using NetworkScannerToolNew;
using Xunit;

namespace NetworkScannerTool.Tests
{
    public class NetworkScannerToolTests
    {
        const string VendorKey = @"SOFTWARE\FenlaBex", LicenceKey = VendorKey + @"\Desktop Solutions\Common";

        class FirstApp : ISingleInstanceApp
        {
            public bool SignalExternalCommandLineArgs(IList<string> args) => true;
        }

        [Fact]
        public void OnlyTheFirstInstanceHoldsTheLockUntilCleanup()
        {
            string name = "NST_Test_" + Guid.NewGuid().ToString("N");
            Assert.True(SingleInstance<FirstApp>.InitializeAsFirstInstance(name));
            Assert.False(SingleInstance<FirstApp>.InitializeAsFirstInstance(name));
            SingleInstance<FirstApp>.Cleanup();
            Assert.True(SingleInstance<FirstApp>.InitializeAsFirstInstance(name));
            SingleInstance<FirstApp>.Cleanup();
        }

        [Fact]
        public void LicenceCheckRefusesWithoutAValidLicence()
        {
            Assert.Equal(0, LicenseValidation.GetLicenseStatus(App.APP_NETWORKSCANNERTOOL));
            bool vendorKeyExisted = Registry.LocalMachine.OpenSubKey(VendorKey) != null;
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(LicenceKey))
            {
                key.SetValue("ApplicationNo", "AB12345678");
            }
            try
            {
                Assert.Equal(0, LicenseValidation.GetLicenseStatus(App.APP_NETWORKSCANNERTOOL));
            }
            finally
            {
                if (vendorKeyExisted)
                {
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(LicenceKey, true))
                    {
                        key.DeleteValue("ApplicationNo");
                    }
                }
                else
                {
                    Registry.LocalMachine.DeleteSubKeyTree(VendorKey);
                }
            }
        }
    }
}
