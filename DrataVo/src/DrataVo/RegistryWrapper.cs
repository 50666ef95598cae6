/*
 * Reads, writes and deletes registry values through the 32-bit view of a hive, walking a
 * backslash-separated key path one segment at a time. It also picks the thread culture from a
 * stored locale number. Read and Delete stop quietly when a segment is missing, while Write
 * creates missing segments on the way down. GetCurrentCulture uses Read on NSTLITE_REG_ROOT under
 * the local machine hive and applies the chosen culture to the calling thread before returning it.
 */
using System;
using System.Windows;
using Microsoft.Win32;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Interop;
using System.Globalization;
using System.Threading;


namespace DrataVo
{
    class RegistryWrapper
    {
        /// <summary>
        /// Key path relative to the hive root, used by GetCurrentCulture. It is a public field, so
        /// callers can read or change it.
        /// </summary>
        public string NSTLITE_REG_ROOT = @"SOFTWARE\FenlaBex\NST Lite";

        public RegistryWrapper()
        {
        }

        /// <summary>
        /// Opens each segment read-only from the previous key and returns null as soon as one is
        /// missing. The value comes only from the last segment: path A\B with name V opens A, then
        /// B, then returns V from B.
        /// </summary>
        public object Read(string path, string valueName, RegistryHive registryHiveType)
        {
            RegistryKey rootKey = RegistryKey.OpenBaseKey(registryHiveType, RegistryView.Registry32);
            string[] rootKeys = path.Split('\\');
            if (rootKeys == null || rootKeys.Length == 0)
                return null;
            for (int i = 0; i < rootKeys.Length; i++)
            {
                RegistryKey nextKey;
                using (rootKey)
                    nextKey = rootKey.OpenSubKey(rootKeys[i]);
                rootKey = nextKey;
                if (rootKey == null)
                    return null;
                // DoNotExpandEnvironmentNames returns expandable strings with their %NAME%
                // references left as stored.
                if (i == rootKeys.Length - 1)
                    using (rootKey)
                        return rootKey.GetValue(valueName, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
            }
            return null;
        }

        /// <summary>
        /// Walks the path like Read, but opens each segment writable and creates it if absent, so
        /// the full path exists afterwards. The value is written only at the last segment, in a
        /// form chosen by the runtime type of value.
        /// </summary>
        public void Write(string path, string valueName, object value, RegistryHive registryHiveType)
        {
            RegistryKey subKey = null, rootKey = RegistryKey.OpenBaseKey(registryHiveType, RegistryView.Registry32), parentKey = rootKey;

            string[] rootKeys = path.Split('\\');
            if (rootKeys == null || rootKeys.Length == 0)
                return;

            for (int i = 0; i < rootKeys.Length; i++)
            {
                using (parentKey)
                {
                    subKey = parentKey.OpenSubKey(rootKeys[i], true);
                    if (subKey == null)
                        subKey = parentKey.CreateSubKey(rootKeys[i]);
                }
                if (i == rootKeys.Length - 1)
                {
                    if (value is string)
                    {
                        // Strings are written with SetValue's default kind for a string, REG_SZ.
                        subKey.SetValue(valueName, value.ToString());
                    }
                    else if (value is uint || value.GetType().IsEnum)
                    {
                        // A new uint or enum value is created as a DWORD. An existing value keeps
                        // its stored kind, and the number is converted to match it.
                        if (subKey.GetValue(valueName, null) == null)
                        {
                            subKey.SetValue(valueName, unchecked((int)ToDWordBits(value)), RegistryValueKind.DWord);
                        }
                        else
                        {
                            RegistryValueKind uKind = subKey.GetValueKind(valueName);
                            if (uKind == RegistryValueKind.DWord)
                            {
                                subKey.SetValue(valueName, unchecked((int)ToDWordBits(value)), RegistryValueKind.DWord);
                            }
                            else if (uKind == RegistryValueKind.Binary)
                            {
                                // Bytes are stored low byte first, so 0x12345678 becomes 78 56 34
                                // 12.
                                UInt32 uValue = ToDWordBits(value);
                                byte[] bValues = new byte[4];

                                bValues[0] = (byte)(uValue & 0x000000FF);
                                bValues[1] = (byte)((uValue & 0x0000FF00) >> 8);
                                bValues[2] = (byte)((uValue & 0x00FF0000) >> 16);
                                bValues[3] = (byte)((uValue & 0xFF000000) >> 24);

                                subKey.SetValue(valueName, bValues, RegistryValueKind.Binary);
                            }
                            else if (uKind == RegistryValueKind.String)
                            {

                                // An existing string value gets "x" plus eight upper-case hex
                                // digits, so 255 is written as x000000FF.
                                subKey.SetValue(valueName, "x" + ToDWordBits(value).ToString("X8"));
                            }
                        }
                    }
                    else if (value is Guid)
                    {
                        // Format "B" writes the GUID in braces with hyphens. Values of any other
                        // type write nothing.
                        subKey.SetValue(valueName, ((Guid)value).ToString("B"));
                    }
                }
                parentKey = subKey;
            }
            if (subKey != null)
            {
                subKey.Close();
            }
        }

