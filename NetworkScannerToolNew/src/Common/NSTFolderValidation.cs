/*
 * Validates folders to be written to (ValidateFolder) or monitored (ValidateMonitoringFolder) and
 * reports problems in message windows. ValidateFolder needs an existing directory that accepts a
 * new probe file and passes LoggedOnUser's write check, and offers to create the folder when it is
 * missing. ValidateMonitoringFolder needs a directory that passes the read check. Both start from
 * the raw Win32 attribute word, where uint.MaxValue marks failure and the last Win32 error selects
 * the message shown.
 */
namespace NetworkScannerToolNew.Common
{
    using System;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Security;
    using System.Threading.Tasks;
    using System.Windows;
    using Microsoft.Win32.SafeHandles;
    using NetworkScannerToolNew.Localization;
    using NetworkScannerToolNew.PInvoke_Native;
    using LandeRix.PInvoke_Native;

    internal class NSTFolderValidation
    {
        /// <summary>
        /// Validates the folder.
        /// </summary>
        /// <param name="folderPath">The folder path.</param>
        /// <returns>flag</returns>
        public bool ValidateFolder(string folderPath)
        {
            // The attribute word selects one of three outcomes: a directory bit leads to the write
            // checks, uint.MaxValue to an error or a create prompt, and any other value, such as a
            // plain file's attributes, to the path-empty message with false.
            bool bRetVal = false;
            string stCaption = string.Empty;
            string stMessage = string.Empty;

            uint dwAttr = NativeMethods.GetFileAttributes(folderPath);
            if (dwAttr != uint.MaxValue && (dwAttr & (uint)SafeNativeMethods.FileAttribute.FILE_ATTRIBUTE_DIRECTORY) == (uint)SafeNativeMethods.FileAttribute.FILE_ATTRIBUTE_DIRECTORY)
            {
                // The probe file must be created first, and the ACL check runs only after that
                // succeeds; a failed probe has already shown its own error.
                bRetVal = CreateTempFile(folderPath);

                if (bRetVal)
                {
                    LoggedOnUser objLogonUser = new LoggedOnUser();
                    bRetVal = objLogonUser.IsWritePermitted(folderPath);

                    if (!bRetVal)
                    {
                        // When the ACL check fails, a UNC path is still accepted; only local paths
                        // get the access-denied message and false.
                        bRetVal = this.IsUNCPath(folderPath);
                        if (!bRetVal)
                        {
                            MessageWindow.Show(string.Format(Resources.SendToFolderCannotMovePath, folderPath, Resources.SendToFolderAccessDeniedMsg), Resources.DisplayNST, MessageWindowButton.OK, MessageWindowImage.None);
                        }
                    }
                }
            }
            else if (dwAttr == uint.MaxValue)
            {
                // INVALID_FILE_ATTRIBUTES
                int nErrorId = Marshal.GetLastWin32Error();
                // The error must be read right after GetFileAttributes. A not-found path leads to
                // the offer to create the folder. Any other code, such as the one for a missing
                // parent directory, shows the system text for that code.
                if (nErrorId == (int)SafeNativeMethods.SystemErrorCode.ERROR_FILE_NOT_FOUND)
                {
                    bRetVal = this.CreateNewFolder(folderPath);
                }
                else
                {
                    this.DisplaySystemErrorMessage((uint)nErrorId, folderPath, Resources.SendToFolderCannotMovePath);
                }
            }
            else
            {
                MessageWindow.Show(Resources.SendToFolderPathEmpty, Resources.DisplayNST, MessageWindowButton.OK, MessageWindowImage.None);
            }

            return bRetVal;
        }

