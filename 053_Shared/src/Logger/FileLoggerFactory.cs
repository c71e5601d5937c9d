namespace Shared.Logger
{
    /// <summary>
    /// Process-wide switches for the file loggers.
    /// </summary>
    public static class FileLoggerFactory
    {
        /// <summary>
        /// When false, Debug messages are not written.
        /// </summary>
        public static bool DebugOn { get; set; }
    }
}
