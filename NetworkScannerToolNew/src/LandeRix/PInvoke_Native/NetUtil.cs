/*
 * Wraps the Win32 networking calls in mpr.dll and Netapi32.dll behind a few static helpers that
 * return Win32Error codes or plain strings. Connect and DisConnect add and cancel a share
 * connection without mapping a drive letter, so a caller can reach a share with credentials before
 * enumerating or opening it. GetSharedNames asks NetShareEnum for level-1 share records and keeps
 * only plain disk share names. IsConnected chains a ping and that enumeration to test a UNC host,
 * and GetUncPath turns a mapped drive path into its UNC form. Every native buffer obtained is
 * freed in a finally block, and no state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;

namespace LandeRix.PInvoke_Native
{
    public static class NetUtil
    {
        #region Members
        #region Enums
        #region DISPLAYTYPE
        /// <summary>
        /// Values mirror the Win32 display type constants; they are cast to uint because
        /// NETRESOURCE stores them as raw uint fields.
        /// </summary>
        private enum DisplayType : uint
        {
            RESOURCEDISPLAYTYPE_GENERIC = 0x00000000,
            RESOURCEDISPLAYTYPE_DOMAIN = 0x00000001,
            RESOURCEDISPLAYTYPE_SERVER = 0x00000002,
            RESOURCEDISPLAYTYPE_SHARE = 0x00000003,
            RESOURCEDISPLAYTYPE_FILE = 0x00000004,
            RESOURCEDISPLAYTYPE_GROUP = 0x00000005,
        }
        #endregion DISPLAYTYPE

        #region RESOURCEUSAGE
        private enum ResourceUsage : uint
        {
            RESOURCEUSAGE_CONNECTABLE = 0x00000001,
            RESOURCEUSAGE_CONTAINER = 0x00000002,
        }
        #endregion RESOURCEUSAGE

        #region RESOURCETYPE
        private enum ResourceType : uint
        {
            RESOURCETYPE_ANY = 0x00000000,
            RESOURCETYPE_DISK = 0x00000001,
            RESOURCETYPE_PRINT = 0x00000002
        }
        #endregion RESOURCETYPE

        #region SCOPE
        private enum ScopeParam : uint
        {
            RESOURCE_CONNECTED = 0x00000001,
            RESOURCE_GLOBALNET = 0x00000002,
            RESOURCE_REMEMBERED = 0x00000003
        }
        #endregion SCOPE

        #region ShareType
        /// <summary>
        /// The low values are the basic share type and the high values are flag bits combined with
        /// it, so a disk share carrying STYPE_SPECIAL has type 0x80000000, not 0.
        /// </summary>
        private enum ShareType : uint
        {
            STYPE_DISKTREE = 0x00000000,
            STYPE_PRINTQ = 0x00000001,
            STYPE_DEVICE = 0x00000002,
            STYPE_IPC = 0x00000003,
            STYPE_CLUSTER_FS = 0x02000000,
            STYPE_CLUSTER_SOFS = 0x04000000,
            STYPE_CLUSTER_DFS = 0x08000000,
            STYPE_TEMPORARY = 0x40000000,
            STYPE_SPECIAL = 0x80000000,
        }
        #endregion ShareType

        #region UNC_LEVEL
        private enum UncLevel : uint
        {
            UNIVERSAL_NAME_INFO_LEVEL = 0x00000001,  //{PVOID is defined as void* } 'typedef struct _UNIVERSAL_NAME_INFO {PVOID lpUniversalName;} UNIVERSAL_NAME_INFO,'
            REMOTE_NAME_INFO_LEVEL = 0x00000002, //{PVOID is defined as void* } 'typedef struct _REMOTE_NAME_INFO {PVOID lpUniversalName;PVOID lpConnectionName;PVOID lpRemainingPath;} REMOTE_NAME_INFO,'
        }
        #endregion UNC_LEVEL

        #endregion Enums

        #region Structs

        #region NETRESOURCE
        /// <summary>
        /// Passed by ref to WNetAddConnection2, so the four uint fields and four string pointers
        /// must stay in this order to match the native structure; the strings are marshaled as wide
        /// strings for the Unicode entry point.
        /// </summary>
        private struct NETRESOURCE
        {
            public uint dwScope;
            public uint dwType;
            public uint dwDisplayType;
            public uint dwUsage;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpLocalName;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpRemoteName;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpComment;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpProvider;
        }
        #endregion NETRESOURCE

        #region REMOTE_NAME_INFO
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct REMOTE_NAME_INFO
        {
            public string lpUniversalName;
            public string lpConnectionName;
            public string lpRemainingPath;
        }
        #endregion REMOTE_NAME_INFO

        #region SHARE_INFO_0
        private struct SHARE_INFO_0
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            public string shi0_netname;
        }
        #endregion SHARE_INFO_0

        #region SHARE_INFO_1
        /// <summary>
        /// Matches the level-1 record that NetShareEnum returns; GetSharedNames steps through the
        /// buffer by this struct's marshaled size, so adding or reordering fields would misread
        /// every entry after the first.
        /// </summary>
        private struct SHARE_INFO_1
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            public string shi1_netname;
            public ShareType shi1_type;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string shi1_remark;
        }
        #endregion SHARE_INFO_1

        #region SHARE_INFO_2
        private struct SHARE_INFO_2
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            public string shi2_netname;
            public ShareType shi2_type;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string shi2_remark;
            public Int32 shi2_permissions;
            public Int32 shi2_max_uses;
            public Int32 shi2_current_uses;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string shi2_path;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string shi2_passwd;
        }
        #endregion SHARE_INFO_2

        #region UNIVERSAL_NAME_INFO
        /// <summary>
        /// Only the first string pointer in the buffer filled by WNetGetUniversalName is read
        /// through this struct, and the remote-name layout for the requested level also begins with
        /// the universal name, so that pointer lines up.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct UNIVERSAL_NAME_INFO
        {
            public string lpUniversalName;
        }
        #endregion UNIVERSAL_NAME_INFO

        #endregion Structs
        #endregion Members

        #region Methods
        #region WNetCancelConnection2
        /// <summary>
        /// With fForce true the connection is dropped even when files or jobs are still open on it.
        /// </summary>
        [DllImport("mpr.dll", CharSet = CharSet.Unicode, EntryPoint = "WNetCancelConnection2", SetLastError = false, CallingConvention = CallingConvention.StdCall)]
        private static extern uint WNetCancelConnection2(string lpName, int dwFlags, bool fForce);
        #endregion WNetCancelConnection2

        #region WNetAddConnection2
        /// <summary>
        /// The native signature takes the password before the user name, and Connect passes them in
        /// that order.
        /// </summary>
        [DllImport("mpr.dll", CharSet = CharSet.Unicode, EntryPoint = "WNetAddConnection2", SetLastError = false, CallingConvention = CallingConvention.StdCall)]
        private static extern uint WNetAddConnection2(ref NETRESOURCE lpNetResource, string lpPassword, string lpUsername, int dwFlags);
        #endregion WNetAddConnection2

        #region NetUseEnum
        /// <summary>  
        /// The WNetGetUniversalName function takes a drive-based path for a network resource and returns an   
        /// information structure that contains a UNC path to the network resource.  
        /// The information level of the return structure
        /// </summary>  
        [DllImport("mpr.dll", CharSet = CharSet.Unicode, EntryPoint = "WNetGetUniversalName", SetLastError = false, CallingConvention = CallingConvention.StdCall)]
        private static extern uint WNetGetUniversalName(string lpLocalPath, UncLevel dwInfoLevel, IntPtr lpBuffer, ref uint lpBufferSize);
        #endregion  NetUseEnum

        #region NetShareEnum
        /// <summary>
        /// The NetShareEnum function retrieves information about each shared resource on a server.
        /// </summary>
        [DllImport("Netapi32.dll", CharSet = CharSet.Unicode, EntryPoint = "NetShareEnum", SetLastError = false, CallingConvention = CallingConvention.StdCall)]
        private static extern uint NetShareEnum(string ServerName, uint level, ref IntPtr bufPtr, uint prefmaxlen, ref uint entriesread, ref uint totalentries, ref uint resume_handle);
        #endregion NetShareEnum

        #region NetApiBufferFree
        [DllImport("Netapi32.dll", CharSet = CharSet.Unicode, EntryPoint = "NetApiBufferFree", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private static extern int NetApiBufferFree(IntPtr Buffer);
        #endregion NetApiBufferFree

        #region Member Methods
        #region Connect
        /// <summary>  
        /// Make a connection to the share , with the username and password. 
        /// The return value indicates whether the share is connected or not. 
        /// </summary>  
        public static Win32Error Connect(string remotename, string username, string password)
        {
            // Null and empty credentials both become an empty string, so the native call always
            // receives a non-null string.
            string user = string.IsNullOrEmpty(username) ? string.Empty : username;
            string pass = string.IsNullOrEmpty(password) ? string.Empty : password;

            NETRESOURCE nr = new NETRESOURCE();
            // Scope, display type and usage stay at zero or generic; lpComment is left null.
            nr.dwScope = 0;
            nr.dwType = (uint)ResourceType.RESOURCETYPE_DISK;
            nr.dwDisplayType = (uint)DisplayType.RESOURCEDISPLAYTYPE_GENERIC;
            nr.dwUsage = 0;
            // An empty local name connects to the share without redirecting a drive letter, and an
            // empty provider lets the system determine the network provider.
            nr.lpLocalName = string.Empty;
            nr.lpRemoteName = remotename;
            nr.lpProvider = string.Empty;

            // The native return code is cast straight to Win32Error, so callers compare it with
            // ERROR_SUCCESS; flags 0 means the connection is not remembered for later sessions.
            return (Win32Error)WNetAddConnection2(ref nr, pass, user, 0);
        }
        #endregion Connect

        #region DisConnect
        /// <summary>  
        /// Disconnect the drive and share connection,which is established by WNetAddConnection2() function 
        /// </summary>  
        public static Win32Error DisConnect(string remotename)
        {
            // Not forced, so the cancel fails rather than closing files or jobs still open on the
            // connection.
            return DisConnect(remotename, false);
        }
        #endregion DisConnect

        #region DisConnect
        /// <summary>  
        /// Disconnect the drive and share connection,which is established by WNetAddConnection2() function 
        /// </summary>  
        public static Win32Error DisConnect(string remotename, bool isForce)
        {
            return (Win32Error)WNetCancelConnection2(remotename, 0, isForce);
        }
        #endregion DisConnect

        #region GetSharedNames
        /// <summary>
        /// This method is presuppose that you invoke the Connect method with all availble credentials in servername, otherwise you will get Access deny error.
        /// because NetShareEnum can get share info no matter the machine is joined domain or the network is private fold, Azure still restrict the behaviors.
        /// Therefore, when you join Azure and invoke this method, you will get Access deny error. 
        /// </summary>
        public static Win32Error GetSharedNames(string servername, out List<string> sharedNames)
        {
            // Assigned first so the out list is empty rather than null when the call fails.
            sharedNames = new List<string>();

            // Level 1 means the buffer holds SHARE_INFO_1 records, matching the struct read in the
            // loop.
            uint level = 1;
            // The maximum preferred length asks the API to allocate one buffer large enough for
            // all entries, so a single call is made and resume_handle is never passed back.
            uint prefmaxlen = 0xFFFFFFFF;

            uint er = 0;
            uint tr = 0;
            uint resume_handle = 0;
            IntPtr pResourceEntry = IntPtr.Zero;

            try
            {
                // An early return here still runs the finally block, so any buffer the API set is
                // freed.
                uint nStatus = NetShareEnum(servername, level, ref pResourceEntry, prefmaxlen, ref er, ref tr, ref resume_handle);
                if (nStatus != (uint)Win32Error.ERROR_SUCCESS)
                {
                    return (Win32Error)nStatus;
                }

                IntPtr currentPtr = pResourceEntry;
                // er holds the number of entries actually placed in this buffer, and only that
                // many records are read.
                for (int i = 0; i < er; i++)
                {
                    SHARE_INFO_1 shInfo = (SHARE_INFO_1)Marshal.PtrToStructure(currentPtr, typeof(SHARE_INFO_1));
                    // The type is compared exactly, so printers, devices, IPC and any share whose
                    // type has a flag bit set, such as an STYPE_SPECIAL administrative disk share,
                    // are all dropped.
                    if ((uint)shInfo.shi1_type == (uint)ShareType.STYPE_DISKTREE)
                    {
                        // Matching is ordinal and case-insensitive, so names like setup or Report
                        // are excluded too.
                        if (!shInfo.shi1_netname.Equals("SETUP", StringComparison.OrdinalIgnoreCase) &&
                            !shInfo.shi1_netname.Equals("REPORT", StringComparison.OrdinalIgnoreCase))
                        {
                            sharedNames.Add(shInfo.shi1_netname);
                        }
                    }
                    // Move the pointer
                    currentPtr = new IntPtr(currentPtr.ToInt64() + Marshal.SizeOf(typeof(SHARE_INFO_1)));
                }
            }
            finally
            {
                if (pResourceEntry != IntPtr.Zero)
                {
                    // NetShareEnum allocated this buffer, so it must go back through
                    // NetApiBufferFree; the names already in sharedNames are managed strings and
                    // outlive it.
                    NetApiBufferFree(pResourceEntry);
                }
            }

            return Win32Error.ERROR_SUCCESS;
        }
        #endregion GetSharedNames

        #region GetUncPath
        /// <summary>
        /// Get the UNC path by local path, return the local path itself if it cannot be resolved.
        /// </summary>
        public static string GetUncPath(string localPath)
        {
            // Two passes: the first probes with a zero-byte buffer to learn the size needed, the
            // second retries with that size.
            int loopCount = 2;

            string uncPath = localPath;
            // WNetGetUniversalName writes the required byte count back into this variable when the
            // buffer is too small.
            uint bufferSize = 0;
            for (int i = 0; i < loopCount; i++)
            {
                IntPtr ptr = IntPtr.Zero;
                try
                {
                    // Allocated anew on each pass so the retry uses the size reported by the
                    // previous call.
                    ptr = Marshal.AllocCoTaskMem((int)bufferSize);
                    uint result = WNetGetUniversalName(localPath, UncLevel.REMOTE_NAME_INFO_LEVEL, ptr, ref bufferSize);
                    // On success the universal name pointer at the start of the buffer is copied
                    // into a managed string before the finally block frees the buffer.
                    if (result == 0)
                    {
                        UNIVERSAL_NAME_INFO structure = (UNIVERSAL_NAME_INFO)Marshal.PtrToStructure(ptr, typeof(UNIVERSAL_NAME_INFO));
                        uncPath = structure.lpUniversalName;
                        break;
                    }
                    else
                    {
                        // Retries with the updated bufferSize; since loopCount is 2, only one
                        // retry happens, and a second more-data result ends the loop with the
                        // local path returned.
                        if (result == (uint)234)	//means call more buffer
                        {
                            continue;
                        }

                        // Any other error leaves uncPath equal to localPath, so the caller gets
                        // its input back unchanged.
                        break;
                    }
                }
                catch
                {
                    // An exception while allocating or marshaling also falls back to the local
                    // path instead of reaching the caller.
                    break;
                }
                finally
                {
                    if (ptr != IntPtr.Zero)
                    {
                        Marshal.FreeCoTaskMem(ptr);
                    }
                }
            }

            return uncPath;
        }
        #endregion GetUncPath

        #region IsConnected
        /// <summary>
        /// Blank input is false, and any absolute non-UNC path is true without being checked. A UNC
        /// path is true only when its host answers a ping within 1000 ms and its share list can be
        /// read, which by GetSharedNames' terms needs credentials connected first.
        /// </summary>
        public static bool IsConnected(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return false;
            }

            // Example: \\fileserver\scans parses as UNC with Host fileserver, while C:\scans
            // parses as a file URI with IsUnc false; a relative path makes this constructor throw,
            // and the exception is not caught here.
            Uri pathInfo = new Uri(path);

            if (!pathInfo.IsUnc)
            {
                return true;
            }

            using (Ping pingSender = new Ping())
            {
                PingReply reply;
                try
                {
                    reply = pingSender.Send(pathInfo.Host, 1000);
                }
                catch (PingException)
                {
                    return false;
                }
                if (reply.Status != IPStatus.Success)
                {
                    return false;
                }

                List<string> sharedNames = new List<string>();
                // The share names are discarded; only whether the enumeration succeeds decides the
                // result.
                Win32Error netError = GetSharedNames(pathInfo.Host, out sharedNames);
                if (netError != Win32Error.ERROR_SUCCESS)
                {
                    return false;
                }
            }

            return true;
        }
        #endregion IsConnected
        #endregion Member Methods
        #endregion Methods
    }
}
