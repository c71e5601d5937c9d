/*
 * Holds the details of one failed login and can write them in two forms. Log sends an NLog
 * structured message whose named placeholders capture each value as a property. ToString builds
 * the same sentence as plain text, with values wrapped in quotes. LoginLogger fills the request
 * fields through SetBaseDetails before either form is used.
 */
using NLog;
using Dorlavex.Master.Security;

namespace Dorlavex.Loggers.Security
{
    class LoginFailureDetails : IBaseDetails
    {
        public string Username { get; set; }
        public int? Id { get; set; }
        public FailureReason Reason { get; set; }
        public string RequestIpAddress { get; set; }
        public string RequestUserAgent { get; set; }
        public LoginSource LoginSource { get; set; }
        public string RequestType { get; set; }
        public string RequestPath { get; set; }
        public Principal? Principal { get; set; }

        public void Log(ILogger logger)
        {
            // Two templates are kept so that the principal placeholder appears only when a
            // principal exists. Without this, the structured log would show an empty principal.
            if (Principal != null)
            {
                // Arguments are matched to placeholders by position, so their order must follow
                // the template. The username is trimmed here, and a null username stays null.
                logger.Info("Login failed via '{LoginSource}' for user {Username} with ID '{Id}' (with principal {Principal}) from IP address {RequestIpAddress} with User Agent {RequestUserAgent} due to reason '{Reason}'. Accessing {RequestType} {RequestPath}.",
                    LoginSource, Username?.Trim(), Id, Principal.Value, RequestIpAddress, RequestUserAgent, Reason, RequestType,
                    RequestPath);
            }
            else
            {
                logger.Info("Login failed via '{LoginSource}' for user {Username} with ID '{Id}' from IP address {RequestIpAddress} with User Agent {RequestUserAgent} due to reason '{Reason}'. Accessing {RequestType} {RequestPath}.",
                  LoginSource, Username?.Trim(), Id, RequestIpAddress, RequestUserAgent, Reason, RequestType, RequestPath);
            }
        }

        public override string ToString()
        {
            // Without a principal the segment is omitted entirely. With one, the text gains "
            // (with principal X)" right after the ID.
            var principalString = Principal == null ? "" : $" (with principal {Principal.Value})";
            return $"Login failed via '{LoginSource}' for user '{Username?.Trim()}' with ID '{Id}'{principalString} " +
                   $"from IP address '{RequestIpAddress}' with User Agent '{RequestUserAgent}' due to reason '{Reason}'. Accessing {RequestType} {RequestPath}.";
        }
    }
}
