/*
 * Holds the details of one account lockout and renders them as an NLog structured message or as
 * quoted plain text, both including the number of attempts. Unlike the login details, Id is a
 * non-nullable int and there is no principal. LoginLogger fills the request fields before writing
 * it to both the security and NLog loggers.
 */
using NLog;

namespace Dorlavex.Loggers.Security
{
    public class UserLockoutDetail : IBaseDetails
    {
        public string Username { get; set; }
        public int Id { get; set; }
        public string RequestIpAddress { get; set; }
        public string RequestUserAgent { get; set; }
        public LoginSource LoginSource { get; set; }
        public string RequestType { get; set; }
        public string RequestPath { get; set; }
        public int NumberOfAttempts { get; set; }

        public void Log(ILogger logger)
        {
            // The two string literals join into a single template, and the arguments follow the
            // placeholder order.
            logger.Info("User {Username} with ID '{Id}' was locked out via '{LoginSource}' from IP address {RequestIpAddress} with User Agent {RequestUserAgent} " +
                        "after '{NumberOfAttempts}' attempts. Accessing {RequestType} {RequestPath}.",
                Username?.Trim(), Id, LoginSource, RequestIpAddress, RequestUserAgent, NumberOfAttempts, RequestType, RequestPath);
        }

        public override string ToString()
        {
            return $"User '{Username?.Trim()}' with ID '{Id}' was locked out via '{LoginSource}' " +
                $"from IP address '{RequestIpAddress}' with User Agent '{RequestUserAgent}' " +
                $"after '{NumberOfAttempts}' attempts. Accessing {RequestType} {RequestPath}.";
        }
    }
}
