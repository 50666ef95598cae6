using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using SerializeManager;

namespace NstWizardNew.Model.NetworkScan
{
    /// <summary>
    /// Scanner list viweModel class
    /// </summary>
    public class ScannersList
    {
        #region Public Variables

        /// <summary>
        /// To Store V1 OR V2 status/Check box Seleciton status.
        /// </summary>
        public static bool SNMPV1Status = true;
        #endregion

        #region Private Variables
        private List<Scanner> _detectedMfpList = new List<Scanner>();
        #endregion

        #region Public Properties
        /// <summary>
        /// To Store V1 OR V2 status/Check box Seleciton status.
        /// </summary>
        public static bool SNMPV3Status { get; set; }
        /// <summary>
        /// User Name
        /// </summary>
        /// <returns></returns>
        public static string UserName { get; set; }
        /// <summary>
        /// Authentication Algorithm
        /// </summary>
        /// <returns></returns>
        public static string AuthAlgorithm { get; set; }
        /// <summary>
        /// Privacy Algorithm
        /// </summary>
        /// <returns></returns>
        public static string PrivacyAlgorithm { get; set; }
        /// <summary>
        /// Authorization Key
        /// </summary>
        /// <returns></returns>
        public static string AuthKey { get; set; }
        /// <summary>
        /// Privacy Key/confirm key password value
        /// </summary>
        /// <returns></returns>
        public static string PrivacyKey { get; set; }
        /// <summary>
        /// From range Address
        /// </summary>
        /// <returns></returns>
        public static string RangeFromAddress { get; set; }
        /// <summary>
        /// To Range Address
        /// </summary>
        /// <returns></returns>
        public static string RangeToAddress { get; set; }
        /// <summary>
        /// flag of is advanced seetings selected
        /// </summary>
        public static bool IsAdvancedSEttingsSelected { get; set; }
        /// <summary>
        /// flag for is all subnets selected or not
        /// </summary>
        public static bool IsAllSubNetsSelected { get; set; }
        /// <summary>
        /// flag for is range based discovery selected or not 
        /// </summary>
        public static bool IsRangeBasedDescoverySelected { get; set; }
        /// <summary>
        /// List of detected MFPs
        /// </summary>
        public List<Scanner> DetectedMfpList
        {
            get
            {
                return _detectedMfpList;
            }
            set
            {
                _detectedMfpList = value;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Method to invoke the Dll to discover the MFP IP addresses.
        /// </summary>
        public void AutoDiscovery()
        {
            try
            {
                int loop = 1;

                IntPtr ippointer;
                int cItems;

                string HostAddress = ProfileOperations.GenUtilsInternal.GetValidHostIP();
                while (loop != 0)
                {
                    bool status = SNMPInvoker.DiscoverIPs(out cItems, out ippointer, SNMPV1Status,
                                                SNMPV3Status,
                                                UserName,
                                                AuthAlgorithm,
                                                PrivacyAlgorithm,
                                                AuthKey,
                                                PrivacyKey,
                                                IsAllSubNetsSelected,
                                                IsRangeBasedDescoverySelected,
                                                RangeFromAddress,
                                                RangeToAddress,
                                                HostAddress);

                    if (status && cItems > 0)
                    {
                        string[] stringArr_new = null;

                        List<string> IpAddressList = new List<string>();
                        IntPtrObj2StrArray(ippointer, cItems, out stringArr_new);

                        for (int i = 0; i < stringArr_new.Length; i++)
                        {
                            Scanner newScanner = new Scanner();
                            newScanner.IPAddress = stringArr_new[i];
                            bool IfIpaddressAlreadyExists = _detectedMfpList.Exists(item => item.IPAddress == newScanner.IPAddress);
                            if (!IfIpaddressAlreadyExists)
                            {
                                _detectedMfpList.Add(newScanner);
                            }
                        }
                    }
                    break;
                }

            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "AutoDiscovery");
            }
        }

        /// <summary>
        /// Method to Convert an unmanaged string array to a managed one
        /// </summary>
        /// <param name="pUnmanagedStringArray"></param>
        /// <param name="StringCount"></param>
        /// <param name="ManagedStringArray"></param>
        /// <param name="oidval"></param>
        public static void IntPtrObj2StrArray(IntPtr pUnmanagedStringArray, int StringCount, out string[] ManagedStringArray, bool oidval = false)
        {
            IntPtr[] arroffsets = new IntPtr[StringCount];
            ManagedStringArray = new string[StringCount];
            Marshal.Copy(pUnmanagedStringArray, arroffsets, 0, StringCount);
            for (int i = 0; i < StringCount; i++)
            {
                ManagedStringArray[i] = Marshal.PtrToStringAnsi(arroffsets[i]);
                if (!oidval)
                    Marshal.FreeCoTaskMem(arroffsets[i]);
                else
                {
                    try
                    {
                        PInvoke_Native.NativeMethods.SysFreeString(arroffsets[i]);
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
