/*
 * Internal shape for security log entries: request IP, user agent, login source, request type and
 * path, written through an NLog ILogger.
 */
using NLog;

namespace Dorlavex.Loggers.Security
{
    internal interface IBaseDetails
    {
        string RequestIpAddress { get; set; }
        string RequestUserAgent { get; set; }
        LoginSource LoginSource { get; set; }
        string RequestType { get; set; }
        string RequestPath { get; set; }

        void Log(ILogger logger);
    }
}
