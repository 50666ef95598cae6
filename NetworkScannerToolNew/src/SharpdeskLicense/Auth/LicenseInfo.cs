using System.Windows;

namespace NetworkScannerToolNew.SharpdeskLicense.Auth
{
    /// <summary>
    /// The licence information dialog: OK returns true, Update returns false.
    /// </summary>
    public class LicenseInfo : TrialInfoWindow
    {
        public LicenseInfo(Window owner, AppID appId)
        {
            Owner = owner;
        }
    }
}
