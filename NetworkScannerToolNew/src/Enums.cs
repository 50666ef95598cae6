namespace NetworkScannerToolNew
{
    /// <summary>
    /// Scanner host addressing: what the profiles send as host (HostAddressing) and how it is chosen (HostAddressingMode)
    /// </summary>
    public static class Enums
    {
        public enum HostAddressing
        {
            IpAddress = 1,
            HostName = 2
        }

        public enum HostAddressingType
        {
            Auto = 0,
            IpAddress = 1,
            HostName = 2
        }
    }
}
