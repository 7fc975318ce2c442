// Stand-in for the outside library UtilityClassLibrary: reads the acquisition host's settings,
// which the host stand-in keeps under HKEY_LOCAL_MACHINE\Software\AcquisitionHost.
using Microsoft.Win32;

namespace UtilityClassLibrary
{
    /// <summary>
    /// Reads values from the acquisition host's registry key.
    /// </summary>
    public class RegistryMgr
    {
        /// <summary>
        /// The host's settings key under HKEY_LOCAL_MACHINE.
        /// </summary>
        public const string HostKey = @"Software\AcquisitionHost";

        /// <summary>
        /// Opens the host key, or its sub key when subKey is not empty; null when it is missing.
        /// </summary>
        public RegistryKey GetRegKey(string subKey)
        {
            return Registry.LocalMachine.OpenSubKey(subKey.Length > 0 ? HostKey + "\\" + subKey : HostKey);
        }

        /// <summary>
        /// Returns the named value of key as text, or defaultValue when the key or value is missing.
        /// </summary>
        public string GetString(RegistryKey key, string name, string defaultValue)
        {
            return key == null ? defaultValue : (key.GetValue(name, defaultValue) ?? defaultValue).ToString();
        }
    }
}
