// Stands in for the Windows firewall utility (FirewallUnblockUtility.FirewallConfig): reads the
// firewall policy the system keeps in the registry.
using System;
using System.Diagnostics;
using Microsoft.Win32;

namespace FirewallUnblockUtility
{
    public class FirewallConfig
    {
        private const string PolicyKey = @"SYSTEM\CurrentControlSet\Services\SharedAccess\Parameters\FirewallPolicy";

        public bool IsFirewallEnabledForCurrentProfile()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(PolicyKey + @"\StandardProfile"))
            {
                return key != null && Convert.ToInt32(key.GetValue("EnableFirewall", 0)) == 1;
            }
        }

        public bool IsNSTExemptedInFW()
        {
            string exePath = Process.GetCurrentProcess().MainModule.FileName;
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(PolicyKey + @"\FirewallRules"))
            {
                if (key == null)
                {
                    return false;
                }
                foreach (string name in key.GetValueNames())
                {
                    string rule = Convert.ToString(key.GetValue(name));
                    if (rule.Contains("Action=Allow") && rule.Contains("Dir=In") && rule.IndexOf("App=" + exePath, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