        /// <summary>
        /// Validates the monitoring folder.
        /// </summary>
        /// <param name="folderPath">The folder path.</param>
        /// <returns>flag</returns>
        public async Task<bool> ValidateMonitoringFolder(string folderPath)
        {
            bool bRetVal = false;
            string stCaption = string.Empty;
            string stMessage = string.Empty;
            GeneralFunctions objGeneralFunctions = new GeneralFunctions();

            LoggedOnUser loggedonUser = new LoggedOnUser();

            uint dwAttr = NativeMethods.GetFileAttributes(folderPath);
            FileAttributes fileattributes = FileAttributes.Normal;
            bool isDirectory = false;

            // A zero attribute word has no directory bit, so the staged lookup in
            // GetFileAttributesCommon is asked again, and its Directory flag alone decides.
            if (dwAttr == 0)
            {
                fileattributes = await objGeneralFunctions.GetFileAttributesCommon(folderPath);
                if (fileattributes.HasFlag(FileAttributes.Directory))
                {
                    isDirectory = true;
                }
            }
            if ((dwAttr != uint.MaxValue && (dwAttr & (uint)SafeNativeMethods.FileAttribute.FILE_ATTRIBUTE_DIRECTORY) == (uint)SafeNativeMethods.FileAttribute.FILE_ATTRIBUTE_DIRECTORY) || isDirectory)
            {
                // Passes only when IsReadPermitted finds an Allow rule. UNC paths come back false
                // from it and so also get this message.
                bRetVal =  await loggedonUser.IsReadPermitted(folderPath);

                if (!bRetVal)
                {
                    MessageWindow.Show(string.Format(Resources.MonitorFolderCannotMonitor, folderPath, Resources.SendToFolderAccessDeniedMsg), Resources.DisplayNST, MessageWindowButton.OK, MessageWindowImage.None);
                }
            }
            else if (dwAttr == uint.MaxValue)
            {
                // INVALID_FILE_ATTRIBUTES
                int nErrorId = Marshal.GetLastWin32Error();

                // Unlike ValidateFolder, a missing folder is not offered for creation; any failure
                // code is only reported through DisplaySystemErrorMessage, and false is returned.
                this.DisplaySystemErrorMessage((uint)nErrorId, folderPath, Resources.MonitorFolderCannotMonitor);
            }
            else
            {
                MessageWindow.Show(Resources.SendToFolderPathEmpty, Resources.DisplayNST, MessageWindowButton.OK, MessageWindowImage.None);
            }

            return bRetVal;
        }

        /// <summary>
        /// Validates the folder path for invalid chars.
        /// </summary>
        /// <param name="folderPath">The folder path.</param>
        /// <returns></returns>
        public bool ValidateFolderPathForInvalidChars(string folderPath)
        {
            bool bResult = true;
            // The exact string made of a colon followed by two backslashes is rejected up front.
            if (folderPath == ":\\\\")
            {
                return false;
            }

            string[] invalidChars = { ":", "*", "\"", "?", "<", ">", "|" };

            // A UNC path may not contain any of the listed characters anywhere, colon included.
            if (IsUNCPath(folderPath))
            {
                foreach (string invalidChar in invalidChars)
                {
                    if (folderPath.Contains(invalidChar))
                    {
                        return false;
                    }
                }
            }
            else
            {
                // For other paths, the text from the backslash of the first ":\" onward is
                // checked, which drops the drive and its colon: "C:\a?b" checks "\a?b" and fails.
                // With no ":\", IndexOf is -1, so the whole string is checked and any colon fails
                // it. A path that starts with ":\" skips the check and passes.
                if (folderPath.IndexOf(":\\") != 0)
                {
                    string szFolderPath = folderPath.Substring(folderPath.IndexOf(":\\") + 1);

                    foreach (string invalidChar in invalidChars)
                    {
                        if (szFolderPath.Contains(invalidChar))
                        {
                            return false;
                        }
                    }
                }
            }

            return bResult;
        }

        /// <summary>
        /// Displays the system error message.
        /// </summary>
        /// <param name="dwErrorID">The dw error ID.</param>
        /// <param name="szFolderPath">The sz folder path.</param>
        /// <param name="szNSTMessage">The sz NST message.</param>
        public void DisplaySystemErrorMessage(uint dwErrorID, string szFolderPath, string szNSTMessage)
        {
            IntPtr lpMessageBuffer = IntPtr.Zero;

            // With the allocate-buffer flag, the system allocates the text and returns its length
            // in characters. Zero means no text was found for the code, and nothing is shown.
            uint cchMsg = NativeMethods.FormatMessage((uint)((uint)NativeMethods.FormatMessageFlags.FORMAT_MESSAGE_ALLOCATE_BUFFER | (uint)NativeMethods.FormatMessageFlags.FORMAT_MESSAGE_FROM_SYSTEM | (uint)NativeMethods.FormatMessageFlags.FORMAT_MESSAGE_IGNORE_INSERTS), IntPtr.Zero, dwErrorID, 0, ref lpMessageBuffer, 0, IntPtr.Zero);

            if (cchMsg != 0)
            {
                string stCaption = string.Empty;
                string stMessage = string.Empty;
                string szSystemMessage = Marshal.PtrToStringAnsi(lpMessageBuffer);
                // szNSTMessage is a format string that takes the folder path as {0} and the system
                // text as {1}.
                stMessage = string.Format(szNSTMessage, szFolderPath, szSystemMessage);

                MessageWindow.Show(stMessage, Resources.DisplayNST, MessageWindowButton.OK, MessageWindowImage.None);

                // The system-allocated buffer is released with LocalFree, and the return value is
                // stored back into the pointer.
                lpMessageBuffer = NativeMethods.LocalFree(lpMessageBuffer);
            }
        }

