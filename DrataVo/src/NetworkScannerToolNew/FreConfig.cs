/*
 * Reads the OCR engine's install folder from a value under HKEY_LOCAL_MACHINE. EngineLoader builds
 * the DLL and licence paths from that folder.
 */
using System;
using System.IO;
using Microsoft.Win32;


namespace NetworkScannerToolNew
{
    /// <summary>
    /// Provides FreCSS Install Path.
    /// </summary>
      
    class FreConfig
    {
        /// <summary>
        /// Returns null when the key is missing, when the value is missing or when reading throws.
        /// The error is logged before returning.
        /// </summary>
        static private object QueryRegistryValue(string path, string valueName)
        {
            object ret = null;
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(path))
                {
                    if (key != null)
                    {
                        ret = key.GetValue(valueName);
                        if (ret != null)
                        {
                            return ret;
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                LogUtility.Logger.WriteLog(exp.Message, "QueryRegistryValue()");
                return null;
            }
            return ret;
        }
        /// <summary>
        /// Gives an empty string instead of null when the value is absent, so callers that
        /// concatenate paths do not throw.
        /// </summary>
        public static string GetInstalledLocation()
        {
            object ret = null;
            ret = QueryRegistryValue(@"SOFTWARE\FenlaBex\Nordebex\Preferences\SdOcr", "InstalledLocation");

            string temp = string.Empty;
            if (ret != null)
            {
                temp = ret.ToString();
            }
            return temp;
        }

      public static string GetDeveloperSN()
      {
          return "YOUR_DEVELOPER_SN";
      }

        /// <summary>
        /// True only in a 64-bit process, where pointers are 8 bytes.
        /// </summary>
        static bool is64BitConfiguration()
        {
            return IntPtr.Size == 8;
        }
    }
}
