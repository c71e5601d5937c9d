/*
 * Holds the details of one successful login. Log writes it as an NLog structured message, and
 * ToString writes it as quoted plain text. LoginLogger sends the text form to the SAML logger for
 * SAML logins and, except for BasicAuth logins, to the security logger. Unlike the failure details
 * there is no reason field. Two templates are used so the principal is mentioned only when
 * present.
 */
using NLog;
using Dorlavex.Master.Security;

namespace Dorlavex.Loggers.Security
{
    class LoginSuccessDetails : IBaseDetails
    {
        public string Username { get; set; }
        public int? Id { get; set; }
        public Principal? Principal { get; set; }
        public string RequestIpAddress { get; set; }
        public string RequestUserAgent { get; set; }
        public LoginSource LoginSource { get; set; }
        public string RequestType { get; set; }
        public string RequestPath { get; set; }

        public void Log(ILogger logger)
        {
            if (Principal != null)
            {
                // Argument order must match the placeholders, which differ from the failure
                // template because there is no Reason.
                logger.Info("Login succeeded via '{LoginSource}' for user {Username} with ID '{Id}' (with principal {Principal}) from IP address {RequestIpAddress} with User Agent {RequestUserAgent}. Accessing {RequestType} {RequestPath}.",
                    LoginSource, Username?.Trim(), Id, Principal.Value, RequestIpAddress, RequestUserAgent, RequestType, RequestPath);
            }
            else
            {
                logger.Info("Login succeeded via '{LoginSource}' for user {Username} with ID '{Id}' from IP address {RequestIpAddress} with User Agent {RequestUserAgent}. Accessing {RequestType} {RequestPath}.",
                    LoginSource, Username?.Trim(), Id, RequestIpAddress, RequestUserAgent, RequestType, RequestPath);
            }
        }

        public override string ToString()
        {
            // The principal segment is left out when Principal is null, just as in the failure
            // text.
            var principalString = Principal == null ? "" : $" (with principal {Principal.Value})";
            return $"Login succeeded via '{LoginSource}' for user '{Username?.Trim()}' with ID '{Id}'{principalString} " +
                   $"from IP address '{RequestIpAddress}' with User Agent '{RequestUserAgent}'. Accessing {RequestType} {RequestPath}.";
        }
    }
}
