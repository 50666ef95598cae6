/*
 * Queries and records licensing state for the application. Helpers read values from one HKLM
 * registry key, other helpers read license files under the common application-data folder, and the
 * activation and information calls hand off to an external authentication UI. GetLicenseStatus
 * first accepts an encrypted application number stored in the registry (ApplicationnoCheck), and
 * otherwise decides from the string that validateform returns. IsAcivatedKey reads the ID from the
 * entitlement file, accepts it through either the license-server file check or the product-key
 * pattern, and stores it encrypted as ApplicationNo, which ApplicationnoCheck later decrypts and
 * checks again. Failures are logged and turned into false, 0 or an empty string.
 */
using Microsoft.Win32;

using NetworkScannerToolNew.Localization;
using ProfileOperations;
using NetworkScannerToolNew.SharpdeskLicense.Auth;
using NetworkScannerToolNew.SharpdeskLicense.Auth.Localization;

using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Threading;

using static SharpdeskLicenseAuth.SharpdeskLicenseAuth;

namespace NetworkScannerToolNew
{
   public static class LicenseValidation
   {
      #region Import DLL

      /// <summary>
      /// Native entry point resolved from the DLL on first call, using stdcall; the string
      /// arguments are marshalled with DllImport's default character set.
      /// </summary>
      [DllImport("DllSoftKeyPub.dll", CallingConvention = CallingConvention.StdCall)]
      public static extern int ExecuteCheckSoftKey(string szDeviceId, string Product, string UsedNum, string ProductKey);

      #endregion Import DLL

      #region Public Variables

      /// <summary>
      /// Shared mutable state for other classes; nothing in this class reads or sets either field.
      /// </summary>
      public static DispatcherTimer TrialPeriodPeriodicallyCheck;
      public static bool bAppUseTrial = false;

      #endregion Public Variables

      #region Constants

      /// <summary>
      /// Matches a GUID-shaped ID: hex groups of 8-4-4-4-12 characters separated by hyphens, in
      /// either letter case, with nothing before or after.
      /// </summary>
      private const string REG_PATTERN_EID = @"^[a-fA-F0-9]{8}-[a-fA-F0-9]{4}-[a-fA-F0-9]{4}-[a-fA-F0-9]{4}-[a-fA-F0-9]{12}$";

      /// <summary>
      /// Exactly ten characters: two letters or digits, then eight digits; "AB12345678" matches,
      /// while "AB1234567X" and "AB123456789" do not.
      /// </summary>
      private const string REG_PATTERN_PKEY = @"^[a-zA-Z0-9]{2}[0-9]{8}$";

      #endregion Constants

      /// <summary>
      /// Only a null read counts as absent, so a ProductKey value that holds an empty string still
      /// returns true.
      /// </summary>
      public static bool IsUpgrade()
      {
         object value = null;
         bool bFileExists = false;

         RegistryWrapper reg = new RegistryWrapper();
         value = reg.Read("SOFTWARE\\FenlaBex\\Desktop Solutions\\Common", "ProductKey", Microsoft.Win32.RegistryHive.LocalMachine);
         if(value != null)
         {
            bFileExists = true;
         }

         return bFileExists;
      }

      /// <summary>
      /// Presence test only: an InitResult value of any content, even empty, gives true.
      /// </summary>
      public static bool IsGemaltoRegExists()
      {
         bool bFileExists = false;
         object value = null;

         RegistryWrapper reg = new RegistryWrapper();
         value = reg.Read("SOFTWARE\\FenlaBex\\Desktop Solutions\\Common", "InitResult", Microsoft.Win32.RegistryHive.LocalMachine);
         if(value != null)
         {
            bFileExists = true;
         }

         return bFileExists;
      }

