namespace NetworkScannerToolNew
{
    /// <summary>
    /// The delete confirmation dialog, as used for profiles.
    /// </summary>
    public class ProfileDelete : ScannerDelete
    {
    }
}
