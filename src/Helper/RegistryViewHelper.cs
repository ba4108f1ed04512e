using Microsoft.Win32;
using System;
using System.Collections.Generic;

namespace TorroVia.Core.Helper
{
    public static class RegistryViewHelper
    {

        public static RegistryKey GetKeyFrom32BitRegistry(List<KeyValuePair<string, RegistryHive>> keysToBeChecked)
        {
            return GetKeyFromRegistry(keysToBeChecked, RegistryView.Registry32);
        }


        public static RegistryKey GetKeyFrom64BitRegistry(List<KeyValuePair<string, RegistryHive>> keysToBeChecked)
        {
            if (Environment.Is64BitOperatingSystem is false)
                return null;
            return GetKeyFromRegistry(keysToBeChecked, RegistryView.Registry64);
        }


        private static RegistryKey GetKeyFromRegistry(List<KeyValuePair<string, RegistryHive>> keysToBeChecked, RegistryView view)
        {
            foreach(var keyToBeChecked in keysToBeChecked)
            {
                var key = RegistryKey.OpenBaseKey(keyToBeChecked.Value, view).OpenSubKey(keyToBeChecked.Key);
                if (key != null)
                    return key;
            }
            return null;
        }

        /// <summary>
        /// Returns a RegistryKey on 32-bit.
        /// If this isn't available a key on 64-bit (if OS and process are 64-bit) is returned.
        /// </summary>
        /// <param name="keyString">registry path of key including base key</param>
        public static RegistryKey Get32BitOr64BitRegistryKey(string keyString, RegistryHive hive, bool writeable = false)
        {
            return Get32BitRegistryKey(keyString, hive, writeable) ?? Get64BitRegistryKey(keyString, hive, writeable);
        }


        /// <summary>
        /// Returns a RegistryKey that is usable on 32-bit systems.
        /// On 32-bit a key from the 32-bit part of the registry, on 64-bit systems from the Wow6432Node (32-bit applications on 64-bit systems) part of the registry are returned.
        /// </summary>
        public static RegistryKey Get32BitRegistryKey(string keyString, RegistryHive hive, bool writeable = false)
        {
            return RegistryKey.OpenBaseKey(hive, RegistryView.Registry32).OpenSubKey(keyString, writeable);
        }

        /// <summary>
        /// Returns a RegistryKey that is usable on 64-bit systems.
        /// On a 32-bit system or in a 32-bit process this returns null, otherwise a key from the 64-bit part of the registry is returned.
        /// </summary>
        public static RegistryKey Get64BitRegistryKey(string keyString, RegistryHive hive, bool writeable = false)
        {
            if (Environment.Is64BitProcess == false || Environment.Is64BitOperatingSystem == false)
                return null;
            return RegistryKey.OpenBaseKey(hive, RegistryView.Registry64).OpenSubKey(keyString, writeable);
        }


        public static RegistryKey Get32BitOr64BitRegistryKey(Dictionary<string, RegistryHive> keysToBeChecked, bool writeable = false)
        {
            foreach (var keyToBeChecked in keysToBeChecked)
            {
                var key = Get32BitOr64BitRegistryKey(keyToBeChecked.Key, keyToBeChecked.Value, writeable);
                if (key != null)
                    return key;
            }
            return null;
        }
    }
}
