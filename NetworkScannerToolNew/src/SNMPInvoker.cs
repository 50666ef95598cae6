/*
 * Declares entry points of the native SharpSnmp.dll for SNMP requests, IP discovery, DNS
 * resolution and OID queries, along with structs shaped for SNMP variable bindings. The query
 * functions return their results through out counts and out pointers into native memory.
 * IntPtrObj2Str turns one such pointer into a managed string by reading it as a BSTR and then
 * freeing it.
 */
using System;
using System.Runtime.InteropServices;

namespace NetworkScannerToolNew
{
    public static partial class SNMPInvoker
    {
        [DllImport("SharpSnmp.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SnmpInitialize();

        /// <summary>
        /// With no CallingConvention given, this import and the next one use the platform default,
        /// which is stdcall on 32-bit Windows, unlike the Cdecl imports around them.
        /// </summary>
        [DllImport("SharpSnmp.dll")]
        public static extern bool SnmpSendRequest(ushort hSession, ushort nRequestType, IntPtr pVarBind, long pnRequestID, bool bBroadcast);

        [DllImport("SharpSnmp.dll")]
        public static extern bool SnmpGetResponse(ushort hSession, IntPtr pVarBind, long pnErrorStatus, long pnErrorIndex, long pnRequestID);

        /// <summary>
        /// On return p_cItems holds the number of entries and p_IPstringArray points at native
        /// memory holding them; the marshaller only copies the pointer value and neither reads nor
        /// frees that memory.
        /// </summary>
        [DllImport("SharpSnmp.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool DiscoverIPs(out Int32 p_cItems, out IntPtr p_IPstringArray, bool SNMPV1Status, bool SNMPV3Status, string UserName, string AuthAlgorithm, string PrivacyAlgorithm,
            string Authkey, string PrivacyKey, bool IsAllSubnetSelected, bool IsRangeBasedDiscovrySelected, string FromRangeAddress, string TorangeAddress, string hostIPAddress);

        [DllImport("SharpSnmp.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool ResolveDNSWrapperFunc(string strHostIP, string strDNS, string strHostName);

        [DllImport("SharpSnmp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern void QueryMFPLocation(string szIpAddress, string hostIPAddress, out IntPtr Location); // IntPtr are memory location, so out means that after this writes whatever its data outputs, we can reference the IntPtr and gt to the values it wants for Location

    [DllImport("SharpSnmp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern void QueryOIDTree([MarshalAs(UnmanagedType.LPStr)] string szIpAddress,[MarshalAs(UnmanagedType.LPStr)] string szOID, out Int32 p_cItems, out IntPtr p_IPstringArray, [MarshalAs(UnmanagedType.LPStr)] string hostIPaddress, bool snmp_Timeout);

        [DllImport("SharpSnmp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern void QueryOIDVal(string szIpAddress, string szOID, bool bBaseOID, out Int32 p_cItems, out IntPtr p_IPstringArray, string hostIPaddress);

        [DllImport("SharpSnmp.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void AutoDetectCancellationToken(IntPtr cancellationToken);

        public struct OID
        {
            long length;
            ulong oid_ptr;
        };

        public struct OctetString
        {
            public char octet_ptr;
            public long length;
        };

        /// <summary>
        /// Inside SNMPInvoker this name hides System.UInt64, so UInt64 here means this struct while
        /// Int32 still means System.Int32.
        /// </summary>
        public struct UInt64
        {
            ulong big_end;
            ulong little_end;
        };

        public struct VarBind
        {
            long data_length;
            OID name;
            short name_size;
            ObjectSyntax value;
            short value_size;
        };

        /// <summary>
        /// The pointer must be a BSTR the caller owns: it is freed right after copying, so the same
        /// pointer must not be passed twice. If copying throws, ManagedString stays String.Empty
        /// because it is set before the try.
        /// </summary>
        public static void IntPtrObj2Str(IntPtr pUnmanagedString, out String ManagedString)
        {
            ManagedString = String.Empty;

            try
            {
                ManagedString = Marshal.PtrToStringBSTR(pUnmanagedString);
                Marshal.FreeBSTR(pUnmanagedString);
            }
            catch (Exception)
            {
            }
        }
    }
}
