namespace Shared.Helpers
{
    /// <summary>
    /// Puts a file path into the separator style of the host that will read it (e.g. a path built on
    /// Windows for a SQL Server running on Linux).
    /// </summary>
    public static class PathUtilities
    {
        public static string TransformToLinuxFormat(string path) => path?.Replace('\\', '/');

        public static string TransformToWindowsFormat(string path) => path?.Replace('/', '\\');
    }
}
