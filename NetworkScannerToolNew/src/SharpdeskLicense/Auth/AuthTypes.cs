/*
 * Enums for licence authentication: AppID takes the App's application constants, AuthResult starts
 * with OK at 0, and ActivateStatus has two states.
 */
namespace NetworkScannerToolNew.SharpdeskLicense.Auth
{
    public enum AppID
    {
        NetworkScannerTool = App.APP_NETWORKSCANNERTOOL,
        OCR = App.APP_OCR
    }

    public enum AuthResult
    {
        OK,
        NG,
        InternetConnectionError,
        FileNone,
        IDIncorect,
        AvailableQuentityZero,
        OtherError,
        ClkTampFound
    }

    public enum ActivateStatus
    {
        NotActivation,
        Activated
    }
}
