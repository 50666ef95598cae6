using System;

namespace NetworkScannerToolNew
{
    public static partial class SNMPInvoker
    {
        public struct ObjectSyntax
        {
            byte asnType;
            IntPtr asnValue;
        };
    }
}