      /// <summary>
      /// Returns the raw registry text, or "" when the value is absent; it is not parsed or
      /// range-checked here, so callers must handle both cases.
      /// </summary>
      public static string LicenseCheckTimeInterval()
      {
         object value = null;
         string interval = "";

         RegistryWrapper reg = new RegistryWrapper();
         value = reg.Read("SOFTWARE\\FenlaBex\\Desktop Solutions\\Common", "IntervalForGetLicenseStatus", Microsoft.Win32.RegistryHive.LocalMachine);
         if(value != null)
         {
            interval = value.ToString();
         }
         return interval;
      }

      /// <summary>
      /// The wnd, nAppNo and langId arguments are not forwarded; the auth UI always receives 3, and
      /// any exception yields false.
      /// </summary>
      public static async System.Threading.Tasks.Task<bool> LicenseActivation(IntPtr wnd, int nAppNo, int langId)
      {
         bool bRet = false;
         try
         {
            bRet = await SharpdeskLicense.Auth.AuthUI.LicenseActivation(3);
         }
         catch(Exception ex)
         {
            LogUtility.Logger.WriteLog(ex.Message, "LicenseActivation()");
            // The type test compares simple names only, so an exception with either name from any
            // namespace shows the message box; all other exceptions are only logged.
            if(ex.GetType().Name == "LicenseUtilException" || ex.GetType().Name == "FileNotFoundException")
            {
               MessageWindow.Show(Resources.LicenseLoadFailedText, Resources.DisplayNST, MessageWindowButton.OK, MessageWindowImage.Error,
                                  false, "", "", "", WindowStartupLocation.CenterOwner, true, 0, 0);
            }
         }

         return bRet;
      }

      public static async System.Threading.Tasks.Task<bool> LicenseInformation(IntPtr wnd, int nAppNo, int langId)
      {
         bool bRet = false;
         try
         {
            bRet = await SharpdeskLicense.Auth.AuthUI.LicenseInformation(3);
         }
         catch(Exception ex)
         {
            LogUtility.Logger.WriteLog(ex.Message, "LicenseInformation()");
            if(ex.GetType().Name == "LicenseUtilException" || ex.GetType().Name == "FileNotFoundException")
            {
               MessageWindow.Show(Resources.LicenseLoadFailedText, Resources.DisplayNST, MessageWindowButton.OK, MessageWindowImage.Error,
                                  false, "", "", "", WindowStartupLocation.CenterOwner, true, 0, 0);
            }
         }

         return bRet;
      }

      /// <summary>
      /// Returns 1 for allowed and 0 for not allowed; a valid stored ApplicationNo skips
      /// validateform entirely.
      /// </summary>
      public static int GetLicenseStatus(int nAppNo)
      {
         // It is not allowed.
         int nRet = 0;

         try
         {
            if(ApplicationnoCheck())
            {
               return 1;
            }

            string result = validateform();
            // Only "Expired" or "Error" give 0; any other string, even empty, gives 1. A null
            // result throws, and the catch then returns 0.
            return ((result.Equals("Expired") || result.Equals("Error")) ? 0 : 1);
         }
         catch(Exception ex)
         {
            LogUtility.Logger.WriteLog(ex.Message, "GetLicenseStatus()");
            if(ex.GetType().Name == "LicenseUtilException" || ex.GetType().Name == "FileNotFoundException")
            {
               ShowLicenseLoadFailed();
            }
         }

         return nRet;
      }

      private static void ShowLicenseLoadFailed()
      {
         MessageWindow.Show(Resources.LicenseLoadFailedText, Resources.DisplayNST, MessageWindowButton.OK, MessageWindowImage.Error,
                            false, "", "", "", WindowStartupLocation.CenterOwner, true, 0, 0);
      }

