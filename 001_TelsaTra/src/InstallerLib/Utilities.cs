using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Principal;
using Microsoft.Win32;

namespace InstallerLib
{
    /// <summary>
    /// Checks of the machine the installer runs on (Windows registry and account), and the installer's constants.
    /// </summary>
    public static class Utilities
    {
        private const string NetFramework4FullKey = @"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full";
        private const string IISComponentsKey = @"SOFTWARE\Microsoft\InetStp\Components";

        // The "Release" value of .NET Framework 4.6.2 (the lowest on any Windows version).
        private const int NetFramework462Release = 394802;

        public static class Constants
        {
            public static class VERSIONS
            {
                public static readonly Version MINIMUM_IIS_VERSION = new Version(8, 0);
                public static readonly Version MINIMUM_SQL_SERVER_VERSION = new Version(12, 0);
            }

            public static class VALIDATION
            {
                /// <summary>The texts of the licence validation codes (041 LicenceHelper); {0}... take the parts after the code.</summary>
                public static readonly Dictionary<string, string> Messages = new Dictionary<string, string>
                {
                    { "REQUIRED_IF_SETTING_LICENCE", "Required when setting a licence." },
                    { "MUST_BE_NUMERIC", "Must be a number." },
                    { "MUST_NOT_BE_NEGATIVE", "Must not be negative." },
                    { "INSUFFICIENT_LICENCE_COUNT", "Must be at least {0}, the number of users already set up." }
                };
            }

            public static class PREREQUISITES
            {
                public static readonly Dictionary<string, string> Titles = new Dictionary<string, string>
                {
                    { "NET_FRAMEWORK_462_HIGHER", ".NET Framework v4.6.2 or higher" },
                    { "MINIMUM_IIS_VERSION", "IIS " + VERSIONS.MINIMUM_IIS_VERSION + " or higher" },
                    { "NET_EXTENSIBILITY_46_HIGHER", "IIS Component: .NET Extensibility 4.6 or higher" },
                    { "ASPNET_46_HIGHER", "IIS Component: ASP.NET 4.6 or higher" }
                };

                /// <summary>The value names under HKLM\SOFTWARE\Microsoft\InetStp\Components, without the version suffix.</summary>
                public static readonly Dictionary<string, string> IISComponentKeys = new Dictionary<string, string>
                {
                    { "NET_EXTENSIBILITY_46_HIGHER", "NetFxExtensibility" },
                    { "ASPNET_46_HIGHER", "ASPNET" }
                };
            }
        }

        public static bool IsAdmin()
        {
            using (var identity = WindowsIdentity.GetCurrent())
            {
                return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
            }
        }

        /// <summary>
        /// True when the installer was started from inside a zip archive: Windows Explorer then runs it from a
        /// temporary folder without the files beside it.
        /// </summary>
        public static bool IsRunningInZip()
        {
            var location = Path.GetFullPath(Assembly.GetExecutingAssembly().Location);
            var temp = Path.GetFullPath(Path.GetTempPath());
            return location.StartsWith(temp, StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsNETFramework462OrHigherInstalled()
        {
            using (var key = Registry.LocalMachine.OpenSubKey(NetFramework4FullKey))
            {
                return key?.GetValue("Release") is int release && release >= NetFramework462Release;
            }
        }

        /// <summary>The folder of the .NET Framework 4 (full) runtime, or null when it isn't installed.</summary>
        public static string GetNETFramework4FullInstallPath()
        {
            using (var key = Registry.LocalMachine.OpenSubKey(NetFramework4FullKey))
            {
                return key?.GetValue("InstallPath") as string;
            }
        }

        /// <summary>Windows Small Business Server runs its own sites in IIS, which the installation may disturb.</summary>
        public static bool MayBeWindowsSBS()
        {
            using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion"))
            {
                var productName = key?.GetValue("ProductName") as string ?? "";
                return productName.IndexOf("Small Business", StringComparison.OrdinalIgnoreCase) >= 0;
            }
        }

        public static bool IsWebSocketsEnabled()
        {
            using (var key = Registry.LocalMachine.OpenSubKey(IISComponentsKey))
            {
                return key?.GetValue("WebSocket") is int installed && installed == 1;
            }
        }
    }
}
