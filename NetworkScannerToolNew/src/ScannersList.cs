/*
 * Finds network scanners through a native SNMP discovery call and keeps their addresses in
 * DetectedMfpList, one Scanner per distinct address. The static fields hold the discovery
 * settings: SNMP versions, SNMPv3 user, algorithms and keys, and the all-subnets or address-range
 * choice. AutoDiscovery passes them unchanged to SNMPInvoker.DiscoverIPs. The native call returns
 * a pointer to an array of string pointers, which IntPtrObj2StrArray copies into managed strings
 * and then frees.
 */
using NetworkScannerToolNew.PInvoke_Native;
using SerializeManager;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace NetworkScannerToolNew
{
    public class ScannersList
    {
        #region Prop
        /// <summary>
        /// Entries are added across AutoDiscovery calls and are not removed here.
        /// </summary>
        private List<Scanner> _detectedMfpList = new List<Scanner>();
        public static bool SNMPV3Status = false;
        public static bool SNMPV1Status = true;
        public static string UserName = string.Empty;
        public static string AuthAlgorithm = string.Empty;
        public static string PrivacyAlgorithm = string.Empty;
        public static string AuthKey = string.Empty;
        public static string PrivacyKey = string.Empty;
        public static string RangeFromAddress = string.Empty;
        public static string RangeToAddress = string.Empty;
        public static bool IsAdvancedSEttingsSelected = false;
        public static bool IsAllSubNetsSelected = true;
        public static bool IsRangeBasedDescoverySelected = false;

        public List<Scanner> DetectedMfpList
        {
            get { return _detectedMfpList; }
            set { _detectedMfpList = value; }
        }
        #endregion

        #region Method

        public void AutoDiscovery()
        {
            try
            {
                IntPtr ip_out;
                int count;
                // status starts true, so the branch below always runs; the native result then
                // overwrites it.
                bool status = true;
                string host = App.GetValidHostIP();

                if (status)
                {
                    status = SNMPInvoker.DiscoverIPs(out count, out ip_out, SNMPV1Status, SNMPV3Status, UserName, AuthAlgorithm, PrivacyAlgorithm, AuthKey, PrivacyKey, IsAllSubNetsSelected, IsRangeBasedDescoverySelected, RangeFromAddress, RangeToAddress, host);

                    // The returned array is read only when the call succeeds with a positive
                    // count; otherwise ip_out is neither converted nor freed here.
                    if (status && count > 0)
                    {
                        string[] string_out = null;

                        List<string> listcapabilities = new List<string>();

                        // With oidval false, each string is freed with FreeCoTaskMem.
                        IntPtrObj2StrArray(ip_out, count, out string_out, false);



                        for (int i = 0; i < string_out.Length; i++)
                        {
                            Scanner mfp = new Scanner();
                            mfp.IPAddress = string_out[i];

                            // Addresses already in the list are skipped, so repeated discoveries
                            // keep one entry per address.
                            if (!this._detectedMfpList.Exists(item => item.IPAddress == mfp.IPAddress))
                            {
                                this._detectedMfpList.Add(mfp);
                            }


                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and swallowed, and scanners added before the failure
                // stay in the list.
                LogUtility.Logger.WriteLog(ex.Message, "AutoDiscovery");
            }
        }


        /// <summary>
        /// Copies StringCount pointers out of the unmanaged array and converts each one as an ANSI
        /// string. Each string is then freed, with FreeCoTaskMem, or with SysFreeString when oidval
        /// is true, and finally the array itself is freed with FreeCoTaskMem. StringCount must
        /// match the native count, and the pointer must not be used afterwards.
        /// </summary>
        public static void IntPtrObj2StrArray(IntPtr pUnmanagedStringArray, int StringCount, out string[] ManagedStringArray, bool oidval = false)
        {
            IntPtr[] UnmanagedStringArray = new IntPtr[StringCount];
            ManagedStringArray = new string[StringCount];

            // For example, a StringCount of 3 copies three pointer-sized values into
            // UnmanagedStringArray.
            Marshal.Copy(pUnmanagedStringArray, UnmanagedStringArray, 0, StringCount);

            for (int i = 0; i < StringCount; i++)
            {
                ManagedStringArray[i] = Marshal.PtrToStringAnsi(UnmanagedStringArray[i]);
                if (!oidval)
                    Marshal.FreeCoTaskMem(UnmanagedStringArray[i]);
                else
                {
                    try
                    {
                        // Errors from SysFreeString are ignored, so the remaining strings are
                        // still converted and freed.
                        NativeMethods.SysFreeString(UnmanagedStringArray[i]); // On OID there is difference in free method, so usage of COM free method 
                    }
                    catch
                    {
                    }
                }
            }

            Marshal.FreeCoTaskMem(pUnmanagedStringArray);
        }

        #endregion
    }
}
