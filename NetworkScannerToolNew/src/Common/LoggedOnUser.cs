/*
 * Checks whether the user behind the token from GetUserToken may read or write a folder by walking
 * the folder's access rules. It also connects to a network path with credentials, asking for them
 * in a dialog when they are missing. Both permission checks turn the token into a WindowsIdentity
 * through GetLoggedOnUserIdentity, and each decides on the first access rule that applies to one
 * of the identity's SIDs and carries the right it tests. GetAuthenticationAndCheckReadPermissions
 * pings the path's host up to three times and then hands over to MFPConnect, which tries the
 * connection up to three times. In the public methods, exceptions are logged and turn into a false
 * result.
 */
namespace NetworkScannerToolNew.Common
{
    using System;
    using System.IO;
    using System.Management;
    using System.Runtime.InteropServices;
    using System.Security;
    using System.Security.AccessControl;
    using System.Security.Principal;
    using System.Threading.Tasks;
    using System.Linq;
    using Mfpngbh;
    using Microsoft.Win32;
    using NetworkScannerToolNew.Localization;
    using LandeRix.PInvoke_Native;
    using ProfileOperations;

    internal partial class LoggedOnUser
    {
        #region Constants

        /// <summary>
        /// The standard process name
        /// </summary>
        public const string standardProcessName = "explorer";

        #endregion

        #region External function declaration

        /// <summary>
        /// Opens the process token.
        /// </summary>
        /// <param name="ProcessHandle">The process handle.</param>
        /// <param name="DesiredAccess">The desired access.</param>
        /// <param name="TokenHandle">The token handle.</param>
        /// <returns>
        /// <returns>OpenProcessToken.</returns>
        /// </returns>
        [DllImport("advapi32", SetLastError = true), SuppressUnmanagedCodeSecurity]
        private static extern int OpenProcessToken(IntPtr ProcessHandle, int DesiredAccess, ref IntPtr TokenHandle);

        /// <summary>
        /// Closes the handle.
        /// </summary>
        /// <param name="handle">The handle.</param>
        /// <returns>
        /// <returns>CloseHandle</returns>
        /// </returns>
        [DllImport("kernel32", SetLastError = true), SuppressUnmanagedCodeSecurity]
        private static extern bool CloseHandle(IntPtr handle);

        #endregion

        #region Public Functions

        /// <summary>
        /// Determines whether [is readable] [the specified path].
        /// </summary>
        /// <param name="Path">The path.</param>
        /// <returns>true if readable</returns>
        public async Task<bool> IsReadPermitted(string Path)
        {
            // Starts false, so every path that does not reach an Allow rule returns false,
            // including a UNC path, a missing identity and a failed ACL read.
            bool bRead = false;
            try
            {
                NSTFolderValidation objValidatation = new NSTFolderValidation();
                // UNC paths are not checked here and come back false.
                if (!objValidatation.IsUNCPath(Path))
                {

                    // The identity is disposed when the block is left; the caller of
                    // GetLoggedOnUserIdentity owns it.
                    using (WindowsIdentity wiToken = this.GetLoggedOnUserIdentity())
                    {
                        if (wiToken != null)
                        {
                            LogUtility.Logger.WriteLog("wiToken != null", "In IsReadPermitted()");

                            // The principal lets IsInRole test each rule's SID against the groups
                            // carried in the user's token.
                            WindowsPrincipal user = new WindowsPrincipal(wiToken);

                            DirectorySecurity directorySecurity = null;
                            try
                            {
                                // Every exception type is logged the same way and leaves
                                // directorySecurity null, which ends the check with false.
                                directorySecurity = Directory.GetAccessControl(Path);
                            }
                            catch (IOException e)
                            {
                                LogUtility.Logger.WriteLog(e.Message, "IsReadPermitted");
                            }
                            catch (PlatformNotSupportedException e)
                            {
                                LogUtility.Logger.WriteLog(e.Message, "IsReadPermitted");
                            }
                            catch (UnauthorizedAccessException e)
                            {
                                LogUtility.Logger.WriteLog(e.Message, "IsReadPermitted");
                            }
                            catch (System.SystemException ex)
                            {
                                LogUtility.Logger.WriteLog(ex.Message, "IsReadPermitted");
                            }
                            catch (System.Exception ex)
                            {
                                LogUtility.Logger.WriteLog(ex.Message, "IsReadPermitted");
                            }

                            if (directorySecurity == null)
                            {
                                return bRead;
                            }

                            // Both explicit and inherited rules are returned, with their
                            // identities as SIDs, so each can be passed straight to IsInRole.
                            AuthorizationRuleCollection authorizationRuleCollection = directorySecurity.GetAccessRules(true, true, typeof(SecurityIdentifier));

                            foreach (FileSystemAccessRule accessRule in authorizationRuleCollection)
                            {
                                // The first rule that matches one of the user's SIDs and carries
                                // any Read bit decides the result: an Allow rule gives true and a
                                // Deny rule gives false, whatever later rules say. Rules for other
                                // identities or without Read bits are skipped, and if none matches
                                // the result stays false.
                                if (user.IsInRole(accessRule.IdentityReference as SecurityIdentifier) && ((int)accessRule.FileSystemRights & (int)FileSystemRights.Read) > 0)
                                {
                                    if (accessRule.AccessControlType == AccessControlType.Allow)
                                    {
                                        LogUtility.Logger.WriteLog("Read Permissions", "In IsReadPermitted()");
                                        bRead = true;
                                        break;
                                    }
                                    else if (accessRule.AccessControlType == AccessControlType.Deny)
                                    {
                                        LogUtility.Logger.WriteLog("Write Permissions Denied", "In IsReadPermitted()");
                                        bRead = false;
                                        break;
                                    }
                                }
                            }

                            return bRead;
                        }
                    }
                }
            }
            catch (System.UnauthorizedAccessException uaException)
            {
                LogUtility.Logger.WriteLog(uaException.Message, "IsReadPermitted");
            }
            catch (System.Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "IsReadPermitted");
            }

