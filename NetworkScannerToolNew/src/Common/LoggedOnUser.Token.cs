/*
 * Finds processes named by standardProcessName and opens the access token of the first one that
 * allows it, with query and duplicate rights. It returns that token, or IntPtr.Zero when no
 * process matches, every open fails, or an exception is logged.
 */
namespace NetworkScannerToolNew.Common
{
    using System;
    using System.Diagnostics;

    internal partial class LoggedOnUser
    {
        private const int TOKEN_QUERY_DUPLICATE = 0x0002 | 0x0008;

        /// <summary>
        /// Token of the user who owns the standard shell process, IntPtr.Zero when there is none.
        /// </summary>
        private IntPtr GetUserToken()
        {
            IntPtr hToken = IntPtr.Zero;
            try
            {
                foreach (Process process in Process.GetProcessesByName(standardProcessName))
                {
                    // A non-zero return means the token was opened, and the loop stops at that
                    // process.
                    if (OpenProcessToken(process.Handle, TOKEN_QUERY_DUPLICATE, ref hToken) != 0)
                    {
                        break;
                    }
                    // Clears any value left by a failed open, so only a successful open returns a
                    // non-zero handle.
                    hToken = IntPtr.Zero;
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "GetUserToken()");
            }
            return hToken;
        }
    }
}
