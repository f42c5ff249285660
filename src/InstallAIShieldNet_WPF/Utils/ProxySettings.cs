using System;
using Microsoft.Win32;

namespace InstallAIShieldNet_WPF.Utils
{
    /// <summary>
    /// Writes the per-user WinINet proxy values under HKCU, then tells WinINet clients in running
    /// processes to reload them.
    /// </summary>
    internal class ProxySettings
    {
        // Constant for refreshing proxy settings
        private const int INTERNET_OPTION_SETTINGS_CHANGED = 39;
        private const int INTERNET_OPTION_REFRESH = 37;

        // Import wininet.dll functions
        [System.Runtime.InteropServices.DllImport("wininet.dll", SetLastError = true)]
        private static extern bool InternetSetOption(IntPtr hInternet, int dwOption, IntPtr lpBuffer, int dwBufferLength);

        // Method to modify proxy settings
        public static void SetProxy(bool enable, string proxyAddress = "localhost:8080")
        {
            // Opened writable; OpenSubKey gives null when the key is missing, which ends in the
            // throw below.
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings", true))
            {
                if (key != null)
                {
                    // Enable the proxy server
                    if (enable)
                    {
                        key.SetValue("ProxyEnable", 1); // 1 = Enable Proxy, 0 = Disable Proxy
                        key.SetValue("ProxyServer", proxyAddress); // Proxy address and port
                    }
                    else
                    {
                        key.SetValue("ProxyEnable", 0); // Disable Proxy
                        key.SetValue("ProxyServer", ""); // Clear Proxy address
                    }

                    // Inform the system about the proxy settings change
                    InternetSetOption(IntPtr.Zero, INTERNET_OPTION_SETTINGS_CHANGED, IntPtr.Zero, 0);
                    // SETTINGS_CHANGED flags the stored values as changed, and REFRESH makes
                    // WinINet reread them. Without these calls, clients already running keep the
                    // old proxy until they restart.
                    InternetSetOption(IntPtr.Zero, INTERNET_OPTION_REFRESH, IntPtr.Zero, 0);
                }
                else
                {
                    throw new InvalidOperationException("Unable to access Internet Settings in the registry.");
                }
            }
        }
    }
}