      /// <summary>
      /// Returns the text after '=' on the first line whose trimmed key is "ID". For "  ID = x ",
      /// trimming gives "ID = x", which splits into "ID " and " x", so " x" comes back untrimmed.
      /// For "ID=a=b" only "a" is returned.
      /// </summary>
      public static string GetKey()
      {
         try
         {
            string licensePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Sharpdesk\\License\\Entitlement.INFO");

            if(File.Exists(licensePath))
            {
               string[] lines = File.ReadAllLines(licensePath);
               foreach(string line in lines)
               {
                  string[] keyValue = line.Trim().Split(new char[] { '=' });
                  {
                     if(keyValue[ 0 ].Trim().Equals("ID"))
                     {
                        // A bare "ID" line with no '=' splits into one part, so it is skipped and
                        // the scan continues.
                        if(keyValue.Length >= 2)
                        {
                           return keyValue[ 1 ];
                        }
                     }
                  }
               }
            }

            return string.Empty;
         }
         catch(Exception)
         {
            return string.Empty;
         }
      }

      public static bool CheckProductKeyPatternValid(string id)
      {
         var regex = new Regex(REG_PATTERN_PKEY);

         // Null is treated as an empty string, which never matches.
         bool bRet = regex.IsMatch(id ?? string.Empty);
         return bRet;
      }

      public static bool CheckEntitlementPatternValid(string id)
      {
         var regex = new Regex(REG_PATTERN_EID);
         bool bRet = regex.IsMatch(id ?? string.Empty);
         return bRet;
      }

      public static bool IsAcivatedKey()
      {
         try
         {
            string key = GetKey();
            // Short-circuit evaluation means an empty key is rejected before either the file check
            // or the pattern check runs.
            bool bRet = ((!string.IsNullOrEmpty(key)) && (IsValideLicense(key) || CheckProductKeyPatternValid(key)));

            if(bRet)
            {
               // CreateSubKey opens the key or creates it. Writing under HKLM needs write access,
               // and if the write fails, the catch returns false even for a key that was accepted.
               using(RegistryKey regkey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey("SOFTWARE\\FenlaBex\\Desktop Solutions\\Common"))
               {
                  string plainStr = key;

                  string encryedstr = Encrypt(plainStr);
                  regkey.SetValue("ApplicationNo", encryedstr);
               }
            }

            return bRet;
         }
         catch(Exception ex)
         {
            LogUtility.Logger.WriteLog(ex.Message, "IsAcivatedKey()");
            return false;
         }
      }

      public static bool IsValideLicense(string id)
      {
         try
         {
            // A GUID-shaped ID returns false without reading the file; for any other ID, the
            // result depends only on the file contents and not on the ID.
            if(CheckEntitlementPatternValid(id))
            {
               return false;
            }

            string licensePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Sharpdesk\\License\\lservrc");

            if(File.Exists(licensePath))
            {
               string[] lines = File.ReadAllLines(licensePath);
               foreach(string line in lines)
               {
                  // The entry is found by substring match anywhere in a line, and the first match
                  // returns true.
                  if(line.Contains("\"Sharpdesk_NST\" version \"\", no expiration date"))
                  {
                     return true;
                  }
               }
            }

            return false;
         }
         catch(Exception ex)
         {
            LogUtility.Logger.WriteLog(ex.Message, "IsValideLicense()");
            return false;
         }
      }

      public static bool ApplicationnoCheck()
      {
         try
         {
            RegistryWrapper regW = new RegistryWrapper();
            object value = regW.Read("SOFTWARE\\FenlaBex\\Desktop Solutions\\Common", "ApplicationNo", Microsoft.Win32.RegistryHive.LocalMachine);

            // A stored key only passes if it matches the product-key pattern after decryption. A
            // key written by IsAcivatedKey only because the license file matched therefore fails
            // here, and GetLicenseStatus then falls back to validateform.
            if((value != null) && (value.ToString() != string.Empty))
            {
               // The cast throws for a non-string registry value; the catch turns that into false.
               string plainStr = Decrypt((string)value);
               return CheckProductKeyPatternValid(plainStr);
            }
            return false;
         }
         catch(Exception ex)
         {
            LogUtility.Logger.WriteLog(ex.Message, "ApplicationnoCheck()");
            return false;
         }
      }
   }
}
