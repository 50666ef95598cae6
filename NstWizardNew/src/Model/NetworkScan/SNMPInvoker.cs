using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;

namespace NstWizardNew.Model.NetworkScan
{
    /// <summary>
    /// SNMP invoker calss to invoke Dlls.
    /// </summary>
    public static partial class SNMPInvoker
    {
        /// <summary>
        /// Structure to store object Id
        /// </summary>
        public struct OID
        {
            private ulong oid_ptr;
            private Int64 length;
        }

        /// <summary>
        /// Structure to store octed strings.
        /// </summary>
        public struct OctetString
        {
            public char octet_ptr;
            public Int64 length;
        }

        /// <summary>
        /// structure to store unsigned integers
        /// </summary>
        public struct UInt64
        {
            private ulong little_end;
            private ulong big_end;
        }

        /// <summary>
        /// Structure to store Var bind details.
        /// </summary>
        public struct VarBind
        {
            private OID name;
            private short name_size;
            private ObjectSyntax value;
            private short value_size;
            private Int64 data_length;
        }

        /// <summary>
        /// Method to invoke SnmpInitialize from dll
        /// </summary>
        /// <returns>Status of operatation</returns>
        [DllImport("SharpSnmp.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SnmpInitialize();

        /// <summary>
        /// Method to invoke SnmpSendRequest from dll
        /// </summary>
        /// <param name="hSession"></param>
        /// <param name="nRequestType"></param>
        /// <param name="pVarBind"></param>
        /// <param name="pnRequestID"></param>
        /// <param name="bBroadcast"></param>
        /// <returns></returns>
        [DllImport("SharpSnmp.dll")]
        public static extern bool SnmpSendRequest(
           UInt16 hSession,
           UInt16 nRequestType,
           IntPtr pVarBind,
           Int64 pnRequestID,
           bool bBroadcast
           );

        /// <summary>
        /// Method to invoke SnmpGetResponse from dll
        /// </summary>
        /// <param name="hSession"></param>
        /// <param name="pVarBind"></param>
        /// <param name="pnErrorStatus"></param>
        /// <param name="pnErrorIndex"></param>
        /// <param name="pnRequestID"></param>
        /// <returns></returns>
        [DllImport("SharpSnmp.dll")]
        public static extern bool SnmpGetResponse(
           UInt16 hSession,
           IntPtr pVarBind,
           Int64 pnErrorStatus,
           Int64 pnErrorIndex,
           Int64 pnRequestID
           );

        /// <summary>
        /// Method to invoke DiscoverIPs from dll
        /// </summary>
        /// <param name="p_cItems"></param>
        /// <param name="p_IPstringArray"></param>
        /// <param name="SNMPV1Status"></param>
        /// <param name="SNMPV3Status"></param>
        /// <param name="UserName"></param>
        /// <param name="AuthAlgorithm"></param>
        /// <param name="PrivacyAlgorithm"></param>
        /// <param name="Authkey"></param>
        /// <param name="PrivacyKey"></param>
        /// <param name="IsAllSubnetSelected"></param>
        /// <param name="IsRangeBasedDiscovrySelected"></param>
        /// <param name="FromRangeAddress"></param>
        /// <param name="TorangeAddress"></param>
        /// <returns></returns>
        [DllImport("SharpSnmp.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool DiscoverIPs(out int p_cItems, out IntPtr p_IPstringArray, bool SNMPV1Status,
                                                bool SNMPV3Status,
                                                string UserName,
                                                string AuthAlgorithm,
                                                string PrivacyAlgorithm,
                                                string Authkey,
                                                string PrivacyKey,
                                                bool IsAllSubnetSelected,
                                                bool IsRangeBasedDiscovrySelected,
                                                string FromRangeAddress,
                                                string TorangeAddress,
                                                string hostIPAddress);

        /// <summary>
        /// Method to invoke ResolveDNSWrapperFunc from dll
        /// </summary>
        /// <param name="strHostIP"></param>
        /// <param name="strDNS"></param>
        /// <param name="strHostName"></param>
        /// <returns></returns>
        [DllImport("SharpSnmp.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool ResolveDNSWrapperFunc(string strHostIP, string strDNS, string strHostName);

        /// <summary>
        /// Method to invoke QueryMFPLocation from dll
        /// </summary>
        /// <param name="szIpAddress"></param>
        /// <param name="Location"></param>
        [DllImport("SharpSnmp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern void QueryMFPLocation(
                 string szIpAddress,
                 string hostIPAddress,
                 out IntPtr Location
                 );

        /// <summary>
        /// Method to invoke QueryOIDTree from dll
        /// </summary>
        /// <param name="szIpAddress"></param>
        /// <param name="szOID"></param>
        /// <param name="p_cItems"></param>
        /// <param name="p_IPstringArray"></param>
        [DllImport("SharpSnmp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern void QueryOIDTree(
                 string szIpAddress,
                 string szOID,
                 out int p_cItems,
                 out IntPtr p_IPstringArray,
                 string hostIPaddress,
                 bool snmp_Timeout
                 );

        /// <summary>
        /// Method to invoke QueryOIDVal from dll
        /// </summary>
        /// <param name="szIpAddress"></param>
        /// <param name="szOID"></param>
        /// <param name="bBaseOID"></param>
        /// <param name="p_cItems"></param>
        /// <param name="p_IPstringArray"></param>
        [DllImport("SharpSnmp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern void QueryOIDVal(
                 string szIpAddress,
                 string szOID,
                 bool bBaseOID,
                 out int p_cItems,
                 out IntPtr p_IPstringArray,
                 string hostIPaddress
                 );

        /// <summary>
        /// Method to invoke AutoDetectCancellationToken method from dll
        /// </summary>
        /// <param name="cancellationToken"></param>
        [DllImport("SharpSnmp.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void AutoDetectCancellationToken(IntPtr cancellationToken);

        /// <summary>
        /// Method to convert an unmanaged BSTR pointer to a managed string
        /// </summary>
        /// <param name="pUnmanagedString"></param>
        /// <param name="ManagedString"></param>
        public static void IntPtrObj2Str(IntPtr pUnmanagedString, out string ManagedString)
        {
            ManagedString = string.Empty;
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
