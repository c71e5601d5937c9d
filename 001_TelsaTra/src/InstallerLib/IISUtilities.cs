using System;
using Microsoft.Win32;

namespace InstallerLib
{
    /// <summary>
    /// What the machine's IIS has installed, as IIS's setup records it under HKLM\SOFTWARE\Microsoft\InetStp.
    /// </summary>
    public static class IISUtilities
    {
        private const string InetStpKey = @"SOFTWARE\Microsoft\InetStp";

        /// <summary>True when the IIS component of that name (its value under InetStp\Components) is installed.</summary>
        public static bool IsIISComponentInstalled(string componentName)
        {
            using (var key = Registry.LocalMachine.OpenSubKey(InetStpKey + @"\Components"))
            {
                return key?.GetValue(componentName) is int installed && installed == 1;
            }
        }

        /// <summary>The installed IIS version, or null when IIS isn't installed.</summary>
        private static Version GetIISVersion()
        {
            using (var key = Registry.LocalMachine.OpenSubKey(InetStpKey))
            {
                if (!(key?.GetValue("MajorVersion") is int major))
                    return null;
                return new Version(major, key.GetValue("MinorVersion") is int minor ? minor : 0);
            }
        }

        public static bool IsMinimumVersionOrAbove()
        {
            var version = GetIISVersion();
            return version != null && version >= Utilities.Constants.VERSIONS.MINIMUM_IIS_VERSION;
        }
    }
}
