/*
 * Supplies the add-on's OCR engine settings: the engine's install folder read from a machine-wide
 * registry value, a fixed serial string, and a check for whether the process runs as 64-bit.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Collections.Concurrent;
using SerializeManager;
using Microsoft.Win32;

namespace DrataVo
{
    // FREの設定を行うクラスです
    internal class FreConfig
    {
        // レジストリからインストールパスを取得します
        public static string GetInstalledLocation()
        {
            RegistryWrapper reg = new RegistryWrapper();

            object result = null;
            result = reg.Read(@"SOFTWARE\FenlaBex\SharpDesk\Preferences\SdOcr", "InstalledLocation", RegistryHive.LocalMachine);
            string ret = string.Empty;
            // When Read yields null, the empty string is returned, so callers never get null from
            // this method.
            if (result != null)
            {
                ret = result.ToString();
            }
            return ret;
        }
        // 開発者SNを返却します
        public static string GetDeveloperSN()
        {
            // 共通SN
            return "<DEVELOPER-SERIAL-NUMBER>";
        }
        // このプロセスが64bitで動作しているかを判定します
        private static bool is64BitConfiguration()
        {
            // Pointers are 8 bytes only in a 64-bit process, so this is true there and false in
            // 32-bit.
            return System.IntPtr.Size == 8;
        }
    }
}
