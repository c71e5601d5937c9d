using System.Diagnostics;

namespace Shared
{
    /// <summary>
    /// The version the program's assemblies are built with.
    /// </summary>
    public static class DLLVersioning
    {
        /// <summary>
        /// The product version stamped on the framework assembly (all of the program's assemblies
        /// carry the same one); null when the assembly has no file to read it from.
        /// </summary>
        public static string GetProductVersion()
        {
            var location = typeof(DLLVersioning).Assembly.Location;
            return string.IsNullOrEmpty(location) ? null : FileVersionInfo.GetVersionInfo(location).ProductVersion;
        }
    }
}
