/*
 * Records login successes, failures and lockouts for one request. Each public method fills a
 * details object with user data. SetBaseDetails then adds the request's address value, user agent,
 * login source, route and HTTP method. LogDetails writes the plain-text form to the security LOGIN
 * logger and the structured form to the NLog logger. Instances come only from ForRequest, which
 * takes the LOGIN and SAML loggers from an ISecurityLogger.
 */
using NLog;
using Dorlavex.Master.Contexts.Logging;
using Dorlavex.Master.Models.Users;
using Dorlavex.Master.Security;
using System.Web;

namespace Dorlavex.Loggers.Security
{
    public class LoginLogger
    {
        private string Route { get; }
        private HttpContextBase RequestContext { get; }
        private LoginSource LoginSource { get; }
        private ISecurityTypeLogger SecurityLogger { get; }
        private ISecurityTypeLogger SAMLLogger { get; }
        private ILogger Logger { get; }

        private LoginLogger(HttpContextBase requestContext, 
            ISecurityTypeLogger securityLogger,
            ISecurityTypeLogger samlLogger,
            ILogger logger, 
            LoginSource loginSource, 
            string route)
        {     
            RequestContext = requestContext;
            SecurityLogger = securityLogger;
            SAMLLogger = samlLogger;
            Logger = logger;
            LoginSource = loginSource;
            Route = route;
        }

        public static LoginLogger ForRequest(
            HttpContextBase requestContext, 
            ISecurityLogger securityLogger, 
            ILogger logger, 
            LoginSource loginSource,
            string route)
        {
            // Splits the security logger into the LOGIN and SAML type loggers used by the
            // instance. The constructor is private, so this is the only way to create one.
            return new LoginLogger(requestContext, securityLogger.LOGIN, securityLogger.SAML, logger, loginSource, route);
        }

        public void LogSuccessfulLogin(IUserIdentifier user, Principal? principal = null)
        {
            var details = new LoginSuccessDetails
            {
                Username = user.Username,
                Id = user.ID,
                Principal = principal
            };
            // SetBaseDetails must run before the check below, because it is what sets
            // details.LoginSource.
            SetBaseDetails(details);

            // SAML successes are also written to the SAML logger, in addition to the normal path.
            if (details.LoginSource == LoginSource.SAML)
            {
                SAMLLogger.Information(details.ToString());
            }
            // Successes through BasicAuth skip the security log but still reach the NLog logger.
            // Failures and lockouts always go to both.
            LogDetails(details, details.LoginSource != LoginSource.BasicAuth);
        }

        public void LogFailedLoginDueToIncorrectPassword(IUserIdentifier user, Principal? principal = null)
        {
            var details = new LoginFailureDetails
            {
                Username = user.Username,
                Id = user.ID,
                Reason = FailureReason.IncorrectPassword,
                Principal = principal
            };
            SetBaseDetails(details);
            LogDetails(details);
        }

        /// <summary>
        /// Used when no user record exists, so only the supplied name is logged and Id stays null.
        /// </summary>
        public void LogFailedLoginDueToMissingUser(string username, Principal? principal = null)
        {
            var details = new LoginFailureDetails
            {
                Username = username,
                Reason = FailureReason.InvalidUser,
                Principal = principal
            };
            SetBaseDetails(details);
            LogDetails(details);
        }

        public void LogUserLockout(IUserIdentifier user, int numberOfAttempts)
        {
            var details = new UserLockoutDetail
            {
                Username = user.Username,
                Id = user.ID,
                NumberOfAttempts = numberOfAttempts
            };
            SetBaseDetails(details);
            LogDetails(details);
        }

        /// <summary>
        /// The security logger receives ToString output, while the NLog logger receives the
        /// structured message built by the details object itself.
        /// </summary>
        private void LogDetails(IBaseDetails details, bool logToSecurity = true)
        {
            if (logToSecurity)
            {
                SecurityLogger.Information(details.ToString());
            }
            details.Log(Logger);
        }

        private void SetBaseDetails(IBaseDetails details)
        {
            // The address field holds whatever GetSubnetForRequest.ForContext returns for the
            // current request context.
            details.RequestIpAddress = Shared.Web.Utilities.GetSubnetForRequest.ForContext(RequestContext);
            details.RequestUserAgent = RequestContext.Request.Headers["User-Agent"];
            details.LoginSource = LoginSource;
            details.RequestPath = Route;
            // RequestType is the HTTP method of the request, and RequestPath is the route given to
            // ForRequest.
            details.RequestType = RequestContext.Request.RequestType;
        }
    }
}
