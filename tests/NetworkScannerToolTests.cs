/*
 * Checks that the licence status for the tool stays 0 both with no licence data and with an
 * ApplicationNo value written under HKLM, then restores the registry. Writing to HKLM needs the
 * matching rights on the test machine.
 */
using Microsoft.Win32;
using NetworkScannerToolNew;
using Xunit;

namespace NetworkScannerTool.Tests
{
    public class NetworkScannerToolTests
    {
        const string VendorKey = @"SOFTWARE\FenlaBex", LicenceKey = VendorKey + @"\Desktop Solutions\Common";

        [Fact]
        public void LicenceCheckRefusesWithoutAValidLicence()
        {
            Assert.Equal(0, LicenseValidation.GetLicenseStatus(App.APP_NETWORKSCANNERTOOL));
            // Recorded first, so cleanup removes the whole vendor tree only when this test created
            // it, and otherwise deletes just the value it added.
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
