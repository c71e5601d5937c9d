/*
 * Severity levels, lowest first, that LoggerExtensions.Log maps onto ILogger methods.
 */
namespace Shared.Logging.Logger
{
    public enum LogLevel
    {
        Debug,
        Info,
        Warn,
        Error
    }
}