            return bRead;
        }

        /// <summary>
        /// Get MFP authentication if required and the check READ permissions
        /// </summary>
        /// <param name="path">path</param>
        /// <param name="username">username</param>
        /// <param name="password">password</param>
        /// <returns>flag</returns>
        public async Task<Tuple<bool, string, string>> GetAuthenticationAndCheckReadPermissions(string path, string username, string password)
        {
            try
            {
                System.Collections.Generic.List<string> connectData = new System.Collections.Generic.List<string>();
                PingIcmp isMfp = new PingIcmp();
                // new Uri(path) must succeed before any ping: a UNC path such as "\\server\share"
                // gives Host "server". An unparsable path throws UriFormatException, which is
                // logged and yields the failure tuple.
                Uri hostpath = new System.Uri(path);
                bool isPathReachable = false;

                // Up to three pings are made back to back with no delay; the first success returns
                // MFPConnect's result straight away.
                int retryCount = 3;

                while ((retryCount > 0) && (!isPathReachable))
                {
                    isPathReachable = isMfp.IsReachable(hostpath.Host);

                    if (isPathReachable)
                    {
                        return await MFPConnect(path, username, password);
                    }

                    retryCount--;
                }
            }
            catch (System.Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "GetAuthenticationAndCheckReadPermissions");
            }

