/*
 * Finds the bottom edge of a monitor's work area through the Win32 monitor API.
 * GetDisplayResolution enumerates every display monitor, and for each one the callback fills the
 * shared static mi and stores WorkArea.Bottom in workarea. The callback always returns true, so
 * enumeration runs to the end and workarea keeps the value from the last monitor visited.
 */
using System;
using System.Runtime.InteropServices;

namespace DrataVo.PInvoke_Native
{
    public class ScreenProperties
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct MONITORINFOEX
        {
            public Int32 Size;
            public RECT Monitor;
            public RECT WorkArea;
            public UInt32 Flags;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string DeviceName;
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern bool GetMonitorInfo(
           IntPtr hMonitor,
           ref MONITORINFOEX lpmi);

        [DllImport("user32.dll")]
        private static extern bool EnumDisplayMonitors(
           IntPtr hdc,
           IntPtr lprcClip,
           MonitorEnumDelegate lpfnEnum,
           IntPtr dwData);

        public static MONITORINFOEX mi;

        private delegate bool MonitorEnumDelegate(
           IntPtr hMonitor,
           IntPtr hdcMonitor,
           ref RECT lprcMonitor,
           IntPtr dwData);

        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        public static int workarea { set; get; }
        public static bool MonitorEnumProc(
                               IntPtr hMonitor,
                               IntPtr hdcMonitor,
                               ref RECT lprcMonitor,
                               IntPtr dwData)
        {
            // Size must be set before each call so GetMonitorInfo knows the extended structure,
            // with its device name, is being passed.
            mi.Size = Marshal.SizeOf(typeof(MONITORINFOEX));
            if (GetMonitorInfo(hMonitor, ref mi))
            {
                workarea = mi.WorkArea.Bottom;
            }
            return true;

        }
        public static void GetDisplayResolution()
        {
            EnumDisplayMonitors(IntPtr.Zero, IntPtr.Zero,
                               new MonitorEnumDelegate(MonitorEnumProc), IntPtr.Zero);
        }
    }
}
