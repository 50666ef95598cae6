namespace Sharp.SerializeManager
{
    /// <summary>
    /// The values of Scanner.HostAddressing: how profiles name this PC to the scanner.
    /// </summary>
    public static class ScannerHostAddressing
    {
        public const int IPAddress = 1;
        public const int DNSName = 2;
        public const int NETBIOSName = 3;
    }
}