        /// <summary>
        /// Opens each segment writable and deletes the value at the last one. A missing key or
        /// missing value ends without an error, because DeleteValue is called with
        /// throwOnMissingValue false.
        /// </summary>
        public void Delete(string path, string valueName, RegistryHive registryHiveType)
        {
            RegistryKey rootKey = RegistryKey.OpenBaseKey(registryHiveType, RegistryView.Registry32);
            string[] rootKeys = path.Split('\\');
            if (rootKeys == null || rootKeys.Length == 0)
                return;
            for (int i = 0; i < rootKeys.Length; i++)
            {
                RegistryKey nextKey;
                using (rootKey)
                    nextKey = rootKey.OpenSubKey(rootKeys[i], true);
                rootKey = nextKey;
                if (rootKey == null)
                    return;
                if (i == rootKeys.Length - 1)
                    using (rootKey)
                        rootKey.DeleteValue(valueName, false);
            }
        }

        private static UInt32 ToDWordBits(object value)
        {
            if (value is uint)
                return (uint)value;
            return unchecked((uint)Convert.ToInt64(value));
        }

        /// <summary>
        /// Reads ResourceLocale as text and parses it as Int16, so a stored value that is not a
        /// number in that range throws out of this method. Known locale constants map to culture
        /// names. Any other number, an empty string or a missing value gives en-US.
        /// </summary>
        public CultureInfo GetCurrentCulture()
        {
            CultureInfo _nstCI = null;
            object langregval = null;

            langregval = Read(NSTLITE_REG_ROOT, "ResourceLocale", RegistryHive.LocalMachine);
            if (langregval != null)
            {
                if (!string.IsNullOrEmpty(langregval.ToString()))
                {
                    Int16 lcid = Convert.ToInt16(langregval.ToString());
                    string szLanuage = string.Empty;
                    switch (lcid)
                    {
                        case (int)Regconstants.NST_LANGUAGE_EN_US:
                            szLanuage = "en-US";
                            break;
                        case (int)Regconstants.NST_LANGUAGE_EN_GB:
                            szLanuage = "en-GB";
                            break;
                        case (int)Regconstants.NST_LANGUAGE_DE_DE:
                            szLanuage = "de-DE";
                            break;
                        case (int)Regconstants.NST_LANGUAGE_ES_ES:
                            szLanuage = "es-ES";
                            break;
                        case (int)Regconstants.NST_LANGUAGE_FR_FR:
                            szLanuage = "fr-FR";
                            break;
                        case (int)Regconstants.NST_LANGUAGE_IT_IT:
                            szLanuage = "it-IT";
                            break;
                        case (int)Regconstants.NST_LANGUAGE_NL_NL:
                            szLanuage = "nl-NL";
                            break;
                        case (int)Regconstants.NST_LANGUAGE_SV_SE:
                            szLanuage = "sv-SE";
                            break;
                        case (int)Regconstants.NST_LANGUAGE_JA_JP:
                            szLanuage = "ja-JP";
                            break;
                        case (int)Regconstants.NST_LANGUAGE_RU_RU:
                            szLanuage = "ru-RU";
                            break;
                        case (int)Regconstants.NST_LANGUAGE_ZH_CN:
                            szLanuage = "zh-CN";
                            break;
                        case (int)Regconstants.NST_LANGUAGE_ZH_TW:
                            szLanuage = "zh-CHT";
                            break;
                        default:
                            szLanuage = "en-US";
                            break;
                    }
                    // The culture is set for both formatting and resource lookup, on the calling
                    // thread only.
                    _nstCI = new CultureInfo(szLanuage);
                    Thread.CurrentThread.CurrentCulture = _nstCI;
                    Thread.CurrentThread.CurrentUICulture = _nstCI;

                }

                else
                {
                    // If null default to English (United States)
                    _nstCI = new CultureInfo("en-US");
                    Thread.CurrentThread.CurrentCulture = _nstCI;
                    Thread.CurrentThread.CurrentUICulture = _nstCI;

                }


            }
            else
            {
                // If null default to English (United States)
                _nstCI = new CultureInfo("en-US");
                Thread.CurrentThread.CurrentCulture = _nstCI;
                Thread.CurrentThread.CurrentUICulture = _nstCI;

            }

            return _nstCI;
        }
    }
}
