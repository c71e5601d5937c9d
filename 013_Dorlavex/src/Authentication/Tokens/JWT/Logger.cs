/*
 * Routes JWT error logging by deployment. When Models.Master.Cloudy.Is is true, errors and
 * exceptions go to an NLog logger for this class; otherwise they go to the injected security
 * logger. The flag is checked on each call, not at construction.
 */
using Dorlavex.Master.Contexts.Logging;
using NLog;
using System;

namespace Dorlavex.Authentication.Tokens.JWT
{
    public class Logger
    {
        private static readonly NLog.Logger NLogger = LogManager.GetCurrentClassLogger();

        public Logger(ISecurityTypeLogger securityLogger)
        {
            JWTSecurityLogger = securityLogger;
        }

        private ISecurityTypeLogger JWTSecurityLogger { get; set; }

        public virtual void LogError(string message)
        {
            if (Models.Master.Cloudy.Is)
            {
                NLogger.Error(message);
                return;
            }

            JWTSecurityLogger.Error(message);
        }

        public virtual void LogException(Exception exception, string message)
        {
            if (Models.Master.Cloudy.Is)
            {
                NLogger.Error(exception, message);
                return;
            }

            JWTSecurityLogger.Error(message, exception);
        }
    }
}
