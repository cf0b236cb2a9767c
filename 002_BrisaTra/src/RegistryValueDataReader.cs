using System.Collections.Generic;
using Microsoft.Win32;

namespace BrisaTra
{
    /// <summary>
    /// Reads registry values from the 64-bit or the 32-bit view of the registry.
    /// </summary>
    public class RegistryValueDataReader
    {
        /// <summary>
        /// The strings of the value (one for a string value, all for a multi-string value), or an
        /// empty sequence when the key or the value is missing.
        /// </summary>
        public IEnumerable<string> ReadRegistryValueData(RegistryHive view, RegistryKey baseKey, string subKey, string valueName)
        {
            RegistryView registryView = (view == RegistryHive.Wow64) ? RegistryView.Registry64 : RegistryView.Registry32;
            using (RegistryKey hiveKey = RegistryKey.OpenBaseKey(baseKey == Registry.CurrentUser ? Microsoft.Win32.RegistryHive.CurrentUser : Microsoft.Win32.RegistryHive.LocalMachine, registryView))
            using (RegistryKey key = hiveKey.OpenSubKey(subKey))
            {
                object data = key?.GetValue(valueName);
                if (data is string[] strings)
                {
                    return strings;
                }
                if (data is string text)
                {
                    return new[] { text };
                }
            }
            return new string[0];
        }
    }
}
