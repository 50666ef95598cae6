/*
 * Reads, writes and deletes named values under a backslash-separated key path inside a chosen
 * hive, always through the 32-bit registry view, which on 64-bit Windows redirects HKLM\SOFTWARE
 * to its WOW6432Node branch. Each method opens the base key and walks the path one segment at a
 * time, releasing each parent once its child is open. Read and Delete give up quietly when a
 * segment is missing, while Write creates missing segments. GenUtilsInternal uses Read to find
 * install and inbox paths.
 */
using System;
using System.Linq;
using Microsoft.Win32;

namespace NstWizardNew.Model.NetworkScan
{
    /// <summary>
    /// this class is used to access the system registry. it has get, set and delete fuctions.
    /// </summary>
    class RegistryWrapper
    {
        /// <summary>
        /// Reads a value from registry
        /// </summary>
        /// <param name="path">full path of the registry key</param>
        /// <param name="valueName">key name</param>
        /// <returns>value stored in the key</returns>
        public object Read(string path, string valueName, RegistryHive registryHiveType)
        {
            // Open the requested hive in the 32-bit view
            RegistryKey rk = RegistryKey.OpenBaseKey(registryHiveType, RegistryView.Registry32);
            // @"SOFTWARE\A\B" yields the segments SOFTWARE, A and B, which the walk below opens in
            // that order.
            string[] keyTree = path.Split(new char[] { '\\' });
            if (keyTree == null || keyTree.Length == 0)
            {
                return null;
            }
            for (int i = 0; i < keyTree.Length; i++)
            {
                // Disposing the parent right after opening the child keeps one handle open at a
                // time; the base key itself is released on the first pass.
                using (RegistryKey parent = rk)
                {
                    rk = parent.OpenSubKey(keyTree[i]);
                }
                // A missing segment ends the read with null, the same result as a missing value.
                if (rk == null)
                {
                    return null;
                }
                if (i == keyTree.Length - 1)
                {
                    using (rk)
                    {
                        // DoNotExpandEnvironmentNames returns expandable strings as stored, so a
                        // value like "%ProgramFiles%\App" comes back unexpanded; the final key is
                        // disposed on return.
                        return rk.GetValue(valueName, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
                    }
                }

            }
            return null;
        }
        /// <summary>
        /// Writes the specific value to the registry
        /// </summary>
        /// <param name="path">path of the registy key</param>
        /// <param name="valueName">name of the key</param>
        /// <param name="value">value to be stored</param>
        public void Write(string path, string valueName, object value, RegistryHive registryHiveType)
        {
            RegistryKey key = RegistryKey.OpenBaseKey(registryHiveType, RegistryView.Registry32);
            RegistryKey previousKey = key;
            string[] keyTree = path.Split(new char[] { '\\' });
            if (keyTree == null || keyTree.Length == 0)
            {
                return;
            }
            try
            {
                for (int i = 0; i < keyTree.Length; i++)
                {
                    // Segments are opened writable; a missing one is created under the previous
                    // key, which on the first pass is the base key.
                    key = key.OpenSubKey(keyTree[i], true);
                    if (key == null)
                    {
                        key = previousKey.CreateSubKey(keyTree[i]);
                    }
                    // The parent is closed once the child is held.
                    previousKey.Close();
                    if (i == keyTree.Length - 1)
                    {
                        // Only strings, UInt32, enums and Guid are written; any other type, such
                        // as int or bool, leaves the registry unchanged, and a null value throws
                        // NullReferenceException from GetType.
                        if (value is string)
                            key.SetValue(valueName, value.ToString());
                        else if (value is UInt32 || value.GetType().IsEnum)
                        {
                            if (key.GetValue(valueName, null) == null)
                                key.SetValue(valueName, unchecked((int)Convert.ToInt64(value)), RegistryValueKind.DWord);
                            else
                            {
                                // An existing value keeps its kind; kinds other than DWORD, Binary
                                // and String are left as they are.
                                RegistryValueKind type = key.GetValueKind(valueName);
                                if (type == RegistryValueKind.DWord)
                                    key.SetValue(valueName, unchecked((int)Convert.ToInt64(value)), RegistryValueKind.DWord);
                                else if (type == RegistryValueKind.Binary)
                                {
                                    UInt32 temp = Convert.ToUInt32(value);
                                    // Four bytes, least significant first: 0x12345678 is stored as
                                    // 78 56 34 12.
                                    Byte[] raw = new Byte[4];
                                    raw[0] = (Byte)(temp & 0x000000FF);
                                    raw[1] = (Byte)((temp & 0x0000FF00) >> 8);
                                    raw[2] = (Byte)((temp & 0x00FF0000) >> 16);
                                    raw[3] = (Byte)((temp & 0xFF000000) >> 24);
                                    key.SetValue(valueName, raw, RegistryValueKind.Binary);
                                }
                                else if (type == RegistryValueKind.String)
                                {
                                    // The text form is "x" plus eight upper-case hex digits, e.g.
                                    // 255 becomes "x000000FF".
                                    key.SetValue(valueName, "x" + Convert.ToUInt32(value).ToString("X8"));
                                }
                            }
                        }
                        else if (value is Guid)
                        {
                            // The "B" format wraps the hyphenated GUID in braces.
                            key.SetValue(valueName, ((Guid)value).ToString("B"));
                        }
                    }

                    previousKey = key;
                }
            }
            finally
            {
                // After a full walk, key and previousKey refer to the same last key; both are
                // closed here, also when SetValue throws.
                if (key != null)
                {
                    key.Close();
                }
                if (previousKey != null)
                {
                    previousKey.Close();
                }
            }
        }
        /// <summary>
        /// Removes only the named value, not the key. A missing segment returns silently, and
        /// DeleteValue is told not to throw when the value is absent.
        /// </summary>
        public void Delete(string path, string valueName, RegistryHive registryHiveType)
        {
            RegistryKey key = RegistryKey.OpenBaseKey(registryHiveType, RegistryView.Registry32);
            string[] keyTree = path.Split(new char[] { '\\' });
            if (keyTree == null || keyTree.Length == 0)
            {
                return;
            }
            for (int i = 0; i < keyTree.Length; i++)
            {
                using (RegistryKey parent = key)
                {
                    key = parent.OpenSubKey(keyTree[i], true);
                }
                if (key == null)
                {
                    return;
                }
                if (i == keyTree.Length - 1)
                {
                    using (key)
                    {
                        key.DeleteValue(valueName, false);
                    }
                }
            }
        }
    }
}
