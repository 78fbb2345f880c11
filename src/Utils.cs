/*
 * Small helpers: URL encoding through HttpUtility, and reading an installed version string from
 * the local machine registry.
 */
using System;
using System.Web;
using Microsoft.Win32;

namespace Box.GlobalLibrary
{
    public class Utils
    {
        public static string UrlEncode(string url)
        {
            return HttpUtility.UrlEncode(url);
        }

        public static string GetBoxForOfficeVersion()
        {
            try
            {
                // Returns an empty string when the key or value is missing, when the value is not
                // a string, or when reading throws.
                Microsoft.Win32.RegistryKey key = Registry.LocalMachine.OpenSubKey("Software\\Box\\Box for Office");
                if (key != null)
                {
                    string version = key.GetValue("Version") as String;
                    key.Close();
                    return version == null ? String.Empty : version;
                }
            }
            catch { }
            return String.Empty;
        }
    }
}