        /// <summary>
        /// Creates the temp file.
        /// </summary>
        /// <param name="szFolderPath">The sz folder path.</param>
        /// <returns></returns>
        public bool CreateTempFile(string szFolderPath)
        {
            bool bRetVal = false;
            // The probe file name is fixed, and CREATE_NEW fails when a file of that name already
            // exists. A leftover probe file therefore fails the check, and the system's error text
            // is shown.
            string szFileName = Path.Combine(szFolderPath, "~NST50~.nst");

            SafeFileHandle hFile = NativeMethods.CreateFile(szFileName, 0x80000000, 0x00000000, IntPtr.Zero, (uint)SafeNativeMethods.CreationAction.CREATE_NEW, 0x04000000 | (uint)(FileAttributes.Hidden | FileAttributes.System), IntPtr.Zero);

            if (!hFile.IsInvalid)
            {
                // Success only needs the file to open; the handle is closed at once, and nothing
                // is written.
                NativeMethods.CloseHandle(hFile);
                bRetVal = true;
            }
            else
            {
                int nErrorId = Marshal.GetLastWin32Error();
                this.DisplaySystemErrorMessage((uint)nErrorId, szFolderPath, Resources.SendToFolderCannotMovePath);
            }

            return bRetVal;
        }

        /// <summary>
        /// Creates the new folder.
        /// </summary>
        /// <param name="szFolderPath">The sz folder path.</param>
        /// <returns></returns>
        public bool CreateNewFolder(string szFolderPath)
        {
            bool bRetVal = false;
            // Nothing is created unless the user answers Yes; No returns false without any further
            // message.
            MessageWindowResult retVal = MessageWindow.Show(string.Format(Resources.SendToFolderInvalidDirectoryPath, szFolderPath), Resources.CreateNewFolderText, MessageWindowButton.YesNo, MessageWindowImage.Question);

            if (retVal == MessageWindowResult.Yes)
            {
                if (NativeMethods.CreateDirectory(szFolderPath, IntPtr.Zero))
                {
                    bRetVal = true;
                }
                else    // print the cause
                {
                    int nErrorId = Marshal.GetLastWin32Error();
                    IntPtr lpMsgBuf = IntPtr.Zero;

                    // On failure the system text for the error is shown under the invalid-folder
                    // title, the buffer is freed, and false is returned.
                    uint cchMsg = NativeMethods.FormatMessage((uint)((uint)NativeMethods.FormatMessageFlags.FORMAT_MESSAGE_ALLOCATE_BUFFER | (uint)NativeMethods.FormatMessageFlags.FORMAT_MESSAGE_FROM_SYSTEM | (uint)NativeMethods.FormatMessageFlags.FORMAT_MESSAGE_IGNORE_INSERTS | 0x000000FF), IntPtr.Zero, (uint)nErrorId, 0, ref lpMsgBuf, 0, IntPtr.Zero);
                    string stMessage = Marshal.PtrToStringAnsi(lpMsgBuf);

                    MessageWindow.Show(stMessage, Resources.InvalidFolderTitle, MessageWindowButton.OK, MessageWindowImage.Error);

                    lpMsgBuf = NativeMethods.LocalFree(lpMsgBuf);
                }
            }
            else
            {
                bRetVal = false;
            }

            return bRetVal;
        }

        /// <summary>
        /// Determines whether the path is UNC.
        /// </summary>
        /// <param name="Path">The path.</param>
        /// <returns></returns>
        public bool IsUNCPath(string Path)
        {
            try
            {
                // "\\server\share" parses as an absolute file URI with IsUnc true, and "C:\x"
                // parses as absolute but not UNC. A relative string such as "folder\x" parses as
                // relative, and reading IsUnc on it throws InvalidOperationException, which is
                // logged and gives false. A null path fails TryCreate and gives false.
                if (Uri.TryCreate(Path, UriKind.RelativeOrAbsolute, out Uri uri) && uri.IsUnc)
                {
                    return true;
                }
            }
            catch (System.Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "IsUNCPath exception");
            }

            return false;
        }
    }
}
