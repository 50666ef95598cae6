namespace NetworkScannerToolNew.SharpdeskLicense.Auth
{
    public partial class AuthWindow
    {
        // Called before the controls are locked or unlocked; this dialog has nothing to prepare then.
        private void firstTime()
        {
        }
    }
}