            // Reached when all three pings fail or anything above throws. The tuple holds success,
            // user name and password, and here it carries false with empty credentials.
            return new Tuple<bool, string, string>(false, string.Empty, string.Empty);
        }

        // Get MFP authentication if required.
        private async Task<Tuple<bool, string, string>> MFPConnect(string path, string user, string pass)
        {
            string username = user;
            string password = pass;
            string errMsg = string.Empty;
            // Counts connection attempts. A successful attempt breaks out with the count still
            // above zero, and the test after the loop uses that to tell success from exhaustion.
            int retrycount = 3;

            while (retrycount > 0)
            {
                // Show MFP login/password dialog
                var mfpLogin = new MFPLoginWindow();
                // A new window is built on each pass. Trim('\\') removes leading and trailing
                // backslashes, so "\\server\share" is shown as "server\share".
                mfpLogin.MessageTxtBlk.Text = string.Format(Resources.MfpConnectMessage, path.Trim('\\'));
                mfpLogin.UserNameBox.Text = username;
                // errMsg is empty on the first pass and carries the failure text on later passes.
                mfpLogin.ErrorMessageTxtBlk.Text = errMsg;
                // Check server/MFP authentication if required.
                if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
                {
                    // The dialog appears only when the user name or the password is missing, so
                    // credentials passed in are first tried once without asking. Cancelling
                    // returns false with empty credentials at once.
                    bool? isOkayClicked = mfpLogin.ShowDialog();
                    if (!isOkayClicked.Value)
                    {
                        return new Tuple<bool, string, string>(false, string.Empty, string.Empty);
                    }

                    username = mfpLogin.UserNameBox.Text;
                    password = mfpLogin.PasswordBox.Password;
                }
                
                // Task.Run moves the connect call off the calling thread, which also shows the
                // dialogs, while it runs; a Win32Error of 0 counts as success.
                Win32Error connect = await Task.Run(() => NetUtil.Connect(path, username, password));

                if ((uint)connect == 0)
                {
                    break;
                }

                errMsg = Resources.MfpConnect_Failed;
                // Clearing the password forces the dialog on the next pass, with the user name
                // still filled in.
                password = string.Empty;
                retrycount--;
            }

            if (retrycount > 0)
            {
                return new Tuple<bool, string, string>(true, username, password);
            }

            // After three failures the original user and pass are returned, not the ones typed
            // into the dialog.
            return new Tuple<bool, string, string>(false, user, pass);
        }

        /// <summary>
        /// Determines whether [is write permitted] [the specified path].
        /// </summary>
        /// <param name="Path">The path.</param>
        /// <returns>true if permitted</returns>
        public bool IsWritePermitted(string Path)
        {
            bool bIsPermitted = false;
            try
            {
                // Uses the same first-matching-rule walk as IsReadPermitted, but tests the
                // WriteData bit, checks UNC paths too, and lets any exception from
                // GetAccessControl reach the outer handlers. A null identity leaves the result
                // false.
                using (WindowsIdentity wiToken = this.GetLoggedOnUserIdentity())
                {
                    if (wiToken != null)
                    {
                        LogUtility.Logger.WriteLog("wiToken != null", "In ISWritePermitted()");

                        WindowsPrincipal user = new WindowsPrincipal(wiToken);

                        DirectorySecurity directorySecurity = Directory.GetAccessControl(Path);

                        AuthorizationRuleCollection authorizationRuleCollection = directorySecurity.GetAccessRules(true, true, typeof(SecurityIdentifier));

                        foreach (FileSystemAccessRule accessRule in authorizationRuleCollection)
                        {
                            if (user.IsInRole(accessRule.IdentityReference as SecurityIdentifier) && ((int)accessRule.FileSystemRights & (int)FileSystemRights.WriteData) > 0)
                            {
                                if (accessRule.AccessControlType == AccessControlType.Allow)
                                {
                                    LogUtility.Logger.WriteLog("Writeable Permissions", "In ISWritePermitted()");
                                    bIsPermitted = true;
                                    break;
                                }
                                else if (accessRule.AccessControlType == AccessControlType.Deny)
                                {
                                    LogUtility.Logger.WriteLog("Write Permissions Denied", "In ISWritePermitted()");
                                    bIsPermitted = false;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (System.UnauthorizedAccessException uaException)
            {
                LogUtility.Logger.WriteLog(uaException.Message, "IsWritePermitted");
            }
            catch (System.Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "IsWritePermitted");
            }

            return bIsPermitted;
        }

        /// <summary>
        /// This function obtains the logged on user token
        /// </summary>
        /// <returns>WindowsIdentity</returns> 
        private WindowsIdentity GetLoggedOnUserIdentity()
        {
            IntPtr hUser = IntPtr.Zero;

            try
            {
                // A zero handle from GetUserToken skips straight to returning null, which both
                // permission checks treat as not permitted.
                hUser = this.GetUserToken();

                if (hUser != IntPtr.Zero)
                {
                    LogUtility.Logger.WriteLog("hToken != IntPtr.Zero", "In GetLoggedOnUserIdentity()");

                    WindowsIdentity wiCurrentUser = new WindowsIdentity(hUser);

                    // The raw token handle is closed here, after the WindowsIdentity has been
                    // built from it; the returned identity is the caller's to dispose.
                    CloseHandle(hUser);

                    return wiCurrentUser;
                }
            }
            catch (System.Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "GetLoggedOnUserIdentity");
            }

            return null;
        }

        /// <summary>
        /// This function determines the logged on user name
        /// </summary>
        /// <returns>string</returns>
        private string GetLoggedOnUserName()
        {
            // Starts from the process's own domain and user name, and replaces it with the name
            // WMI reports when that query returns a non-empty one.
            string user = string.Empty;
            try
            {
                /* Get user name */
                user = Environment.UserDomainName + "\\" + Environment.UserName;
                LogUtility.Logger.WriteLog(user, "Logon user name from System.Environment");

                // The UserName read from Win32_ComputerSystem can be null or empty; the
                // Environment value is then kept.
                using (ManagementObjectSearcher MOS = new ManagementObjectSearcher("SELECT UserName FROM Win32_ComputerSystem"))
                {
                    if (MOS != null)
                    {
                        using (ManagementObjectCollection MOC = MOS.Get())
                        {
                            if (MOC != null)
                            {
                                string userProcess = string.Empty;
                                // First() throws on an empty result set; that exception is caught
                                // below, and the Environment value is returned.
                                userProcess = (string)MOC.Cast<ManagementBaseObject>().First()["UserName"];
                                if (!string.IsNullOrEmpty(userProcess))
                                {
                                    LogUtility.Logger.WriteLog(userProcess, "Logon user name from ManagementObjectCollection()");

                                    var userParts = userProcess.Split('\\');
                                    if (userParts != null && userParts.Length > 2)
                                    {
                                        if (!string.IsNullOrEmpty(userParts[1]) && !string.IsNullOrEmpty(userParts[2]))
                                        {
                                            user = userParts[1] + "\\" + userParts[2];
                                        }
                                    }
                                    else
                                    {
                                        user = userProcess;
                                    }

                                    return user;
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "GetLoggedOnUserName");
            }

            return user;
        }
        #endregion
    }
}
