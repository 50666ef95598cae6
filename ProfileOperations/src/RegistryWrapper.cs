/*
 * Reads, writes and deletes single registry values through the 32-bit view of a chosen hive. Each
 * method splits the backslash-separated path and opens one subkey per segment, starting from the
 * hive root. Read and Delete give up quietly when a segment is missing, while Write creates it.
 * Write picks the stored form from the value's type and, for numbers, from the kind already stored
 * under that name.
 */
using System;

using Microsoft.Win32;

namespace ProfileOperations
{
    /// <summary>
    /// This class wraps the RegistryKey class and is meant to
    /// provide the ability to interact with the windows registry in a 
    /// controled manner through the 32-bit registry view.
    /// </summary>
    public class RegistryWrapper
    {
        // READ METHODS
        /// <summary>
        /// Reads a value below the given registry key path of the given hive.
        /// </summary>
        /// <param name="path">Primary Registry Path for all registry actions.</param>
        public object Read(String path, String valueName, RegistryHive registryHivetype)
        {
            // Locals
            Microsoft.Win32.RegistryKey workKey;
            string[] regExPath;
            // This method is responsible for opening up the appropriate hive subkey. This will serve as
            // the base from which all other operations will be performed
            workKey = Microsoft.Win32.RegistryKey.OpenBaseKey(registryHivetype, Microsoft.Win32.RegistryView.Registry32);

            // For "Software\A\B" the segments are "Software", "A" and "B", and each is opened
            // under the key before it.
            regExPath = path.Split('\\');

            if (regExPath == null || regExPath.Length == 0) return null;
            for (int i = 0; i < regExPath.Length; i++)
            {
                // Opened read-only. A missing segment returns null here, and a missing value gets
                // the null default below.
                workKey = workKey.OpenSubKey(regExPath[i]);
                if (workKey == null) return null;
                // DoNotExpandEnvironmentNames returns expandable strings with their %NAME%
                // references left as written.
                if (i == regExPath.Length - 1)
                    return workKey.GetValue(valueName, null, Microsoft.Win32.RegistryValueOptions.DoNotExpandEnvironmentNames);
            }

            return null;
        }


        //WRITE METHOD
        public void Write(String path, String valueName, object value, RegistryHive registryHivetype)
        {
            // Locals
            RegistryKey workKey;
            string[] regExPath;
            RegistryKey previousKey;

            // This method is responsible for opening up the appropriate hive subkey. This will serve as
            // the base from which all other operations will be performed
            workKey = Microsoft.Win32.RegistryKey.OpenBaseKey(registryHivetype, Microsoft.Win32.RegistryView.Registry32);

            // previousKey tracks the parent, so a missing segment can be created under it.
            // CreateSubKey returns a writable key, so later segments and SetValue work in either
            // case.
            previousKey = workKey;


            regExPath = path.Split('\\');

            if (regExPath == null || regExPath.Length == 0) return;
            for (int i = 0; i < regExPath.Length; i++)
            {
                // Opened writable because the final key receives SetValue.
                workKey = workKey.OpenSubKey(regExPath[i], true);
                if (workKey == null)
                    workKey = previousKey.CreateSubKey(regExPath[i]);

                if (i == regExPath.Length - 1)
                {
                    // Strings are stored as given, and Guids in braced "B" form. A value of any
                    // other type writes nothing, though missing keys along the path are still
                    // created.
                    if (value is string)
                        workKey.SetValue(valueName, value.ToString());
                    else if (value is uint || value.GetType().IsEnum)
                    {
                        // A new numeric value is stored as a DWORD. An existing one keeps its
                        // kind, so the same call can write a DWORD, four binary bytes or text.
                        if (workKey.GetValue(valueName, null) == null)
                            workKey.SetValue(valueName, value, RegistryValueKind.DWord);
                        else
                        {
                            // With an existing String kind, the number is written as "x" plus
                            // eight upper-case hex digits, so 255 becomes "x000000FF". Any other
                            // existing kind leaves the value unchanged.
                            RegistryValueKind type = workKey.GetValueKind(valueName);

                            if (type == RegistryValueKind.DWord)
                                workKey.SetValue(valueName, value, RegistryValueKind.DWord);
                            else if (type == RegistryValueKind.Binary)
                            {
                                uint i32value = (uint)value;
                                byte[] bytes = new byte[4];

                                // The bytes are stored low byte first: 0x1A2B3C4D becomes 4D 3C 2B
                                // 1A.
                                bytes[0] = (byte)(i32value & 0xFF);
                                bytes[1] = (byte)((i32value & 0xFF00) >> 8);
                                bytes[2] = (byte)((i32value & 0xFF0000) >> 16);
                                bytes[3] = (byte)((i32value & 0xFF000000) >> 24);

                                workKey.SetValue(valueName, bytes, RegistryValueKind.Binary);
                            }
                            else if (type == RegistryValueKind.String)
                                workKey.SetValue(valueName, ("x" + ((uint)value).ToString("X8")));
                        }
                    }
                    else if (value is Guid)
                        workKey.SetValue(valueName, ((Guid)value).ToString("B"));
                }

                // The key just handled becomes the parent for the next segment.
                previousKey = workKey;
            }

            if (workKey != null)
                workKey.Close();
        }

        public void Delete(String path, String valueName, RegistryHive registryHivetype)
        {
            // Locals
            RegistryKey workKey;
            string[] regExPath;

            // This method is responsible for opening up the appropriate hive subkey. This will serve as
            // the base from which all other operations will be performed
            workKey = Microsoft.Win32.RegistryKey.OpenBaseKey(registryHivetype, Microsoft.Win32.RegistryView.Registry32);

            regExPath = path.Split('\\');

            if ((regExPath == null) || (regExPath.Length == 0)) return;
            for (int i = 0; i < regExPath.Length; i++)
            {
                // Opened writable because DeleteValue needs write access; a missing segment ends
                // the call quietly.
                workKey = workKey.OpenSubKey(regExPath[i], true);
                if (workKey == null) return;
                // With throwOnMissingValue false, an absent value is a no-op. Keys themselves are
                // never removed.
                if (i == regExPath.Length - 1)
                    workKey.DeleteValue(valueName, false);
            }
        }
    } // Class Registry
} //Namespace
