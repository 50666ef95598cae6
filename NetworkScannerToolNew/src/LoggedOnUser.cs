using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Management;
using System.Security;
using System.Linq;

namespace NetworkScannerToolNew
{
    partial class LoggedOnUser
    {
        /// <summary>
        /// Returns non-zero on success. SetLastError lets a caller read the Win32 error code
        /// through Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("advapi32", SetLastError = true), SuppressUnmanagedCodeSecurity]
        static extern int OpenProcessToken(IntPtr ProcessHandle, int DesiredAccess, ref IntPtr TokenHandle);

        [DllImport("kernel32", SetLastError = true), SuppressUnmanagedCodeSecurity]
        private static extern bool CloseHandle(IntPtr handle);

        public const string standardProcessName = "explorer";

        /// <summary>
        /// This function is used to check whether focussed user has write permission
        /// </summary>
        /// <param name="Path"></param>
        /// <returns></returns>
        //Bugzilla Bug 2774 21/11/2014 Finding whether current login user has access to the folder
        public bool IsWritePermitted(string Path)
        {
            bool Flag = false;
            try
            {
                // The using block disposes the identity, and with it its token copy, once the
                // check ends. A null identity skips the check and leaves the result false.
                using (WindowsIdentity wiToken = this.GetLoggedOnUserIdentity())
                {
                    if (wiToken != null)
                    {
                        LogUtility.Logger.WriteLog("wiToken != null", "In ISWritePermitted()");
                        WindowsPrincipal windowsPrincipal = new WindowsPrincipal(wiToken);
                        // Reads the folder ACL as the current process. If the process may not read
                        // the ACL, the UnauthorizedAccessException catch below returns false.
                        DirectorySecurity dirAcl = Directory.GetAccessControl(Path);
                        // The two true arguments include both explicit and inherited rules, and
                        // typeof(SecurityIdentifier) returns each rule's identity as a SID, so
                        // IsInRole can test it directly.
                        AuthorizationRuleCollection acl = dirAcl.GetAccessRules(true, true, typeof(SecurityIdentifier));
                        foreach (FileSystemAccessRule ace in acl)
                        {
                            // A rule counts if it names a SID the user belongs to and grants or
                            // denies any of the write bits. The loop walks rules in ACL order, so
                            // the first such rule alone decides the result.
                            if (windowsPrincipal.IsInRole(ace.IdentityReference as SecurityIdentifier)
                                && ((ace.FileSystemRights & FileSystemRights.Write) > 0))
                            {
                                if (ace.AccessControlType == AccessControlType.Allow)
                                {
                                    LogUtility.Logger.WriteLog("Writeable Permissions", "In ISWritePermitted()");
                                    Flag = true;
                                    break;
                                }
                                else if (ace.AccessControlType == AccessControlType.Deny)
                                {
                                    LogUtility.Logger.WriteLog("Write Permissions Denied", "In ISWritePermitted()");
                                    Flag = false;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (UnauthorizedAccessException UnauthorizedEx)
            {
                LogUtility.Logger.WriteLog(UnauthorizedEx.Message, "IsWritePermitted");
               
            }
            catch (Exception Ex)
            {
                LogUtility.Logger.WriteLog(Ex.Message, "IsWritePermitted");
             
            }
            // Stays false when no rule matched, when the identity could not be built or when any
            // exception was caught.
            return Flag;

        }

        /// <summary>
        /// Method to get logged on users information
        /// </summary>
        /// <returns>WindowsIdentity of the logged on user, or null</returns>
        private WindowsIdentity GetLoggedOnUserIdentity()
        {

            IntPtr hToken = IntPtr.Zero;
            {
                try
                {
                    // A zero handle means no token was found. The method then returns null without
                    // creating an identity.
                    hToken = GetUserToken();
                    if (hToken != IntPtr.Zero)
                    {
                        LogUtility.Logger.WriteLog("hToken != IntPtr.Zero", "In GetLoggedOnUserIdentity()");
                        // WindowsIdentity keeps its own duplicate of the token, which is why the
                        // raw handle can be closed right after.
                        WindowsIdentity windowsIdentity = new WindowsIdentity(hToken);
                        CloseHandle(hToken);
                        return windowsIdentity;
                    }
                }
                catch (Exception ex)
                {
                    LogUtility.Logger.WriteLog(ex.Message, "GetLoggedOnUserIdentity");
              
                }
            }
            return null;
        }
        /// <summary>
        /// This function is used to get logged on user name
        /// </summary>
        /// <returns></returns>
        private string GetLoggedOnUserName()
        {
            string userName = string.Empty;
            try
            {
                // This is the fallback result: the identity the process runs under, which can
                // differ from the user at the console.
                userName = System.Environment.UserDomainName + "\\" + System.Environment.UserName;
                LogUtility.Logger.WriteLog(userName, "Logon user name from System.Environment");
                
             using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT UserName FROM Win32_ComputerSystem"))
                if(searcher != null)
                using (ManagementObjectCollection collection = searcher.Get())
                    if (collection != null)
                    {
                        string internalUserName = string.Empty;
                        // Win32_ComputerSystem returns one row per machine. First throws if no row
                        // comes back, and the catch then keeps the environment name. A null
                        // UserName, as when no one is at the console, also keeps it.
                        internalUserName = (string)collection.Cast<ManagementBaseObject>().First()["UserName"];
                        if (!string.IsNullOrEmpty(internalUserName))
                        {
                            LogUtility.Logger.WriteLog(internalUserName, "Logon user name from ManagementObjectCollection()");
                            string[] eachUserName = internalUserName.Split(new char[] { '\\' });
                            if (eachUserName != null && eachUserName.Length > 2)
                            {
                                if (!string.IsNullOrEmpty(eachUserName[1]) && !string.IsNullOrEmpty(eachUserName[2]))
                                {
                                    userName = eachUserName[1] + "\\" + eachUserName[2];
                                }
                            }
                            else
                            {
                                userName = internalUserName;
                            }
                            return userName;
                        }
                    }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "GetLoggedOnUserName");
            
            }

            return userName;
        }
    }
}
